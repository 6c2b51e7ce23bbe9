/*
 * Watches a box in this object's local space and switches the main camera's follow script to top
 * view while the tagged player is inside, and back when they leave.
 */
using UnityEngine;

public class ElevatorTrigger : MonoBehaviour {

	public Vector3 center;
	public Vector3 size;
	
	Transform player;
	LanveTixFollowCameraJnD cam;
	Bounds box;
	bool playerIn;
	
	void Start()
	{
		player = GameObject.FindWithTag("Player").transform;
		cam = Camera.main.GetComponent<LanveTixFollowCameraJnD>();
		box = new Bounds(center,size);
	}
	
	void FixedUpdate()
	{
		// Testing in local space lets the axis-aligned Bounds follow the trigger's rotation and
		// scale.
		var pInSelfSpace = transform.InverseTransformPoint(player.position);
		bool playerIsInside = box.Contains(pInSelfSpace);
		// Acts only on a change, so each entry and each exit calls ToggleTopView once.
		if(playerIsInside != playerIn)
		{
			playerIn = playerIsInside;
			if(playerIn)
			{
				OnPlayerEnter();
			}
			else
			{
				OnPlayerExit();
			}
		}
	}
	
	void OnPlayerEnter()
	{
		cam.ToggleTopView(true);
	}
	
	void OnPlayerExit()
	{
		cam.ToggleTopView(false);
	}
	
	void OnDrawGizmosSelected()
	{
		// Uses the same local matrix, so the gizmo matches the box being tested.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(center,size);
	}
}
