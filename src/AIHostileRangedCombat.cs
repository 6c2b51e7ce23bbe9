/*
 * Drives a hostile ranged enemy. Start adds a Fire animation event to the attack clip at fireEvent
 * of its length, so the animation fires the shots rather than this script. Combat moves to
 * shootRange, fires repeatedly while WhileAtRange holds, then leaves fire mode and repositions.
 * Hitting loops the attack clip, pausing timeBetweenShots between shots.
 */
using UnityEngine;
using System.Collections;

public class AIHostileRangedCombat : MonoBehaviour, AIStateScript
{
	
	public float			shootRange;
	public bool				hitting;
	/// <summary>
	/// Fraction of the attack clip's length at which the Fire event is placed; with 0.2 and a
	/// 1.5-second clip, the event fires at 0.3 seconds.
	/// </summary>
	public float			fireEvent					= 0.2f;
	public float			timeBetweenShots			= 2.0f;
	public bool				fadeAnimation;
	
	AIObject				ai;
	
	float					combatRange;

	// The attack clips given the Fire event in this level: each enemy type may have its own.
	static System.Collections.Generic.List<AnimationClip> firingClips = new System.Collections.Generic.List<AnimationClip>();


	public AIState implementsState
	{
		get { return AIState.hostile; }
	}

	void Awake () 
	{
		ai = GetComponent<AIObject>();
	}
	
	void Start ()
	{
		// The shared list is cleared once per level, and each clip then gets the Fire event at
		// most once. The clip is shared by every enemy that uses it, and a further AddEvent on the
		// same clip would add a second event.
		if (Execute.OncePerLevel("AddFireEvent"))
		{
			firingClips.Clear();
		}
		if (ai.anim != null && !firingClips.Contains(ai.anim[AnimationNames.attack].clip))
		{
			firingClips.Add(ai.anim[AnimationNames.attack].clip);
			AnimationEvent eventFire = new AnimationEvent();
			eventFire.functionName = "Fire";
			eventFire.time = fireEvent * ai.anim[AnimationNames.attack].length;
			// DontRequireReceiver stops the event from logging an error on objects that have no
			// Fire method.
			eventFire.messageOptions = SendMessageOptions.DontRequireReceiver;
			ai.anim[AnimationNames.attack].clip.AddEvent(eventFire);
		}		
	}
	
	void OnEnterFireMode ()
	{
		if (ai.anim != null)
		{
			StartCoroutine("Hitting");
			ai.anim.CrossFade(AnimationNames.stand, ai.props.GetFadeInTime(AnimationNames.stand));
		}
		hitting = true;
		ai.navigation.FocusOn(ai.currentTarget);
	}
	
	IEnumerator Hitting ()
	{
		ai.anim[AnimationNames.attack].enabled = true;
		while(true)
		{
			yield return Utils.PlayAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
			if (fadeAnimation)
			{
				yield return Utils.FadeOutAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
				ai.anim[AnimationNames.attack].time = 0;
			}
			// The pause comes after the clip and any fade, so the gap between shots is the clip
			// time plus timeBetweenShots.
			yield return new WaitForSeconds(timeBetweenShots);
		}
	}
	
	void OnExitFireMode()
	{
		if (ai.anim != null)
		{
			StopCoroutine("Hitting");
			Utils.FadeOutAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
			
			ai.anim.CrossFade(AnimationNames.run, ai.props.GetFadeInTime(AnimationNames.run));
		}
		hitting = false;
		
		ai.navigation.FocusOff();
	}
	
	
	IEnumerator Combat ()
	{
		ai.navigation.FocusOn(ai.currentTarget);
		while (true)
		{
			yield return ai.motion.SetRangedTarget(ai.targetNavigator, this.shootRange, AIMoveType.run, !ai.motion.isStuck);
			
			OnEnterFireMode();
			yield return ai.motion.WhileAtRange(ai.targetNavigator, 0.0f);
			
			OnExitFireMode();
		}
	}
	
	public void Enter ()
	{
		ai.eyes.isActive = true; // restore these properties because Navigator overwrites them.
		foreach (Renderer r in ai.renderers) { r.enabled = true; }
		
		{
			StartCoroutine("Combat");
		}
	}
		
	public void Exit ()
	{
		OnExitFireMode();
		StopAllCoroutines();
		ai.navigation.FocusOff();
	}
}
