/*
 * Fires a shot from shotSource at a point shotOffset above the parent AIObject's current target,
 * ignoring that AIObject. The force is the aim vector times power, so farther targets get a harder
 * push.
 */
using UnityEngine;

public class PlanetSpiderShot : MonoBehaviour {
	AIObject ai;
	
	public GameObject shotPrefab;
	
	public Transform shotSource;
	
	public float shotOffset = 1.5f;
	public float power;
	public float damage = 5f;

	ManagedClip biteSound;

	void Start () {
		ai = Utils.GetComponentInParents<AIObject>(transform);

		biteSound = ManagedAudio.GetClip ("spidershoot");
	}
	
	void Fire() {
		biteSound.PlayOnce(gameObject);
		
		Vector3 shotVec = (ai.currentTarget.transform.position + Vector3.up * shotOffset) - shotSource.position;
		
		GameObject go = (GameObject)Instantiate(shotPrefab, shotSource.position, Quaternion.identity);
		BulletControl ctrl = go.GetComponent<BulletControl>();
		ctrl.Ignore(ai.gameObject);
		ctrl.damage = damage;
		
		go.rigidbody.AddForce(shotVec * power);
		go.transform.forward = shotVec;
	}
	
}
