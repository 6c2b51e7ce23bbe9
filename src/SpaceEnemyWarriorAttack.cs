/*
 * Runs a warrior's melee attack. OnAttack starts Go only when no attack is running and the shared
 * EnemyCounter allows one. Go jumps to the player, plays the attack while PlayAttackSound lands
 * the hit and plays two swing sounds, then jumps back. StartAttack and EndAttack are kept paired:
 * OnHalt ends the attack only while attacking is set, and StopAll blocks any later attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceEnemyWarriorAttack : MonoBehaviour {
	public float firstSwing;
	public float secondSwing;
	public float minPitch;
	public float maxPitch;
	
	Animation anim;
	AnimationProperties props;
	SpaceEnemy enemy;
	List<ManagedClip> _attackSounds;
	EnemyCounter spots;
	
	public float attackSoundDelay = 0.6f;
	public float damageAmount = 8;
	public string[] attackSounds = new string[] {"alienswordswing"};
	
	CharacterCollision player;
	bool stopAll;
	bool attacking;
	
	void Start() {
		props = GetComponentInChildren<AnimationProperties>();
		anim = GetComponentInChildren<Animation>();
		enemy = GetComponent<SpaceEnemy>();
		spots = (EnemyCounter)FindObjectOfType(typeof(EnemyCounter));
		player = (CharacterCollision)FindObjectOfType(typeof(CharacterCollision));
		_attackSounds = new List<ManagedClip>();
		foreach (string s in attackSounds) {
			_attackSounds.Add(ManagedAudio.GetClip(s));
		}
	}
	
	void OnDeactivate() {
		// A fade time of zero drops both animations at once.
		anim.Blend("attack", 0, 0);
		anim.Blend("backwards", 0, 0);
	}
	
	void StopAll() {
		if (stopAll) {
			return;
		}
		stopAll = true;
		OnHalt();
	}

	void OnHalt() {
		if (attacking) {
			spots.EndAttack();
			attacking = false;
			StopAllCoroutines();
		}
	}

	public void OnAttack() {
		if (stopAll) {
			return;
		}
		if (!attacking && spots.CanAttack()) {
			StartCoroutine("Go");
		}
	}
	
	IEnumerator PlayAttackSound(float animDuration) {
		// With animDuration 2 and firstSwing 0.3, the player is hit at 0.6 seconds.
		yield return new WaitForSeconds(animDuration * firstSwing);

		player.OnHit(HitType.warrior);
		
		ManagedClip swing1 = Utils.PickRandom<ManagedClip>(_attackSounds);
		swing1.PlayOnce(gameObject, swing1.desiredVolume, Random.Range(minPitch, maxPitch));
		
		// This wait counts from the first swing, so with secondSwing 0.4 the second sound plays at
		// 1.4 seconds.
		yield return new WaitForSeconds(animDuration * secondSwing);
		ManagedClip swing2 = Utils.PickRandom<ManagedClip>(_attackSounds);
		swing2.PlayOnce(gameObject, swing2.desiredVolume, Random.Range(minPitch, maxPitch));
	}
	
	IEnumerator Go() {
		anim.CrossFade("forward", props.GetFadeInTime("forward"));
		
		attacking = true;
		spots.StartAttack();
		
		yield return enemy.JumpToPlayer(0.5f, 1, true);
		
		// Rewinding makes each attack play its clip from the start.
		anim["attack"].time = 0;
		anim.CrossFade("attack", props.GetFadeInTime("attack"));
		
		float animDuration = anim["attack"].length / anim["attack"].speed;
		StartCoroutine("PlayAttackSound", animDuration);
		yield return new WaitForSeconds(animDuration);
		anim.Blend("attack", 0, props.GetFadeInTime("attack"));
		anim.CrossFade("backwards", props.GetFadeInTime("backwards"));
		// The flag is cleared before the return jump, so a halt during that jump does not call
		// EndAttack twice.
		attacking = false;
		spots.EndAttack();
				
		yield return enemy.JumpToPlayer(0.5f, 1, false);
	}
}
