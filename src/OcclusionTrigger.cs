/*
 * Forces an immediate occlusion check when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class OcclusionTrigger : MonoBehaviour {
	
	void OnTriggerEnter (Collider other) {
		if (other.gameObject.tag == "Player")
			OcclusionGroup.ForceOcclusion();
	}
}
