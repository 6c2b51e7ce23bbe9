/*
 * Tracks a character's health and shield and reports idle, hit or dead. At Start, health is scaled
 * by the hitpoint modifier, an AINavigation's speeds are scaled by the move-speed modifier, and
 * the hurt sounds are loaded. Damage drains the shield first and puts the rest on health. It then
 * plays a random hurt sound, and either sends Die once or flags a short hit state.
 */
using UnityEngine;
using System.Collections;

public class CharacterStatus : MonoBehaviour, StatusScript {

	public float health = 30;
	public float maxHealth = 30;
	public float shield = 0;
	public bool immortal = false;
	
	public float maxShield = 30;
	
	public StatusMode statusMode {
		get {
			if(dead)
				return StatusMode.dead;
			if(hit)
				return StatusMode.hit;
			return StatusMode.idle;
		} 
	}
	
	private bool dead = false;
	private bool hit  = false;
	
	public string[] hurtSounds;
	protected ManagedClip[] hurtSoundsClips;
	public bool playHurtSoundInStereo = true;
	
	void Start() {
		// Current and maximum health are both scaled, so 30 with a modifier of 1.5 becomes 45 of
		// 45.
		health    = GameSettings.GetHitpointModifier() * health;
		maxHealth = GameSettings.GetHitpointModifier() * maxHealth;
		AINavigation ai = GetComponent<AINavigation>();
		if(ai != null) {
			ai.baseSpeed     *= GameSettings.GetMovespeedModifier();
			ai.baseTurnSpeed *= GameSettings.GetMovespeedModifier();
		}
		
		hurtSoundsClips = new ManagedClip[hurtSounds.Length];
		for(int i = hurtSoundsClips.Length-1; i >= 0; i--) {
			hurtSoundsClips[i] = ManagedAudio.GetClip(hurtSounds[i]);
		}
	}
	
	/// <summary>
	/// Keeps statusMode at hit for 0.2 s after each damage that is not lethal.
	/// </summary>
	IEnumerator Hit() {
		hit = true;
		yield return new WaitForSeconds(0.2f);
		hit = false;
	}
	
	void HitByBullet(Bullet bullet) {
		Damage(bullet.damage);
	}
	
	public void Damage(float amount) {
		if(immortal) return;
		
		shield -= amount;
		
		SendMessage("OnHit", null, SendMessageOptions.DontRequireReceiver);
		
		// For example, shield 5 and amount 8 leave the shield at -3, so health drops by 3 and the
		// shield resets to 0.
		if(shield < 0) {
			health += shield;
			shield = 0;
		}
		
		// optional sounds
		if(hurtSoundsClips.Length > 0) {
			if(playHurtSoundInStereo)
				((ManagedClip)Utils.PickRandom(hurtSoundsClips)).PlayOnce(transform.position);
			else
				((ManagedClip)Utils.PickRandom(hurtSoundsClips)).PlayOnce();
		}
		
		if(health <= 0) {
			// The dead flag stops Die from being sent again when a dead character keeps taking
			// damage.
			if(!dead) {
				gameObject.SendMessage("Die", null, SendMessageOptions.DontRequireReceiver);
				dead = true;
			}
		} else // hit
			StartCoroutine(Hit());
	}
}
