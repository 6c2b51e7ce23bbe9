/*
 * Always returns the pose its transform had at Awake and ignores any later movement.
 */
using UnityEngine;

public class CameraFixedSpot : CameraScript {

	Vector3 pos;
	Vector3 fwd;
	
	// Use this for initialization
	void Awake () {
		pos = transform.position;
		fwd = transform.forward;
	}
	
	public override void GetPositionAndLookVector(ref Vector3 p, ref Vector3 f) {
		p = pos;
		f = fwd;
	}
}
