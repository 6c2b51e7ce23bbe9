/*
 * Shoot plays a sound and launches a shot at a point shotOffset above the parent AIObject's
 * current target, ignoring that AIObject, with force equal to the aim vector times power. Sting
 * only plays a sound at this position.
 */
using UnityEngine;

public class WormHoleWaspAnimationEvents : MonoBehaviour {
	AIObject ai;
	
	public GameObject shotPrefab;
	
	public Transform shotSource;
	
	public float power = 300;
	
	public float shotOffset = 1.5f;
	public float damage = 5f;
	
	ManagedClip biteSound;
	ManagedClip sting;

	void Start () {
		ai = Utils.GetComponentInParents<AIObject>(transform);
		
		biteSound = ManagedAudio.GetClip ("spidershoot");
		sting = ManagedAudio.GetClip ("waspsting");
	}
	
	void Shoot() {
		biteSound.PlayOnce(gameObject);
		
		Vector3 shotVec = (ai.currentTarget.transform.position + Vector3.up * shotOffset) - shotSource.position;
		
		GameObject go = (GameObject)Instantiate(shotPrefab, shotSource.position, Quaternion.identity);
		BulletControl ctrl = go.GetComponent<BulletControl>();
		ctrl.Ignore(ai.gameObject);
		ctrl.damage = damage;
		
		go.rigidbody.AddForce(shotVec * power);
		go.transform.forward = shotVec;
	}
	
	void Sting() {
		sting.PlayOnce (transform.position);
	}
}
