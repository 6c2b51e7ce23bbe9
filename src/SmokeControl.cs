/*
 * Stuns enemy AIs entering the smoke by disabling them for stunTime, then restores their earlier
 * state. A previously hostile AI instead re-acquires its old target.
 */
using UnityEngine;
using System.Collections;

public class SmokeControl : MonoBehaviour {
	public float stunTime = 15f;

	void OnTriggerEnter(Collider c) {
		if(c.gameObject.tag == "Enemy") {
			AIObject ai = c.GetComponent<AIObject>();
			if(ai != null && ai.state != AIState.disabled)
				StartCoroutine("Stun", ai);
		}
	}

	IEnumerator Stun(AIObject ai) {
		Eyes tgt = ai.currentTargetEyes;
		AIState s = ai.state;
		ai.AttemptStateSwitch(AIState.disabled);
		yield return new WaitForSeconds(stunTime);
		// The AI may have been destroyed during the stun, so it is checked before restoring.
		if(ai) {
			if(s == AIState.hostile)
				ai.OnTargetAcquired(tgt);
			else
				ai.AttemptStateSwitch(s);
		}
	}
}
