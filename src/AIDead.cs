/*
 * Runs the death state for an AI object. Enter shows its renderers, freezes motion and awards the
 * configured experience, then plays a fall animation if one exists and otherwise destroys the
 * object at once. The vanish coroutine removes colliders and waits out the fall clip. It then
 * hands over to a ragdoll, or to a hit-flash fade, before it destroys the object and plays the
 * capture sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIDead : MonoBehaviour, AIStateScript
{
    AIObject ai;
	public AIState implementsState {
		get {
			return AIState.dead;
		}
	}
	void Awake() {
        ai = GetComponent<AIObject>();
        // The capture clip is looked up once here, so the vanish coroutine can play it later
        // without a lookup.
        snd_capture = ManagedAudio.GetClip("enemycapturewarp");
    }
    
	public CharacterStats.ExperienceType experience;
	public string ragroot = "Villain01";
	public GameObject ragdoll;
    ManagedClip snd_capture;
    public void Enter()
    {
        ai.eyes.isActive = false;
        foreach(Renderer r in ai.renderers)
            r.enabled = true;
        
        ai.motion.Freeze();
        
        // animate
        if(ai.anim != null) {
            StartCoroutine(AnimateVanish());
        } else {
            Utils.SafeDestroy(gameObject);
        }
        
        // Experience is granted straight away, before the vanish animation ends, and also when
        // there is no animation at all.
        CharacterStats.AddExperience(experience);
    }
    
    IEnumerator AnimateVanish() {
        // disable colliders
        foreach(Collider c in GetComponentsInChildren<Collider>())
            Destroy(c);
        
        ai.anim.CrossFade("fall", ai.props.GetFadeInTime("fall"));
        // This is the real play time of the clip. A 2 s clip at speed 0.5 lasts 4 s.
        float dur = ai.anim["fall"].length / ai.anim["fall"].speed;
        yield return new WaitForSeconds(dur);
        
        if(ragdoll != null) {
            RagdollControl.Create(transform, ragdoll, ragroot).AnimateDeath();
        } else
            yield return GetComponent<HitFlash>().Fade();
        
        Utils.SafeDestroy(gameObject);
        snd_capture.PlayOnce(transform.position);
    }
    
    public void Exit() {
    }
}
