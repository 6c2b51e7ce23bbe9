/*
 * Marks one joining point on a level segment and links it to a partner on another segment. Its
 * owning Connectable, that segment's walk mesh and the mesh edge nearest this point are all looked
 * up again on each property access. Weld and Break set both sides of the link and join or split
 * the two nearest walk-mesh edges. CanConnect and HasValidLinkTo answer questions about those
 * edges without changing anything.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PrefabConnector : MonoBehaviour {
	public PrefabConnector connectedTo;

	NavigationMesh navigation { get {
		var p = parent;
		if (p != null) {
			return parent.GetComponentInChildren<NavigationMesh>();
		}
		return null;
	} }

	public Connectable parent { get {
		return Utils.GetComponentInParents<Connectable>(transform);
	} }

	PolygonEdge closestEdge { get {
		if (navigation != null) {
			return navigation.ClosestEdge(transform.position);
		}
		return null;
	} }

	public bool connected { get {
		return connectedTo != null;
	} }

	void OnDrawGizmosSelected() {
		PolygonEdge e = closestEdge;
		if (navigation != null) {
			Gizmos.color = new Color(0f, 1f, 0f, 1f);
			// Draws the nearest walk-mesh edge slightly above the floor so it isn't hidden by the
			// floor geometry. An unconnected connector also gets a red sphere and a line along its
			// forward direction.
			Gizmos.DrawLine(e.from.position + Vector3.up * 0.1f, e.to.position + Vector3.up * 0.1f);
		}

		if (!connected) {
			Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
			Gizmos.DrawSphere(transform.position, 0.3f);

			Gizmos.color = new Color(1f, 0f, 0f, 1f);
			Gizmos.DrawLine(transform.position, transform.position + transform.forward);
		}
	}

	public static void Weld(PrefabConnector a, PrefabConnector b) {
		// The link is set even when either segment has no walk mesh; only the edge weld depends on
		// both edges existing.
		a.connectedTo = b;
		b.connectedTo = a;

		if (a.closestEdge != null && b.closestEdge != null) {
			try {
				NavigationPolygon.Weld(a.closestEdge, b.closestEdge);
			} catch (System.Exception e) {
				Debug.Log("weld issue, trying to work around it. an exception may follow... (issue: " + e + ")", a.gameObject);
				// Retries with the edges in swapped order. If that also throws, the exception
				// leaves Weld with the connectors already linked.
				NavigationPolygon.Weld(b.closestEdge, a.closestEdge);
			}
		}
	}

	public static void Break(PrefabConnector a, PrefabConnector b) {
		a.connectedTo = null;
		b.connectedTo = null;

		if (a.closestEdge != null && b.closestEdge != null) {
			NavigationPolygon.Unweld(a.closestEdge, b.closestEdge);
		}
	}

    public static bool CanConnect(PrefabConnector a, PrefabConnector b) {
        // Connectors without a walk-mesh edge always fit. Edges that are already connected block
        // the connection; otherwise NavigationPolygon.CheckWeld decides.
        if (a.closestEdge == null || b.closestEdge == null) {
            return true;
        }

        if (a.closestEdge.connected || b.closestEdge.connected) {
            return false;
        }

        return NavigationPolygon.CheckWeld(a.closestEdge, b.closestEdge);
    }

    public bool HasValidLinkTo(PrefabConnector b) {
		if (closestEdge == null || b.closestEdge == null) {
			return false;
		}
		// True only when both nearest edges exist and each reports itself connected.
		return closestEdge.connected && b.closestEdge.connected;
    }
}
