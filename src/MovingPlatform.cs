/*
 * Moves a platform back and forth between two point objects while activated, with an eased move
 * and a pause at each end. In edit mode it places the platform along the line using a 0–1 slider
 * instead. Activation starts a coroutine that loops until deactivation. Deactivation only sets a
 * flag, so the current move and pause finish first. At each stop, Pause and Resume messages go to
 * the components on this object, such as MovingLaserControl.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class MovingPlatform : ActivatedObject
{
	public MovingPlatformPoint startPoint;
	public MovingPlatformPoint targetPoint;
	public Transform platform;

	[HideInInspector]
	public bool initialized = false;

	bool running = false;

	public float editorPosition = 0.5f;

	public float moveDuration = 4.0f;
	public float pauseDuration = 2.0f;
	protected int moveDir = 0;
	public float startTime = 0.0f;
	bool interrupt = false;

	void Start ()
	{
		// On its first editor run this snaps both end points onto the platform. The public
		// initialized field is saved with the object, so this happens only once.
		if (!Application.isPlaying && !initialized)
		{
			targetPoint.transform.position = platform.position;
			startPoint.transform.position = platform.position;
			initialized = true;
		}

		// In play mode the platform always starts at the start point, whatever the editor slider
		// showed.
		if (Application.isPlaying)
		{
			platform.position = startPoint.transform.position;
			moveDir = 1;
		}
	}

	public void Reset ()
	{
		platform.position = startPoint.transform.position;
		moveDir = 1;
		activated = false;
	}

	override protected void OnActivate ()
	{
		interrupt = false;
		StartCoroutine ("HandleMovement");
	}

	override protected void OnDeactivate ()
	{
		interrupt = true;
	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine (startPoint.transform.position, targetPoint.transform.position);

		Bounds platformSize = GetComponentInChildren<Renderer> ().bounds;
		Gizmos.DrawWireCube (startPoint.transform.position, platformSize.size);
		Gizmos.DrawWireCube (targetPoint.transform.position, platformSize.size);
	}

	IEnumerator HandleMovement ()
	{
		// If the platform is reactivated while a loop is still running, the new coroutine exits
		// here. The running loop carries on, because OnActivate has already cleared interrupt.
		if (running)
		{
			yield break;
		}

		running = true;

		Vector3 p0 = startPoint.transform.position;
		Vector3 p1 = targetPoint.transform.position;

		EasingFunction ef = EasingFunction.easeInOut;

		float adjust = 0.0f;

		if (startTime > 0.0f)
		{
			yield return new WaitForSeconds (startTime);
		}

		while (!interrupt)
		{
			Timer t = new Timer (moveDuration + adjust);

			while (t)
			{
				platform.position = Vector3.Lerp (p0, p1, ef.Ease (t.progress));
				yield return null;
			}

			// The previous timer's remaining value is added to the next timer's duration.
			adjust = t.remaining;

			platform.position = p1;

			SendMessage ("Pause", SendMessageOptions.DontRequireReceiver);
			t = new Timer (pauseDuration + adjust);

			while (t)
			{
				yield return null;
			}

			adjust = t.remaining;
			// Swaps the ends so the next move goes back. After a move from start to target, the
			// next one goes from target to start.
			Vector3 v = p0;
			p0 = p1;
			p1 = v;

			SendMessage ("Resume", SendMessageOptions.DontRequireReceiver);

		}
		// Reached only after an interrupt, which is checked once per full cycle of move and pause.
		running = false;
	}

	void Update ()
	{
		if (!Application.isPlaying)
		{
			// Clamps the slider to 0..1. For example, 1.3 becomes 1, which puts the platform on
			// the target point.
			editorPosition = editorPosition < 0.0f ? 0.0f : editorPosition > 1.0f ? 1.0f : editorPosition;
			platform.position = startPoint.transform.position + editorPosition * (targetPoint.transform.position - startPoint.transform.position);
		}
	}
}
