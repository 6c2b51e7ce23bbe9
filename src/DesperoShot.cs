/*
 * Spawns a shot at shotSource aimed at a point shotOffset above the Player, ignoring the shooter.
 * The force is the full aim vector times power, so farther targets get a harder push.
 */
using UnityEngine;

public class DesperoShot : MonoBehaviour {
	public GameObject shotPrefab;

	public Transform shotSource;
	
	Transform target;
	
	public float power = 300;
	
	public float shotOffset = 1f;
	public float damage = 0.5f;
	
	void Start () {
		target = GameObject.FindWithTag ("Player").transform;

	}
	
	void ShootProjectile() {
		ManagedAudio.GetClip("desperoshoot").PlayOnce(transform.position, 1f, Random.Range(0.9f, 1.3f));

		Vector3 shotVec = (target.position + Vector3.up * shotOffset) - shotSource.position;
		
		GameObject go = (GameObject)Instantiate(shotPrefab, shotSource.position, Quaternion.identity);
		BulletControl ctrl = go.GetComponent<BulletControl>();
		ctrl.Ignore(gameObject);
		ctrl.damage = damage;
		
		go.rigidbody.AddForce(shotVec * power);
		go.transform.forward = shotVec;
	}
	
}
