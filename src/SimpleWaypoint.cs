/*
 * Creates navigator waypoints under one shared root object. Each is dropped onto the Surface layer
 * when a downward ray hits it, then registered with NavigationMesh.
 */
using UnityEngine;

public class SimpleWaypoint : MonoBehaviour {
	static Transform _root;

	public static Transform waypointRoot {
		get {
			// Recreates the root when the cached one has been destroyed.
			if (!_root) {
				_root = null;
			}

			if (_root == null) {
				var go = new GameObject("Waypoints");
				_root = go.transform;
			}

			return _root;
		}
	}

	public static Navigator Create(Vector3 position) {
		return Create (position, "Simple Waypoint");
	}

	public static Navigator Create(Vector3 position, string name) {
		var go = new GameObject(name);
		go.transform.parent = waypointRoot;

		RaycastHit ray;
		if (Physics.Raycast(position + Vector3.up * 100f, -Vector3.up, out ray, 1000f, (int)Utils.GetLayer("Surface"))) {
			position.y = ray.point.y;
		}

		go.transform.position = position;

		var b = go.AddComponent<NavigatorBase> ();

		NavigationMesh.RegisterStatic (b);

		return b;
	}

	public static bool Relocate(Navigator n, Vector3 position) {
		if (n.ownerMesh != null) {
			n.ownerMesh.UnregisterStatic (n);
		}

		n.connectedTransform.position = position;

		NavigationMesh.RegisterStatic (n);

		// Success needs a polygon after re-registering and no Obstacle collider under the new
		// spot; the move is kept either way.
		return n.currentPolygon != null && !Physics.Raycast(position + Vector3.up * 100f, -Vector3.up, 1000f, (int)Utils.GetLayer("Obstacle"));
	}
}
