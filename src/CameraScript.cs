/*
 * Base for camera behaviours that write a position and a look vector into the passed references.
 */
using UnityEngine;

public abstract class CameraScript : MonoBehaviour {
	public abstract void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward);
}
