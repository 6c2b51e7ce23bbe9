/*
 * Recursively copies world positions and rotations from one bone hierarchy onto another, matching
 * children by name and skipping unmatched ones.
 */
using UnityEngine;

public class RagdollUtils {
	
	public static void CopyBones(Transform from, Transform to) {
		foreach (Transform t in from) {
			Transform corresponder = to.Find(t.name);
			if (corresponder == null)
				continue;

			corresponder.position = t.position;
			corresponder.rotation = t.rotation;
			CopyBones(t, corresponder);
		}
	}
	
}
