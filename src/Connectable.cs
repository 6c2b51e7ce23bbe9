/*
 * Snaps level segments together and, in the editor, drags connected segments along when one is
 * moved or turned. Connect turns and shifts this segment so connector a meets connector b, then
 * welds them. The stored pos and rot act as the last-seen pose. The update checks compare against
 * that pose and walk the weld graph through each PrefabConnector's connectedTo.parent, keeping
 * neighbours' stored poses current so they don't re-propagate.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Connectable : MonoBehaviour {
	Vector3 pos;
	Quaternion rot;
	public float snapRange = 2;
    public float scale = 10;

	public void Connect(PrefabConnector a, PrefabConnector b) {
        var forward = a.transform.forward;
        var backward = -b.transform.forward;
        Quaternion rotation;

        // When a and b face more than 90 degrees apart, the turn goes through b's sideways axis.
        // Each FromToRotation then covers at most 90 degrees, instead of one near-opposite pair
        // whose rotation axis is ill-defined.
        if (Vector3.Angle(forward, backward) > 90) {
            var sideways = -b.transform.right;
            if (Vector3.Angle(forward, sideways) > 90) {
                sideways = -sideways;
            }

            rotation = Quaternion.FromToRotation(sideways, backward) * Quaternion.FromToRotation(forward, sideways);
        } else {
            rotation = Quaternion.FromToRotation(forward, backward);
        }

        transform.rotation = rotation * transform.rotation;

		// a's position is read after the rotation, so the translation uses where the connector
		// ends up once turned.
		Vector3 n = a.transform.position;
		Vector3 o = b.transform.position;
		Vector3 delta = o - n;
        transform.position = transform.position + delta;

		// Recording the snapped pose makes the change checks treat this move as already handled,
		// so neighbours aren't dragged by the snap itself.
		pos = transform.position;
		rot = transform.rotation;

		PrefabConnector.Weld(a, b);
	}

	public void Break(PrefabConnector a) {
		PrefabConnector.Break(a, a.connectedTo);
	}

	// Don't call Update earlier than expected, e.g. because you've called AddComponent<Connectable>() in Start!
	void Awake() {
		pos = transform.position;
		rot = transform.rotation;

		// Change tracking only runs in the editor; during play the component stays disabled and
		// pos/rot are only a baseline.
		if (Application.isPlaying) {
			// this way we don't continually check the thing isn't moving
			enabled = false;
		}
	}

	/// <summary>
	/// Figure out if we should take any action, and do it if so. 
	/// </summary>
	/// <returns><c>true</c>, if the  object was changed in some way <c>false</c> if it did nothing.</returns>
	bool UpdateRotation() {
		// Only the change in the forward direction is carried over. A pure roll about the forward
		// axis gives an identity rotation and moves no neighbours.
		if (!Utils.ApproximatelyEqual(rot, transform.rotation)) {
			List<Connectable> visited = new List<Connectable>();
			// Marking the moved segment as visited first keeps the walk from rotating it a second
			// time and stops cycles in the weld graph.
			visited.Add(this);

			RecurseRot(this, visited);

			rot = transform.rotation;
			return true;
		}
		return false;
	}

	void UpdatePosition() { 
		if (!Utils.ApproximatelyEqual(pos, transform.position)) {
			List<Connectable> visited = new List<Connectable>();
			visited.Add(this);

			RecursePos(this, visited);

			pos = transform.position;
		}
	}

	void RecurseRot(Connectable b, List<Connectable> visited) {
		var conns = b.GetComponentsInChildren<PrefabConnector>();
		foreach (PrefabConnector d in conns) {
			if (d.connected && !visited.Contains(d.connectedTo.parent)) {
				visited.Add(d.connectedTo.parent);

				// Uses the origin segment's old and new rotation and its position as the pivot at
				// every depth, so all reachable segments turn rigidly around the one that moved.
				Quaternion rot = Quaternion.FromToRotation(this.rot * Vector3.forward, transform.rotation * Vector3.forward);
				Vector3 axis;
				float angle;
				rot.ToAngleAxis(out angle, out axis);

				d.connectedTo.parent.transform.RotateAround(transform.position, axis, angle);

				d.connectedTo.parent.rot = d.connectedTo.parent.transform.rotation;
				d.connectedTo.parent.pos = d.connectedTo.parent.transform.position;

				RecurseRot(d.connectedTo.parent, visited);
			}
		}
	}

	void RecursePos(Connectable b, List<Connectable> visited) {
		var conns = b.GetComponentsInChildren<PrefabConnector>();
		foreach (PrefabConnector d in conns) {
			if (d.connected && !visited.Contains(d.connectedTo.parent)) {
				visited.Add(d.connectedTo.parent);

				// The offset comes from the origin segment, whose stored pos is updated only after
				// the whole walk. For example, moving it from (0,0,0) to (2,0,0) shifts every
				// connected segment by +2 on x.
				d.connectedTo.parent.transform.position += this.transform.position - this.pos;

				d.connectedTo.parent.pos = d.connectedTo.parent.transform.position;
				RecursePos(d.connectedTo.parent, visited);
			}
		}
	}
}
