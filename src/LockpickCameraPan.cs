/*
 * Returns a fixed camera position and look direction set on this component, and ignores the values
 * passed in.
 */
using UnityEngine;

public class LockpickCameraPan : CameraScript
{
	public Vector3 pos;
	public Vector3 forward;
	
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward)
	{
		pos = this.pos;
		forward = this.forward;
	}
}
