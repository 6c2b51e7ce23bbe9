	/*
	 * Fire triggers the ring burst effect.
	 */
	using UnityEngine;

public class ShotEffects : MonoBehaviour {
	public RingBurst burst;
	public RingShine shine;
	public void Fire() {
		burst.Burst();
	}
}
