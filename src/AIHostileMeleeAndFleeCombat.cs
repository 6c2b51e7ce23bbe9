/*
 * Drives a hostile melee enemy that alternates attack bursts with retreats. Combat chases the
 * target into melee range and runs the Hitting loop while in melee. It re-engages until the motion
 * component reports no attack time left, then flees to fleeRange and waits there for
 * timeBetweenAttacks before the cycle restarts; StopMotion switches between run and walk during
 * each chase. OnHit restarts Combat at once when the enemy is hit while fleeing, and a hit during
 * a swing may trigger Stumble, which resumes Combat afterwards.
 */
using UnityEngine;
using System.Collections;

public class AIHostileMeleeAndFleeCombat : MonoBehaviour, AIStateScript
{
	public float			fleeRange					= 10.0f;
	public float			meleeRange;
	public bool				hitting;
	public float			timeBetweenAttacks			= 4.0f;
	public float			attackTime					= 16.0f;
	/// <summary>
	/// Chance from 0 to 1 that a hit during a swing causes a stumble: OnHit stumbles when
	/// Random.value exceeds 1 - stumbleOdds, so 0.5 gives about even odds.
	/// </summary>
	public float			stumbleOdds					= 0.5f;
	public bool				fadeAnimation;
	
	public float 			runTime						= 10.0f;
	public float			walkTime					= 3.0f;
	/// <summary>
	/// Fraction by which StopMotion varies runTime and walkTime; with runTime 10 and 0.30, each run
	/// phase lasts between 7 and 13 seconds.
	/// </summary>
	public float			randomDeviation				= 0.30f;
		
	AIObject				ai;
	MeleeWeapon				weapon;
	
	/// <summary>
	/// Set to ask Hitting to stop after its current swing; Hitting sets interruptDone once it has
	/// left its loop.
	/// </summary>
	bool					interrupt;
	bool					interruptDone;
	bool 					fleeing;
	bool					inMelee;
	
	float					combatRange;

	public AIState implementsState
	{
		get { return AIState.hostile; }
	}
	
	void Awake () 
	{
		ai = GetComponent<AIObject>();
		weapon = GetComponentInChildren<MeleeWeapon>();
	}
	void Start()
	{
	}
		
	void OnEnterHitMode ()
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
		interrupt = false;
		ai.anim[AnimationNames.attack].enabled = true;
		while(!interrupt)
		{
			if(weapon != null)
			{
				weapon.lethal = true;
			}
			// The weapon deals damage only while the attack clip plays, and is switched off before
			// any fade-out.
			yield return Utils.PlayAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
			if(weapon != null)
			{
				weapon.lethal = false;
			}
			if (fadeAnimation)
			{
				yield return Utils.FadeOutAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
				ai.anim[AnimationNames.attack].time = 0;
			}
		}
		interruptDone = true;
	}
	
	IEnumerator OnExitHitModeSubtle()
	{
		// Without an animation no Hitting runs to report the interrupt done.
		interruptDone = ai.anim == null;
		interrupt = true;
		
		// Waits for Hitting to finish its current swing rather than cutting it off, unlike
		// OnExitHitMode, which stops Hitting at once.
		while(!interruptDone)
		{
			yield return null;
		}
		
		hitting = false;
		
		ai.navigation.FocusOff();
	}
	
	void OnExitHitMode()
	{
		if(weapon != null)
		{
			weapon.lethal = false;
		}
		if(ai.anim != null)
		{
			StopCoroutine("Hitting");
			Utils.FadeOutAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
		}
		hitting = false;
		
		ai.navigation.FocusOff();
	}
		
	void CheckRange ()
	{		
		float dist = Vector3.Distance(ai.currentTarget.transform.position, transform.position);
		
		if (dist <= meleeRange && !hitting)
		{
			OnEnterHitMode();
		}
		else if (dist > meleeRange && hitting)
		{
			OnExitHitMode();
		}
	}
	
	void OnHit ()
	{
		if(fleeing)
		{
			fleeing = false;
			// Restarting Combat from the top makes a fleeing enemy turn and charge again instead
			// of finishing its wait at range.
			StopCoroutine("Combat");
			StartCoroutine("Combat");
		}
		else if(hitting && Random.value > 1.0f - stumbleOdds)
		{
			// The stumble stops the swing at once and replaces Combat; Stumble starts Combat again
			// when the stumble motion ends.
			OnExitHitMode();
			StopCoroutine("Combat");
			StartCoroutine("Stumble");
		}
	}
	
	IEnumerator Stumble()
	{
		ai.navigation.FocusOn(ai.currentTarget);
		yield return ai.motion.Stumble(ai.targetNavigator, 3.0f, 0.1f, AIMoveType.walk);
		StartCoroutine("Combat");
	}
	
	IEnumerator StopMotion()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(
				runTime * (1.0f - randomDeviation), 
				runTime * (1.0f + randomDeviation)));
				
			ai.motion.moveType = AIMoveType.walk;
			
			yield return new WaitForSeconds(Random.Range(
				walkTime * (1.0f - randomDeviation), 
				walkTime * (1.0f + randomDeviation)));
				
			ai.motion.moveType = AIMoveType.run;
		}
	}
	
	IEnumerator Combat ()
	{
		this.fleeing = false;
		while (true)
		{
			// WhileInMelee receives this time. After each melee spell, time becomes
			// ai.motion.remaining, and the do loop keeps chasing until remaining reaches zero or
			// below.
			var time = this.attackTime;
			
			ai.navigation.FocusOn(ai.currentTarget);
			
			do{
				
				StartCoroutine("StopMotion");
				
				yield return ai.motion.SetMeleeTarget(ai.targetNavigator, this.meleeRange, AIMoveType.run);
				// An unreachable target hands control to the leash state, which runs the enemy
				// back to its leash point.
				if (!ai.targetNavigator.isReachable)
				{
					ai.AttemptStateSwitch(AIState.leash);
					yield break;
				}
				
				// The chase is over, so the run and walk alternation must not keep changing
				// moveType during melee.
				StopCoroutine("StopMotion");
				
				OnEnterHitMode();
				yield return ai.motion.WhileInMelee(ai.targetNavigator, time);
				// Waiting on OnExitHitModeSubtle lets the current swing finish before the next
				// chase or the retreat begins.
				yield return StartCoroutine("OnExitHitModeSubtle");
				time = ai.motion.remaining;
				
			}while(ai.motion.remaining > 0.0f);
			
			// fleeing stays true through the retreat and the wait at range; this is the window in
			// which OnHit restarts Combat.
			this.fleeing = true;
			ai.navigation.FocusOff();
			
			yield return ai.motion.SetRangedTarget(ai.targetNavigator, this.fleeRange, AIMoveType.run);
			ai.navigation.FocusOn(ai.currentTarget);
			
			yield return ai.motion.WhileAtRange(ai.targetNavigator, this.timeBetweenAttacks);
			
			fleeing = false;
		}
	}
	
	public void Enter ()
	{
		foreach (Renderer r in ai.renderers) { r.enabled = true; }
		// StartCoroutine cannot run on an inactive GameObject, so Combat is started only when the
		// object is active.
		if (gameObject.active)
		{
			StartCoroutine("Combat");
		}
	}
		
	public void Exit ()
	{
		// OnExitHitMode runs before StopAllCoroutines, so the weapon is made harmless and focus is
		// released even if a swing was under way.
		OnExitHitMode();
		StopAllCoroutines();
		ai.navigation.FocusOff();
	}
}
