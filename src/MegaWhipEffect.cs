/*
 * Spawns effectPrefab half a unit above the bone, facing away from its flattened right axis.
 */
using UnityEngine;

public class MegaWhipEffect : MonoBehaviour {
	public GameObject effectPrefab;
	public GameObject bone;

	void MegaEffect()
	{
		Instantiate(effectPrefab, bone.transform.position + Vector3.up*0.5f, Quaternion.LookRotation(Utils.FlattenY(-bone.transform.right)));
	}
}
