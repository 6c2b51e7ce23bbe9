/*
 * Builds the four vertical sides of a box obstacle as faces flattened to the ground plane. It then
 * picks the face whose normal matches a hit normal. The faces are built once at start, so later
 * moves of the transform do not change them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Obstacle : MonoBehaviour
{
	List<Face> faces;

	public float minimumAngle = 0.8f;

	void Start ()
	{
		gameObject.layer = LayerMask.NameToLayer ("Obstacle");
		faces = new List<Face> (4);

		BoxCollider box = (BoxCollider)collider;

		// The bounds use the collider's local center and size. GetProjection converts each corner
		// to world space.
		Bounds bounds = new Bounds (box.center, box.size);

		// Corners go max-max, max-min, min-min, min-max, so each face shares a corner with the
		// next and the faces walk around the box.
		Face tmp = new Face (GetProjection (bounds.max.x, bounds.max.z), GetProjection (bounds.max.x, bounds.min.z));
		faces.Add (tmp);
		tmp = new Face (GetProjection (bounds.max.x, bounds.min.z), GetProjection (bounds.min.x, bounds.min.z));
		faces.Add (tmp);
		tmp = new Face (GetProjection (bounds.min.x, bounds.min.z), GetProjection (bounds.min.x, bounds.max.z));
		faces.Add (tmp);
		tmp = new Face (GetProjection (bounds.min.x, bounds.max.z), GetProjection (bounds.max.x, bounds.max.z));
		faces.Add (tmp);
	}

	Vector3 GetProjection (float x, float z)
	{
		Vector3 v = new Vector3 (x, 0, z);
		v = transform.TransformPoint (v);
		// Drops the height, so every face corner lies at y 0.
		v.y = 0;
		return v;
	}

	public Face GetFace (Vector3 hitNormal)
	{
		hitNormal.y = 0;

		foreach (var face in faces)
		{
			// Returns the first face whose dot product with the flattened hit normal is above
			// minimumAngle, or null if none is. For unit vectors, 0.8 accepts angles up to about
			// 37 degrees.
			if (Vector3.Dot (hitNormal, face.normal) > minimumAngle)
			{
				return face;
			}
		}

		return null;
	}

	void OnDrawGizmosSelected ()
	{
		if (faces == null)
		{
			return;
		}

		foreach (var face in faces)
		{
			Vector3 wp1, wp2;
			face.GetWaypoints (out wp1, out wp2, 2.5f);
			Gizmos.DrawSphere (wp1, 0.3f);
			Gizmos.DrawSphere (wp2, 0.3f);
		}
	}
}
