/*
 * Switches off a laser fence on every second Pause message and switches it back on at each Resume.
 * Example: the first Pause makes count 1, which leaves the fence on; the second makes count 2,
 * which deactivates it.
 */
using UnityEngine;

public class MovingLaserControl : MonoBehaviour
{
	public GameObject laserGate;
	LaserFenceGenerator laserGen;
	
	public int count = 0;

	void Awake ()
	{
		laserGen = laserGate.GetComponentInChildren<LaserFenceGenerator> ();
	}

	public void Pause ()
	{
		count++;
		
		if (count % 2 == 0)
		{
			laserGen.Deactivate ();
		}
	}

	public void Resume ()
	{
		laserGen.Activate ();
	}
}
