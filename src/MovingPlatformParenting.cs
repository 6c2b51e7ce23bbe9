/*
 * Carries objects on the StickToPlatform layer along with the platform while activated. It parents
 * them to this trigger and marks any Navigator on them as unreachable. Colliders are tracked in
 * insiders whether or not the platform is active. Because of this, activation and deactivation
 * also apply to objects that were already inside.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingPlatformParenting : ActivatedObject
{
	List<Collider> insiders = new List<Collider> ();

	float boxHeight = 2.0f;

	void Start ()
	{
		BoxCollider box = GetComponent<BoxCollider> ();
		Vector3 size = box.size;
		// Sets the trigger box height to 2 and keeps its width and depth.
		box.size = new Vector3 (size.x, boxHeight, size.z);
	}

	override protected void OnActivate ()
	{
		foreach (var other in insiders)
		{
			Enter (other);
		}
	}

	override protected void OnDeactivate ()
	{	
		foreach (var other in insiders)
		{
			Exit (other);
		}
	}

	void Enter (Collider other)
	{
		other.transform.parent = transform;

		Navigator n = (Navigator)other.gameObject.GetComponent (typeof(Navigator));

		if (n != null)
		{
			n.isReachable = false;
		}
	}

	void Exit (Collider other)
	{
		// Clears the parent only for objects still parented here, so an object that was reparented
		// elsewhere keeps its new parent.
		if (other.transform.parent == transform)
		{
			other.transform.parent = null;
		}

		Navigator n = (Navigator)other.gameObject.GetComponent (typeof(Navigator));

		if (n != null)
		{
			n.isReachable = true;
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer ("StickToPlatform"))
		{
			insiders.Add (other);

			if (activated)
			{
				Enter (other);
			}
		}
	}

	void OnTriggerExit (Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer ("StickToPlatform"))
		{
			insiders.Remove (other);

			if (activated)
			{
				Exit (other);
			}
		}
	}
}
