/*
 * Runs a spider's ranged attack. OnAttack starts Go, which plays the attack animation, fires a
 * homing projectile at the player's head partway through, then fades the animation out. OnHalt
 * cancels a running attack, and StopAll does so permanently, since OnAttack refuses to start once
 * stopAll is set.
 */
using UnityEngine;
using System.Collections;

public class SpaceEnemySpiderAttack : MonoBehaviour {
	public Transform shootFrom;
	public GameObject projectilePrefab;
	public float shotPercentage = 0.6f;
	public float power = 500;

	Transform head;
	Transform player;
	Animation anim;
	AnimationProperties props;
	
	ManagedClip biteSound;
		
	bool attacking = false;
	bool stopAll = false;
	
	void Start() {
		head = GameObject.FindWithTag("PlayerHead").transform;
		props = GetComponentInChildren<AnimationProperties>();
		anim = GetComponentInChildren<Animation>();
		player = GameObject.FindWithTag("Player").transform;
		biteSound = ManagedAudio.GetClip("spidershoot");
	}	

	void StopAll() {
		if (stopAll) {
			return;
		}
		stopAll = true;
		OnHalt();
	}

	public void OnAttack() {
		if (stopAll) {
			return;
		}
		StartCoroutine(Go());
	}
	
	void OnHalt() {
		if (attacking) {
			attacking = false;
			// The coroutines stop only after the fade is requested, so an interrupted attack still
			// blends out.
			anim.Blend("attack", 0, props.GetFadeInTime("attack"));
			StopAllCoroutines();
		}
	}
	
	void Shoot() {
		biteSound.PlayOnce(gameObject);
		Vector3 direction = head.position - shootFrom.position;
		// Removing the part along the player's forward aims at the head within the plane across
		// the player's facing.
		direction -= Vector3.Project(direction, player.forward);
		GameObject go = (GameObject)Instantiate(projectilePrefab, 
			shootFrom.position, Quaternion.identity
		);
		BulletControl b = go.GetComponent<BulletControl>();
		// The spider's own collider is handed to Ignore before the bullet can touch it.
		b.Ignore(GetComponentInChildren<Collider>());
		// Setting target makes BulletControl steer toward the head.
		b.target = head.gameObject;
		// The direction is not normalized, so the force grows with the distance to the head.
		go.rigidbody.AddForce(direction * power * GameSettings.speedFactor);
		go.rigidbody.useGravity = false;
		go.transform.forward = direction;
	}
	
	IEnumerator Go() {
		attacking = true;
		anim.CrossFade("attack", props.GetFadeInTime("attack"));
		// For a 2-second clip at speed 1 and shotPercentage 0.6, the shot fires at 1.2 seconds and
		// the attack ends at 2 seconds.
		yield return new WaitForSeconds(anim["attack"].length / anim["attack"].speed * shotPercentage);
		Shoot();
		yield return new WaitForSeconds(anim["attack"].length / anim["attack"].speed * (1 - shotPercentage));
		
		anim.Blend("attack", 0, props.GetFadeInTime("attack"));
		attacking = false;
	}
}
