/*
 * Adds SpiderFootstep events to the walk and run clips, at each footstep fraction times the clip's
 * length, guarded by Execute.OncePerLevel.
 */
using UnityEngine;

public class SpiderAnimation : MonoBehaviour {

	Animation anim;
	public float[] footsteps = {0.0f, 0.5f};
	
	void Start() {
		anim = GetComponentInChildren<Animation>();
		if(anim != null && Execute.OncePerLevel("SpiderFootstepSound")) {
			AnimationEvent evt;
			for(int i = 0; i < footsteps.Length; i++) {
				evt = new AnimationEvent();
				evt.functionName = "SpiderFootstep";
				// A fraction of 0.5 on a 1.2 s walk clip puts the event at 0.6 s.
				evt.time = footsteps[i] * anim["walk"].length;
				anim["walk"].clip.AddEvent(evt);
				
				evt = new AnimationEvent();
				evt.functionName = "SpiderFootstep";
				evt.time = footsteps[i] * anim["run"].length;
				anim["run"].clip.AddEvent(evt);
			}
		}
	}
}
