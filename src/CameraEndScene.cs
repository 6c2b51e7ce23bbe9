/*
 * Follows two bones of the spawned player. The camera sits at CameraBone and looks toward
 * CameraTargetBone, and both bones are found once at Start.
 */
using UnityEngine;

public class CameraEndScene : CameraScript {
	private Transform cameraNode;
	private Transform targetNode;
	private LimbLookup limbLookup;
	
	void Start () {
		CharacterSpawner spawner = Hierarchy.GetComponentWithTag<CharacterSpawner>();
		limbLookup = spawner.player.GetComponentInChildren<LimbLookup>();
		
		cameraNode = limbLookup.GetLimb("CameraBone");
		targetNode = limbLookup.GetLimb("CameraTargetBone");
	}
	
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd) {
		pos = cameraNode.position;
		fwd = targetNode.position - cameraNode.position;
	}
}
