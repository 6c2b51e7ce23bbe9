/*
 * Second boss stage: flies the boss to its platform to shoot, and completes when the shooting ends
 * or its health drops below a threshold; it fails if the boss dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionStateDesperoPhase2 : MissionState
{

	public GameObject despero;

	private DesperoHostile hostile;

	private float targetPercentage;
	public float percentageSwitch = .34f;

	void Start()
	{

		hostile = despero.GetComponent<DesperoHostile>();

	}

	public override void OnActivate ()
	{

		// The threshold is relative to Phase1's recorded health, so a start of 0.9 with a switch
		// of .34 gives 0.56.
		targetPercentage = MissionStateDesperoPhase1.startHealth - percentageSwitch;

		// These coroutines are started by name so that StopCoroutine(string) can stop them in
		// Reset and OnDeactivate.
		StartCoroutine("Shoot");
		StartCoroutine("MonitorHealth");
		StartCoroutine("CheckVictory");

	}
	void Reset()
	{

		completed = false;
		failed = false;
		running = false;

		StopCoroutine("MonitorHealth");
		StopCoroutine("Shoot");
		StopCoroutine("CheckVictory");

	}

	IEnumerator Shoot()
	{

		yield return hostile.FlyToPlatform();
		yield return hostile.StartShooting();

		completed = true;


	}
	IEnumerator MonitorHealth()
	{

		while (true)
		{

			if (hostile.hitpointPercentage < targetPercentage)
			{

				completed = true;

			}

			yield return null;

		}

	}

	public override void OnDeactivate ()
	{

		hostile.StopShooting();

		StopCoroutine("Shoot");
		StopCoroutine("CheckVictory");
		StopCoroutine("MonitorHealth");

	}

	IEnumerator CheckVictory()
	{

		while (true)
		{

			if (hostile.dead)
			{

				failed = true;

			}

			yield return null;

		}

	}

}
