/*
 * Estimates speed each frame from position change, classifies it as idle, walk or run by two
 * thresholds, and cross-fades the matching animation. While moving it keeps one looping move sound
 * running and cleans it up on idle.
 */
using UnityEngine;

public class AIMovementAnimation : MonoBehaviour {
	public enum AISpeedType {
		idle,
		walk,
		run
	}

	public float idleThreshold = 0.1f;
	public float walkThreshold = 2f;

	public string moveSound;

	AIObject ai;
	protected ManagedClip snd_move;
	protected AudioSource sndsrc_move;

	Vector3 prevPos;

	// Use this for initialization
	void Start () {
		prevPos = transform.position;
		// An empty moveSound means no movement sound is played.
		if(moveSound.Length > 0) {
			snd_move = ManagedAudio.GetClip(moveSound);
		}
	} 
	void Awake() {
		ai = GetComponent<AIObject>();
	}

	AISpeedType FindSpeed() {
		Vector3 curPos = transform.position;
		Vector3 diff = curPos - prevPos;
		// prevPos is overwritten on every call, so calling this more than once per frame would
		// read near-zero speed.
		prevPos = curPos;
		// Units per second: moving 0.05 in a 0.02 s frame gives 2.5, which is run under the
		// default walkThreshold of 2.
		float speed = diff.magnitude / Time.deltaTime;

		return speed < idleThreshold? AISpeedType.idle : 
			   speed < walkThreshold? AISpeedType.walk
			   						: AISpeedType.run;
	}

	void Update () {
		// Returning here also skips the prevPos update, so the first frame after an animation
		// appears measures from an old position.
		if(ai.anim == null)
			return;
		
		AISpeedType st = FindSpeed();
		// The looping move sound is started once and kept while moving.
		if(st == AISpeedType.walk) {
			if(snd_move != null && !sndsrc_move)
				sndsrc_move = snd_move.PlayLooping(gameObject);
			ai.anim.CrossFade("walk", ai.props.GetFadeInTime("walk"));
		} else if(st == AISpeedType.run) {
			if(snd_move != null && !sndsrc_move)
				sndsrc_move = snd_move.PlayLooping(gameObject);
			ai.anim.CrossFade("run", ai.props.GetFadeInTime("run"));
		} else {
			if(sndsrc_move != null)
				snd_move.CleanUp(sndsrc_move);
			ai.anim.CrossFade("stand", ai.props.GetFadeInTime("stand"));
		}
	}
}
