/*
 * Each LateUpdate, applies the assigned script's pose and adds the shaker's offset to the
 * position. It does nothing when no script is assigned.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
	
	public CameraScript script;
	public CameraShaker shaker;
	
	//------------------------------------------------------------------------------------------
	void LateUpdate() {
		if(script != null) {
			Vector3 p = transform.position;
			Vector3 fwd = transform.forward;
			script.GetPositionAndLookVector(ref p, ref fwd);
			transform.forward = fwd;
			transform.position = p + shaker.GetOffset();
		}
	}
}
