/*
 * Pass trigger for a ring group. The first player entry judges the group once. If no ring was
 * touched, the player gets a miss penalty when any ring was on, or an evade event when all were
 * off. Otherwise each ring scores its own hits. RingNormal.Run calls Reset when its cycle starts.
 */
using UnityEngine;

public class RingPass : MonoBehaviour {
	public RingGroup ringGroup;
	protected bool passed;
	
	public bool Passed { get { return passed; } }
	
	public void Reset()
	{
		passed = false;
	}
	
	private void OnTriggerEnter(Collider c)
	{
		if (passed || c.gameObject.tag != "Player") return;
		passed = true;
		
		bool noRingHit = !RingGroup.AtLeastOneRingHit(ringGroup.rings);
		if (noRingHit) {
			if (RingGroup.AtLeastOneRingOn(ringGroup.rings)) {
				RingRace.HandleEvent(RingRace.ScoreEvent.MissRing, true, true);
			} else {
				RingRace.HandleEvent(RingRace.ScoreEvent.EvadedOffRings, true, true);
			}
		} else {
			RingGroup.HandleHits(ringGroup.rings);
		}
	}
}
