/*
 * Dead state for the wormhole wasp. It grants experience and, if there is an animation, removes
 * all colliders and plays the die clip. It then fades out through HitFlash, destroys the object
 * and plays the capture sound at its position.
 */
using UnityEngine;
using System.Collections;

public class AIWormholeWaspDead : MonoBehaviour, AIStateScript
{
	public GameObject			ragdoll;	
	public CharacterStats.ExperienceType experience;
	
	AIObject					ai;
	
	ManagedClip					snd_capture;
	
	void Awake ()
	{
		ai = GetComponent<AIObject>();
		snd_capture = ManagedAudio.GetClip("enemycapturewarp");
	}
	
	public AIState implementsState
	{
		get { return AIState.dead; }
	}
	
	public void Enter ()
	{
		ai.eyes.isActive = false; // restore these properties because Navigator overwrites them.
		foreach (Renderer r in ai.renderers) { r.enabled = true; }
		
		if (ai.anim != null)
		{
			StartCoroutine(AnimateVanish());
		}
		
		CharacterStats.AddExperience(experience);
	}
	
	IEnumerator AnimateVanish ()
	{
		foreach ( Collider c in GetComponentsInChildren<Collider>() ) Destroy(c);
				
		ai.anim.CrossFade("die", ai.props.GetFadeInTime("die"));
		// Dividing by speed gives the real play time; a 2-second clip at speed 2 waits 1 second.
		float dur = ai.anim["die"].length/ai.anim["die"].speed;
		yield return new WaitForSeconds(dur);
		
		yield return GetComponent<HitFlash>().Fade();
		Utils.SafeDestroy(gameObject);
		
		snd_capture.PlayOnce(transform.position);
	}
		
	public void Exit ()
	{
	}
}
