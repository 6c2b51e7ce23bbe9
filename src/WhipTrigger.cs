/*
 * Forwards every trigger entry to the parent LanveTixMeleeWeapon, which filters by tag.
 */
using UnityEngine;

public class WhipTrigger : MonoBehaviour {
	void OnTriggerEnter(Collider c) {
		transform.GetComponentInParents<LanveTixMeleeWeapon>().OnTriggerEnter(c);
	}
}
