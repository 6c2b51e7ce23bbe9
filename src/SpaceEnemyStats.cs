/*
 * Tracks an enemy's health and reacts to bullet hits. Start scales health by the game's hitpoint
 * modifier and loads the pain clips. Each HitByBullet subtracts damage, plays a pain sound while
 * the enemy survives, and on reaching zero sends Die and awards experience. OnDeactivate restores
 * full health for the next activation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceEnemyStats : MonoBehaviour {
	public float health = 100;
	public float maxHealth = 100;
	public float damage = 51;
	public CharacterStats.ExperienceType experience;
	
	public float minPainPitch = 0.8f;
	public float maxPainPitch = 1.2f;
	public float painCooldownTime = 0.5f;
	public bool painCooldown = false;
	
	public string genericHitSound = "enemyhitgeneric";
	public string[] painSounds;
	protected List<ManagedClip> _painSounds;
	
	void Start() {
		maxHealth *= GameSettings.GetHitpointModifier();
		health *= GameSettings.GetHitpointModifier();
		
		_painSounds = new List<ManagedClip>();
		if (painSounds.Length > 0) {
			foreach (string s in painSounds) {
				_painSounds.Add(ManagedAudio.GetClip(s));
			}
		}
	}
	
	void OnDeactivate() {
		health = maxHealth;
	}
	
	protected void PlayPainSound() {
		// The cooldown flag keeps rapid hits from stacking pain sounds within painCooldownTime.
		if (painCooldown) {
			return;
		}
		if (_painSounds.Count == 0) {
			return;
		}
		ManagedClip clip = Utils.PickRandom<ManagedClip>(_painSounds);
		clip.PlayOnce(gameObject, clip.desiredVolume, Random.Range(minPainPitch, maxPainPitch));
		ManagedAudio.GetClip(genericHitSound).PlayOnce(gameObject);
		painCooldown = true;
		StartCoroutine("PainCooldown");
	}
	
	protected IEnumerator PainCooldown() {
		yield return new WaitForSeconds(painCooldownTime);
		painCooldown = false;
	}
	
	void HitByBullet() {
		// Hits after death are ignored, so Die and experience happen only once.
		if (health <= 0) {
			return;
		}
		// With modifier 1, health 100 and damage 51, the first hit leaves 49 with a pain sound and
		// the second leaves -2 and sends Die.
		health -= damage;
		if (health > 0) {
			PlayPainSound();
		}
		if (health <= 0) {
			SendMessage("Die");
			CharacterStats.AddExperience(experience);
		}
	}
}
