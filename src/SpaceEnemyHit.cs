/*
 * Flashes an enemy when hit, with an optional hit animation. Each hit starts a Flash coroutine
 * that pushes flashMaterial, fades its alpha to targetAlpha over a third of flashDuration, holds
 * for another third, waits while Die has blocked it, then fades back and pops the material.
 * OnActivate and OnDeactivate clear the block.
 */
using System.Collections;
using UnityEngine;

public class SpaceEnemyHit : MonoBehaviour {
	public Material flashMaterial;
	public float flashDuration = 0.3f;
	public float targetAlpha = 0.4f;
	public bool playHit = false;
	public Renderer ren;
	
	Animation anim;
	AnimationProperties props;	
	bool block;
	
	void Start() {
		anim = GetComponentInChildren<Animation>();
		props = GetComponentInChildren<AnimationProperties>();

		if (ren == null) {
			ren = GetComponentInChildren<SkinnedMeshRenderer>();
		}
	}
	
	void HitByBullet() {
		// Started by name, so each hit runs its own Flash, and each Flash pushes and pops once.
		StartCoroutine("Flash");
		if (playHit) {
			anim.CrossFade("hit", props.GetFadeInTime("hit"));
		}
	}
	
	void OnActivate() {
		block = false;
	}
	
	void OnDeactivate() {
		block = false;
	}
	
	void Die() {
		block = true;
	}
	
	IEnumerator Flash() {
		Material m = Utils.PushMaterial(ren, flashMaterial);
		Color src = m.color; 
		Color dst = src;
		dst.a = targetAlpha;
		
		Timer t = new Timer(flashDuration / 3);
		while (t) {
			m.color = Color.Lerp(src, dst, t.progress);
			yield return null;
		}
		
		yield return new WaitForSeconds(flashDuration / 3);
		
		// After Die the flash stays on until the enemy is activated or deactivated again.
		while (block) {
			yield return null;
		}
		
		t = new Timer(flashDuration / 3);
		while (t) {
			m.color = Color.Lerp(src, dst, 1 - t.progress);
			yield return null;
		}
		Utils.PopMaterial(ren);
	}
}
