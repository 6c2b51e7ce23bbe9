/*
 * Turns trigger contacts and hit reports into damage, camera shake, a hit animation and a
 * rate-limited grunt for the player. OnTriggerEnter notifies the touched object's hierarchy, then
 * either collects an orb or maps the collider tag to a HitType for OnHit. OnHit picks the damage
 * for that type and passes it to CharacterStats.Hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterCollision : MonoBehaviour {
	public string[] hurtSounds = new string[]{"playergrunt1", "playergrunt2", "playergrunt3"};
	AnimationProperties props;
	Animation anim;

	List<ManagedClip> sounds;

	CharacterStats stats;

	bool grunting;
	
	public float gruntCoolDownTime = 1f;

	public float mineDamage = 5.0f;
	public float astroidDamage = 10f;

	public float warriorDamage = 8f;
	public float eelDamage = 9f;
	public float spiderDamage = 10f;

	CameraShaker shaker;

	void Start () {
		shaker = (CameraShaker) FindObjectOfType(typeof(CameraShaker));

		props = GetComponentInChildren<AnimationProperties> ();
		anim = GetComponentInChildren<Animation> ();
		stats = GetComponentInChildren<CharacterStats> ();

		sounds = ManagedAudio.GetClips (hurtSounds);
	}

	/// <summary>
	/// Keeps grunting true for gruntCoolDownTime seconds, so with the default of 1 second at most
	/// one grunt starts per second.
	/// </summary>
	System.Collections.IEnumerator GruntCoolDown() {
		grunting = true;

		yield return new WaitForSeconds (gruntCoolDownTime);

		grunting = false;
	}

	void Grunt() {
		if (stats.immortal) {
			return;
		}

		if (!grunting) {
			Utils.PickRandom(sounds).PlayOnce();
			StartCoroutine("GruntCoolDown");
		}
	}

	void OnHit() {
	}

	public void OnHit(HitType type) {
		if (GameSettings.gameOver) {
			return;
		}

		anim.CrossFade ("hit", props.GetFadeInTime ("hit"));
		Grunt ();

		// A HitType without a case below leaves damage at zero, so the hit still animates and
		// grunts but costs nothing.
		float damage = 0f;

		switch(type) {
			case HitType.astroid: {
				if (shaker != null) shaker.Shake(5.0f);
				damage = astroidDamage;
			}
			break;

			case HitType.mine: {
				if (shaker != null) shaker.Shake(5.0f);
				damage = mineDamage;
			}
			break;

			case HitType.eel: {
				damage = eelDamage;
			}
			break;

			case HitType.spider: {
				damage = spiderDamage;
			}
			break;

			case HitType.warrior: {
				damage = warriorDamage;
			}
			break;
		}

		stats.Hit (damage);
	}

	void OnTriggerEnter(Collider c) {
		if (GameSettings.gameOver) {
			return;
		}

		// Sent before the orb and tag checks, so the touched object hears about the player even
		// when no damage follows.
		c.transform.SendMessageUpwards("HitByPlayer", gameObject, SendMessageOptions.DontRequireReceiver);

		RingOrb orb = c.GetComponent<RingOrb> ();
		if (orb != null) {
			stats.AddOrb ();

			Utils.SafeDestroy (orb.gameObject);
			GameSettings.speedFactor += GameSettings.orbIncrease;
		} else {
			if (c.tag == "Ignore") {

			} else if (c.tag == "Astroid") {
				OnHit(HitType.astroid);
			} else if (c.tag == "Mine") {
				OnHit(HitType.mine);
			} else if (c.tag == "Spider") {
				OnHit(HitType.spider);
			}
		}
	}
}
