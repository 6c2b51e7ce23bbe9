/*
 * Makes a suicide enemy run at its target, with an optional looping move sound. Once
 * SetMeleeTarget finishes at explodeRange, the enemy stops the sound, freezes and sends itself
 * Die.
 */
using UnityEngine;
using System.Collections;

public class AIHostileSelfDestructCombat : MonoBehaviour, AIStateScript
{
    public string           moveSound;
    public string           activateSound;
	public float			explodeRange;
	
	AIObject				ai;
	
	public AIState implementsState
	{
		get { return AIState.hostile; }
	}
	
	void Awake ()
	{
		ai = GetComponent<AIObject>();
	}
	
	IEnumerator Banzai ()
	{
		ai.navigation.FocusOff();	
        ManagedClip snd_move = null; 
        AudioSource src = null; 
        // An empty sound name skips the sound, and a name with no clip leaves src null, so the
        // later Stop is skipped too.
        if (moveSound.Length > 0)
        {
            snd_move = ManagedAudio.GetClip(moveSound);
            if (snd_move != null) src = snd_move.PlayLooping(gameObject);
        }

		yield return ai.motion.SetMeleeTarget(ai.targetNavigator, this.explodeRange, AIMoveType.run);
        if (src != null) src.Stop();
        ai.motion.Freeze();
		SendMessage("Die");
	}
	
	public void Enter ()
	{
        if (activateSound.Length > 0) ManagedAudio.GetClip(activateSound).PlayOnce();
		if (gameObject.active)
		{
			StartCoroutine("Banzai");
		}
	}
		
	public void Exit ()
	{
		StopCoroutine("Banzai");
		ai.navigation.FocusOff();
	}
}
