/*
 * Scored ring that cycles through its sequence of on and off states and recolours the membrane and
 * frame at each step. Player contact only records flags and the colour-change progress. Scoring
 * waits until the group's RingPass calls HandleHit. Deactivate stops the cycle and clears the
 * state, and Activate restarts it from the first step.
 */
using System;
using UnityEngine;
using System.Collections;

public class RingNormal : Ring {
	public RingPass passHandler;
	
	protected bool transitioning;
	public float colorFadeTime = 0.3f;
	public float membraneVanishTime = 0.25f;
	
	protected float transitionProgressOnHit = 1;
	
	/// <summary>
	/// Each step's duration is rolled once here, so a ring repeats the same timings in every cycle.
	/// </summary>
	public override void Start()
	{
		foreach (RingSequence r in sequence) {
			r.time = UnityEngine.Random.Range(r.minTime, r.maxTime);
		}
	}
	
	/// <summary>
	/// Started by name from Activate. The first wait adds the group offset; later waits use only
	/// the step time.
	/// </summary>
	private IEnumerator Run()
	{
		if (sequence.Length == 0) yield break;
		
		int si = 0;
		state = sequence[si];
		membrane.Reset();
		passHandler.Reset();
		
		membrane.SetColor(RingRace.GetRingStateColor(state.on));
		frame.SetColor(RingRace.GetRingStateColor(state.on));
		membraneHit = false;
		frameHit = false;
		
		float waitTime = state.time + sequenceStartOffset;
		
		while (state != null) {
			yield return new WaitForSeconds(waitTime);
			
			// After a membrane hit the state stops advancing, so the ring keeps the colour it was
			// hit in while its membrane vanishes.
			if (!membraneHit) {
				if (++si >= sequence.Length) si = 0;
				state = sequence[si];
				
				transitioning = true;
				StartCoroutine(frame.ChangeColor(RingRace.GetRingStateColor(state.on), colorFadeTime));
				// Waits only on the membrane's change; the frame's change runs alongside with the
				// same duration.
				yield return StartCoroutine(membrane.ChangeColor(RingRace.GetRingStateColor(state.on), colorFadeTime));
				transitioning = false;
				
				if (state != null) waitTime = state.time;
			}
		}
		
	}
	
	public override void Activate ()
	{
		activated = true;
		StartCoroutine("Appear");
		StartCoroutine("Run");
	}
	
	public override void Deactivate ()
	{
		StopAllCoroutines();
		activated = false;
		Show(false);
		state = null;
	}
	
	public override void MembraneTrigger (Collider c)
	{
		// Only the first membrane touch counts, and none counts after the group's pass trigger has
		// fired.
		if (membraneHit || passHandler.Passed) return;
		membraneHit = true;
		
		transitionProgressOnHit = membrane.ColorChangeProgress;
	}
	
	public override void FrameTrigger (Collider c)
	{
		if (passHandler.Passed) return;
		frameHit = true;
	}
	
	private void HandleMembraneHit()
	{
		if (state == null) return;
		
		// The scale is the membrane's colour progress at the hit. Hitting an off ring mid-fade
		// still scores as entering an on ring, scaled down: with ringOnScore 25, a hit at progress
		// 0.4 gives 10. A fully off ring gives ringOffScore, such as -15.
		if (state.on) RingRace.HandleEvent(RingRace.ScoreEvent.EnterRingOn, transitionProgressOnHit, true, true);
		else {
			if (transitionProgressOnHit < 1) RingRace.HandleEvent(RingRace.ScoreEvent.EnterRingOn, transitionProgressOnHit, true, true);
			else RingRace.HandleEvent(RingRace.ScoreEvent.EnterRingOff, transitionProgressOnHit, true, true);
		}
		StartCoroutine(membrane.Vanish(membraneVanishTime));
	}
	
	private void HandleFrameHit()
	{
		ShakeCamera(RingRace.CameraShakeForce);
		RingRace.HandleEvent(RingRace.ScoreEvent.HitFrame, true, true);
	}
	
	public override void HandleHit ()
	{
		// A membrane hit takes precedence; frame contact costs points only when the membrane was
		// missed.
		if (frameHit && !membraneHit) HandleFrameHit();
		else if (membraneHit) HandleMembraneHit();
	}
	
	private void ShakeCamera(float force)
	{
		CameraShaker cs = Camera.main.GetComponentInChildren<CameraShaker>();
		if (cs != null) cs.Shake(force);
	}
}
