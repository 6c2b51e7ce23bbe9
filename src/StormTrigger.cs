/*
 * Forwards enemy-tagged trigger entries to the StormControl found among its parents.
 */
using UnityEngine;

public class StormTrigger : MonoBehaviour {
	StormControl ctrl;

	public float stunTime = 15f;

	void Start() {
		ctrl = transform.GetComponentInParents<StormControl>();
	}

	void OnTriggerEnter(Collider c) {
		if(c.gameObject.tag == "Enemy")
			ctrl.Hit(c);
	}
}
