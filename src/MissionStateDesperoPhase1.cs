/*
 * Runs one wave stage of the Despero fight per activation: it takes the next WaveManager, shrinks
 * the doors and shifts the lights, and completes when that wave finishes or fails if the boss
 * dies. Completion reaches OnDeactivate, which advances currentManager and restores doors and
 * lights, so each activation uses the next manager. Once every manager has been used, activation
 * completes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionStateDesperoPhase1 : MissionState
{

	public GameObject despero;

	private DesperoHostile hostile;

	public List<Transform> doors;
	public List<Light> lights;
	public Color targetColor;

	private List<float> scales;
	private List<Color> baseColors;

	public List<WaveManager> managers;

	/// <summary>
	/// Static so the Phase2 and Phase3 states measure their health thresholds from the value
	/// recorded at the latest Phase1 activation.
	/// </summary>
	public static float startHealth;

	private int currentManager;

	private WaveManager current;

	void Start()
	{

		hostile = despero.GetComponent<DesperoHostile>();

		scales = new List<float>(doors.Count);

		foreach (Transform t in doors)
		{

			scales.Add(t.localScale.x);

		}

		baseColors = new List<Color>(lights.Count);

		foreach (Light l in lights)
		{

			baseColors.Add(l.color);

		}

	}

	void Reset()
	{

		completed = false;
		failed = false;
		running = false;

		// Setting running to false runs OnDeactivate, which increments currentManager, so the
		// index is zeroed only after it.
		currentManager = 0;
		StopCoroutine("WaitForWaves");

	}

	public override void OnActivate ()
	{

		if (currentManager >= managers.Count)
		{

			completed = true;
			return;

		}

		current = managers[currentManager];

		startHealth = hostile.hitpointPercentage;

		// Shrinks each door's x scale to 28.7% of its stored value over one second.
		StartCoroutine(ScaleDoors(1, .287f, 1));
		StartCoroutine(ChangeLights(1, 0, 1));
		hostile.FlyToSafeSpot();

		current.Spawn();

		ManagedAudio.GetClip("desperotaunt").PlayOnce();

		StartCoroutine("WaitForWaves");
		StartCoroutine("CheckVictory");

	}
	public override void OnDeactivate ()
	{

		currentManager++;

		StartCoroutine(ScaleDoors(.287f, 1, 1));
		StartCoroutine(ChangeLights(0, 1, 1));

		StopCoroutine("WaitForWaves");
		StopCoroutine("CheckVictory");

	}

	IEnumerator ChangeLights(float from, float to, float duration)
	{

		Timer timer = new Timer(duration);

		while (timer)
		{

			for (int i = 0; i < lights.Count; i++)
			{

				float frac = Mathf.Lerp(from, to, timer.progress);

				// A frac of 1 gives the stored base colour and 0 gives targetColor, so
				// ChangeLights(1, 0, d) fades toward targetColor and (0, 1, d) fades back.
				lights[i].color = Color.Lerp(targetColor, baseColors[i], frac);

			}
			yield return null;

		}

		for (int i = 0; i < lights.Count; i++)
		{
			
			lights[i].color = Color.Lerp(targetColor, baseColors[i], to);

		}

	}
	IEnumerator ScaleDoors(float from, float to, float duration)
	{

		Timer timer = new Timer(duration);

		while (timer)
		{

			for (int i = 0; i < doors.Count; i++)
			{

				// The .6 exponent eases out, so at progress .5 a door is about 66% of the way. All
				// three axes use the stored x scale, and only x is multiplied by the fraction.
				doors[i].localScale = Vector3.Lerp(new Vector3(from * scales[i], scales[i], scales[i]),
				                                   new Vector3(to * scales[i], scales[i], scales[i]),
				                                   Mathf.Pow(timer.progress, .6f));

			}

			yield return null;

		}

		for (int i = 0; i < doors.Count; i++)
		{

			doors[i].localScale = new Vector3(to * scales[i], scales[i], scales[i]);

		}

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

	IEnumerator WaitForWaves()
	{

		yield return current.WaitUntilFinished();

		completed = true;


	}

}
