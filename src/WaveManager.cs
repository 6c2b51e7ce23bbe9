/*
 * Runs its waves in order using one flock. Each wave is spawned through its spawn groups, and the
 * next wave starts only once the current one is finished. Spawn runs this only once until Reset is
 * called. WaitUntilFinished returns a coroutine that other scripts can yield on until all waves
 * are done.
 */
using UnityEngine;
using System.Collections;

public class WaveManager : MonoBehaviour
{
	FlockManager flockManager;
	public Wave[] waves;
	bool triggered = false;
	bool finished = false;
	public FlockCreator flockCreator;

	public bool isFinished
	{
		get { return finished; }
	}

	void Awake ()
	{
		flockManager = (FlockManager)FindObjectOfType (typeof(FlockManager));
	}

	public void Spawn ()
	{
		if (triggered)
		{
			return;
		}

		triggered = true;

		StartCoroutine (SpawnWaves ());
	}

	public Coroutine WaitUntilFinished ()
	{
		return StartCoroutine ("WaitUntilFinishedImpl");
	}

	IEnumerator WaitUntilFinishedImpl ()
	{
		while (!finished)
		{
			yield return null;
		}
	}

	public void Reset ()
	{
		triggered = false;
		finished = false;
		foreach (var w in waves)
		{
			w.Reset ();
		}
	}

	void DoSpawn (Wave w, Flock f)
	{
		// Stamps the start time that Wave.finished uses for its timeout.
		w.startTime = Time.time;

		foreach (var s in w.spawnSets)
		{
			s.target.SpawnWave (s, f);
		}
	}

	IEnumerator SpawnWaves ()
	{
		Flock f;

		// Without a flock creator, a new flock is made and registered with the scene's
		// FlockManager; otherwise the creator's flock is used.
		if (flockCreator == null)
		{
			f = new Flock ();

			flockManager.AddFlock (f);
		}
		else
		{
			f = flockCreator.flock;
		}

		foreach (var w in waves)
		{
			DoSpawn (w, f);

			while (!w.finished)
			{
				// Checks once per frame; yielding 1 waits a frame just as yielding null does.
				yield return 1;
			}
		}

		finished = true;
	}
}
