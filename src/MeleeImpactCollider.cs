/*
 * Turns incoming hits into damage on the nearest CharacterStats up the hierarchy. When a lethal
 * melee weapon enters the trigger, it plays a random hit animation and deals damage by weapon
 * type. An OnExplode message deals mine damage. The stats, the animation properties and the
 * Animation are all found at Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeleeImpactCollider : MonoBehaviour {
    public float pitchMin = 0.7f;
    public float pitchMax = 1.3f;
    public float meleeDamage = 3.0f;
    
	public string[] hitAnims = { "gethit1", "gethit2" };
    
    public float volume;
	public float mineDamage  = 15.0f;
	public float swordDamage = 5.0f;
	public float spiderDamage = 10.0f;
	
    public GameObject hitPrefab;
    ManagedClip snd_meleeHit;
    List<ManagedClip> hitSounds;
    
    CharacterStats stats;
    AnimationProperties props;
    Animation anim;
    string currentAnim;
    
    void Start() {
        stats = Utils.GetComponentInParents<CharacterStats>(transform);
        props = stats.GetComponentInChildren<AnimationProperties>();
        anim  = stats.GetComponentInChildren<Animation>();
    }
    
	void OnTriggerEnter (Collider c) {
        MeleeWeapon weapon = c.gameObject.GetComponent<MeleeWeapon>();
        if(weapon != null && weapon.lethal) {
            currentAnim = (string)Utils.PickRandom(hitAnims);
            // The same fade time from the animation properties is used for both fading in and
            // fading out.
            Utils.PlayAndFadeOutAnimation(anim, currentAnim, props.GetFadeInTime(currentAnim), props.GetFadeInTime(currentAnim));
            Hit(weapon.type);
        }
	}
	
	void OnExplode() {
		Hit(PlanetHitType.explosion);
    }
	
	public void Hit(PlanetHitType type) {
        // Any hit type without a case falls through and deals no damage.
        switch(type) {
            case PlanetHitType.sword:     stats.Hit(swordDamage); break;
            case PlanetHitType.explosion: stats.Hit(mineDamage); break;
            case PlanetHitType.bite:      stats.Hit(spiderDamage); break;
        }
	}
}
