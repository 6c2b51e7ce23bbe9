/*
 * Switches a group of rings on and off by the player's distance to the enclosing PathSegment and
 * gives each ring a random start offset. The static helpers let RingPass judge the whole group as
 * the player passes: whether any ring was touched, whether any is on, and handing the hits out.
 */
using System;
using UnityEngine;

public class RingGroup : MonoBehaviour {
	public float sequenceStartOffsetMin;
	public float sequenceStartOffsetMax;
	public Ring[] rings;
	
	protected PathSegment segment;
	protected bool activated;
	public float activationDistance = 30.0f;

	private void Start()
	{
		// Found by walking up the parents; Update dereferences it every frame.
		segment = Utils.GetComponentInParents<PathSegment>(transform);
		
		foreach (Ring r in rings) {
			r.SetSequenceOffset = UnityEngine.Random.Range(sequenceStartOffsetMin, sequenceStartOffsetMax);
		}
	}
	
	private void Activate()
	{
		foreach (Ring r in rings) {
			r.Activate();
		}
		activated = true;
	}
	
	private void Deactivate()
	{
		activated = false;
		foreach (Ring r in rings) {
			r.Deactivate();
		}
	}
	
	private void Update()
	{
		float d = segment.GetDistanceToPlayer();
		
		// The range grows with game speed: 30 × a speedFactor of 1.5 gives 45 units. Activation
		// and deactivation share one threshold.
		if (!activated && d < activationDistance*GameSettings.speedFactor) Activate();
		else if (activated && d >= activationDistance*GameSettings.speedFactor) Deactivate();
	}
	
	public static bool AtLeastOneRingHit(Ring[] rings)
	{
		foreach (Ring r in rings) {
			if (r.MembraneHit || r.FrameHit) return true;
		}
		return false;
	}
	
	public static bool AtLeastOneRingOn(Ring[] rings)
	{
		foreach (Ring r in rings) {
			// Deactivated rings have a null State, so they count as off.
			if (r.State != null && r.State.on) return true;
		}
		return false;
	}
	
	public static void HandleHits(Ring[] rings)
	{
		foreach (Ring r in rings) {
			r.HandleHit();
		}
	}
}
