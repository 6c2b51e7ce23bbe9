/*
 * One enemy wave made of spawn sets. It counts as finished when every set is finished. If timeOut
 * is positive, it also finishes once timeOut seconds have passed since startTime.
 */
using UnityEngine;

[System.Serializable]
public class Wave
{
	public SpawnSet[] spawnSets;

	public float timeOut;
	[HideInInspector]
	public float startTime;

	public bool finished
	{
		get
		{
			if (timeOut > 0.0f && Time.time - startTime > timeOut)
			{
				return true;
			}

			// An empty spawnSets array counts as finished.
			bool r = true;

			foreach (var s in spawnSets)
			{
				r = r && s.finished;
			}

			return r;
		}
	}

	public void Reset ()
	{
		foreach (var s in spawnSets)
		{
			s.finished = false;
		}
	}
}
