using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns a wave of enemies, and if all of them are destroyed, the level is solved.
/// </summary>
public class MissionStateWave : MissionState
{

	/// <summary>
	/// The enemy manager that will handle the spawning.
	/// </summary>
	public WaveManager manager;

	void Start()
	{

		if (manager == null)
		{

			manager = GetComponent<WaveManager>();

		}

	}

	/// <summary>
	/// Spawns the wave.
	/// </summary>
	public override void OnActivate()
	{

		manager.Spawn();

		StartCoroutine("WaitForWaves");

	}

	/// <summary>
	/// Waits until the wave has been destroyed and solves the level.
	/// </summary>
	IEnumerator WaitForWaves()
	{

		yield return manager.WaitUntilFinished();

		completed = true;
		
	}

}
