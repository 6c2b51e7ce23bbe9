/*
 * Third boss stage: every rigidbody under boxSources joins a pool, and while the stage is active,
 * Run repeatedly draws a random box, floats it up, hovers it and throws it at the boss's target.
 * The stage completes once boss health drops below a threshold based on Phase1's recorded health,
 * and fails if the boss dies. Deactivation stops every coroutine, puts hovering boxes back under
 * physics and restores the lights.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionStateDesperoPhase3 : MissionState
{

	public List<GameObject> boxSources;
	public GameObject despero;

	private List<Rigidbody> boxes;
	/// <summary>
	/// Holds the boxes that are currently rising or hovering, which are the only ones OnDeactivate
	/// releases.
	/// </summary>
	private List<Rigidbody> floaters;
	
	private float targetPercentage;

	private DesperoHostile hostile;

	public List<Light> lights;
	private List<Color> baseColors;

	public float startFrequencyMin = 1;
	public float startFrequencyMax = 4;

	public float floatInTime = 1;

	public float floatTimeMin = 4;
	public float floatTimeMax = 10;

	public float hoverHeightMin = 2;
	public float hoverHeightMax = 4;

	public float hoverAmplitude = .5f;
	
	public float hoverSpeedMin = 2;
	public float hoverSpeedMax = 4;
	
	public Color targetColor;

	public float percentageSwitch = .34f;

	void Start()
	{

		hostile = despero.GetComponent<DesperoHostile>();

		boxes = new List<Rigidbody>();

		floaters = new List<Rigidbody>();

		foreach (GameObject box in boxSources)
		{

			Rigidbody[] children = box.GetComponentsInChildren<Rigidbody>();

			boxes.AddRange(children);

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

		StopCoroutine("Run");
		StopCoroutine("CheckVictory");

	}
	
	public override void OnActivate ()
	{

		targetPercentage = MissionStateDesperoPhase1.startHealth - percentageSwitch;

		foreach (Rigidbody body in boxes)
		{

			// Gravity is turned off for every pooled box, and HoverBoxAndShoot clears only
			// isKinematic when throwing, so thrown boxes move without gravity.
			body.useGravity = false;
			body.isKinematic = true;

		}

		floaters.Clear();

		hostile.StartTelekinesis();

		StartCoroutine("Run");

		StartCoroutine("CheckVictory");

		StartCoroutine(ChangeLights(1, 0, 1));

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

	public override void OnDeactivate ()
	{

		hostile.StopTelekinesis();

		// Stopping all coroutines also halts any ChangeLights still running from activation, so
		// the restoring fade must start after this call.
		StopAllCoroutines();

		StartCoroutine(ChangeLights(0, 1, 1));

		foreach (Rigidbody box in floaters)
		{

			box.useGravity = true;
			box.isKinematic = false;

			box.GetComponent<DesperoAmmo>().Abort();

		}

	}

	IEnumerator HoverBoxAndShoot(Rigidbody box)
	{

		box.GetComponent<DesperoAmmo>().Init();

		floaters.Add(box);

		Vector3 to = box.position + Random.Range(hoverHeightMin, hoverHeightMax) * Vector3.up;

		Timer timer = new Timer(floatInTime);
		
		while (timer)
		{

			// Lerping from the current position each frame eases the box in and lands it exactly
			// on the target point when progress reaches 1.
			box.position = Vector3.Lerp(box.position, to, timer.progress);

			yield return null;

		}

		float speed = Random.Range(hoverSpeedMin, hoverSpeedMax);

		timer = new Timer(Random.Range(floatTimeMin, floatTimeMax));

		while (timer)
		{

			// Smooths toward a bobbing point; with a speed of 2 and an amplitude of .5, the point
			// swings ±0.5 units about every 3.1 seconds.
			box.position = Vector3.Lerp(box.position, to + Mathf.Sin(Time.time * speed) * hoverAmplitude * Vector3.up, Time.deltaTime * 3);
			
			yield return null;

		}

		floaters.Remove(box);

		box.isKinematic = false;

		// Applies a push of 1500 along the unit direction toward the boss's target.
		box.AddForce((hostile.target.position - box.position).normalized * 1500);

		yield return box.GetComponent<DesperoAmmo>().Fired();

		// The box returns to the pool once the ammo's Fired sequence ends, so Run can pick it
		// again.
		boxes.Add(box);

	}

	IEnumerator ChangeLights(float from, float to, float duration)
	{
		
		Timer timer = new Timer(duration);
		
		while (timer)
		{
			
			for (int i = 0; i < lights.Count; i++)
			{
				
				float frac = Mathf.Lerp(from, to, timer.progress);
				
				lights[i].color = Color.Lerp(targetColor, baseColors[i], frac);
				
			}
			yield return null;
			
		}
		
		for (int i = 0; i < lights.Count; i++)
		{
			
			lights[i].color = Color.Lerp(targetColor, baseColors[i], to);
			
		}
		
	}

	IEnumerator Run()
	{

		while (true)
		{

			// Health is checked only after each wait, so completion can lag by up to
			// startFrequencyMax seconds.
			yield return new WaitForSeconds(Random.Range(startFrequencyMin, startFrequencyMax));

			if (boxes.Count > 0)
			{
				
				Rigidbody box = Utils.PickRandomAndRemove(boxes);

				StartCoroutine("HoverBoxAndShoot", box);
			

			}

			if (hostile.hitpointPercentage < targetPercentage)
			{

				completed = true;

			}

		}

	}

}
