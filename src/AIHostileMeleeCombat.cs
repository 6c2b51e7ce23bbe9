/*
 * Drives a hostile melee enemy that never retreats. Combat chases the target to meleeRange and
 * switches to hit mode while WhileInMelee keeps it in melee, then leaves hit mode and chases
 * again. Hitting loops the attack clip and keeps the weapon lethal only while the clip plays. An
 * unreachable target switches the AI to the leash state.
 */
using UnityEngine;
using System.Collections;

public class AIHostileMeleeCombat : MonoBehaviour, AIStateScript
{
	public float			meleeRange;
	public bool				hitting;
	public bool				fadeAnimation;
	
	AIObject				ai;
	MeleeWeapon				weapon;
	
	float					combatRange;
	
	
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
		this.weapon = GetComponentInChildren<MeleeWeapon>();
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
		ai.anim[AnimationNames.attack].enabled = true;
		while(true)
		{
			// The weapon is lethal only while the attack clip plays. This loop has no exit of its
			// own and ends only when OnExitHitMode or Exit stops it.
			weapon.lethal = true;
			yield return Utils.PlayAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
			weapon.lethal = false;
			if (fadeAnimation)
			{
				yield return Utils.FadeOutAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
				ai.anim[AnimationNames.attack].time = 0;
			}
		}
	}
	
	void OnExitHitMode()
	{
		weapon.lethal = false;
		if (ai.anim != null)
		{
			StopCoroutine("Hitting");
			Utils.FadeOutAnimation(ai.anim, AnimationNames.attack, ai.props.GetFadeInTime(AnimationNames.attack));
			
			// After the attack fades, the enemy blends into the run clip to match the chase that
			// Combat starts next.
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
			
			yield return ai.motion.SetMeleeTarget(ai.targetNavigator, this.meleeRange, AIMoveType.run);
			// A target that cannot be reached ends combat here, and the leash state takes over.
			if (!ai.targetNavigator.isReachable)
			{
				ai.AttemptStateSwitch(AIState.leash);
				yield break;
			}
				
			OnEnterHitMode();
			yield return ai.motion.WhileInMelee(ai.targetNavigator, 0.0f);
			
			OnExitHitMode();
		}
	}
	
	public void Enter ()
	{
		ai.eyes.isActive = true; // restore these properties because Navigator overwrites them.
		foreach (Renderer r in ai.renderers) { r.enabled = true; }
		
		StartCoroutine("Combat");
	}
		
	public void Exit ()
	{
		OnExitHitMode();
		StopAllCoroutines();
		ai.navigation.FocusOff();
	}
}
