/*
 * Places the camera off a path transform so that it follows part of the player's offset. Only the
 * position is set, and the look vector is left untouched.
 */
using UnityEngine;

public class CameraMove : CameraScript
{	
	public Transform path;
	public Transform player;
	public float heightFraction = 0.75f;
	public float widthFraction = 0.55f;
	
	private float distance;
	
	private void Start()
	{
		player = GameObject.FindWithTag("Player").transform;
		distance = transform.localPosition.z;
	}
	
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd)
	{
		Vector3 offset = player.position - path.position;
		Vector3 heightOffset = Vector3.Project(offset, transform.up);
		Vector3 widthOffset = Vector3.Project(offset, transform.right);
		// With heightFraction 0.75, a player 4 units above the path along this camera's up raises
		// the camera by 3 units.
		pos = path.position +
			widthOffset * widthFraction +
			heightOffset * heightFraction +
			path.forward * distance;
	}
}
