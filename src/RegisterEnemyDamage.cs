/*
 * Counts hits on an enemy. On death it logs the real time from the first hit to death and the
 * number of hits, using real time since startup, which is not affected by time scale.
 */
using UnityEngine;

public class RegisterEnemyDamage : MonoBehaviour
{
	bool firstHit = false;
	float firstHitTime;
	float timeOfDeath;
	float killTime;
	bool alive = true;
	public int hits = 0;

	void Die ()
	{
		alive = false;
		timeOfDeath = Time.realtimeSinceStartup;
		killTime = timeOfDeath - firstHitTime;
		// Truncates to hundredths; for example, 3.4567 becomes 3.45.
		killTime = Mathf.Floor (killTime * 100) / 100;
		Debug.Log ("Killed in " + killTime + " second(s); Hits required: " + hits);
	}

	void OnHit ()
	{
		// Hits are counted only while alive, but the first-hit time is recorded on the first call
		// regardless.
		if (alive)
		{
			hits++;
		}

		if (firstHit)
		{
			return;
		}

		firstHit = true;
		firstHitTime = Time.realtimeSinceStartup;
	}
}
