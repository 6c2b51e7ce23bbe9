/*
 * Spawns a spawn set's prefabs at the child spawn points in turn and adds each one to a flock. It
 * can also make them target the player at once. The set is marked finished once all objects
 * spawned by this group are destroyed. Spawning is spread over frames. When every spawn point has
 * been used, it waits two seconds and starts again from the first point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaveSpawnGroup : MonoBehaviour
{
	Transform[] spawnpoints = null;
	GameObject player;
	int currentSpawn = 0;
	public List<GameObject> spawned = new List<GameObject> ();
	public bool hostileOnSpawn = true;

	void Awake ()
	{
		var spawnpoints_ = GetComponentsInChildren<SpawnPoint> ();
		spawnpoints = new Transform[spawnpoints_.Length];

		for (int i = 0; i < spawnpoints_.Length; i++)
		{
			spawnpoints[i] = spawnpoints_[i].transform;
		}

		player = GameObject.FindWithTag ("Player");
	}

	IEnumerator DoSpawn (SpawnSet s, Flock f)
	{
		if (spawnpoints == null || spawnpoints.Length == 0)
		{
			yield break;
		}

		foreach (var prefab in s.prefabsToSpawn)
		{
			// Example: with 3 points and 5 prefabs, the first three spawn one per frame. After a
			// 2-second wait, the last two use points 0 and 1. currentSpawn carries over into the
			// next set.
			if (currentSpawn >= spawnpoints.Length)
			{
				yield return new WaitForSeconds (2);
				currentSpawn = 0;
			}

			GameObject go = (GameObject)Instantiate (prefab, spawnpoints[currentSpawn].position, spawnpoints[currentSpawn].rotation);
			f.AddMember ((FlockMember)go.GetComponent (typeof(FlockMember)));
			spawned.Add (go);
			currentSpawn++;

			if (hostileOnSpawn)
			{
				// Waits a frame so the new object's Start has run before its AIObject is given the
				// player's eyes as a target.
				yield return null;
				var ai = go.GetComponent<AIObject> ();
				ai.OnTargetAcquired (player.GetComponentInChildren<PlayerEyesAndRange> ());
			}

			yield return null;
		}

		// Kill checking starts only after the whole set has spawned.
		StartCoroutine ("CheckKills", s);
	}

	IEnumerator CheckKills (SpawnSet s)
	{
		List<GameObject> del = new List<GameObject> ();

		// spawned is shared by every set this group has spawned, so a set finishes only when all
		// of the group's objects are gone.
		while (spawned.Count > 0)
		{
			del.Clear ();

			foreach (var go in spawned)
			{
				// A destroyed object tests false. Dead entries are gathered first and removed
				// after the loop, so the list is not changed while it is being iterated.
				if (go)
				{
					continue;
				}
				
				del.Add (go);
			}

			foreach (var go in del)
			{
				spawned.Remove (go);
			}

			yield return new WaitForSeconds (0.1f);
		}

		s.finished = true;
	}

	public void SpawnWave (SpawnSet s, Flock f)
	{
		StartCoroutine (DoSpawn (s, f));
	}
}
