using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Represents the hacker activation of a door or bridge.
/// </summary>
public class LockActivator : MonoBehaviour
{

	/// <summary>
	/// What type of lockpicking minigame this is.
	/// </summary>
	public LockType lockType;
	public enum LockType
	{
		minigame_electronic,
		minigame_mechanical,
		minigame_mechanical_2,
	}

	/// <summary>
	/// The barrier that is being controlled.
	/// </summary>
	public LockBarrier barrier;

	/// <summary>
	/// The time to fade out before re-opening the lock.
	/// </summary>
	public float fadeTimeOnDeactivate = 1.2f;

	/// <summary>
	/// The time to wait before opening the lock.
	/// </summary>
	public float pauseBeforeLockOpen;

	/// <summary>
	/// The location the camera will move to at and how long it will wait before returning.
	/// </summary>
	public LockpickCameraPan cameraPan;
	public float cameraPauseBeforeReturn = 0.4f;

	/// <summary>
	/// Where the camera will move to before focusing.
	/// </summary>
	public Vector3 cameraRelativeFocusPosition = new Vector3(12, 10, 3.8f);

	protected bool unlocking;
	private IEnumerator Disable()
	{

		Timer t = new Timer(fadeTimeOnDeactivate);
		Color start = renderer.material.color;

		while (t)
		{

			renderer.material.color = Color.Lerp(start, Color.black, t.progress);
			yield return null;

		}

		renderer.material.color = Color.black;
		gameObject.renderer.enabled = false;

	}
	private IEnumerator Unlock()
	{

		unlocking = true;

		CameraControl cc = Camera.main.GetComponent<CameraControl>();
		CameraScript originalScript = cc.currentScript;

		cameraPan.pos = barrier.cameraPoint.Point;
		cameraPan.forward = barrier.cameraPoint.Forward;

		yield return cc.CrossFadeTo(cameraPan, 1);
		yield return new WaitForSeconds(pauseBeforeLockOpen);

		StartCoroutine(Disable());
		barrier.OpenLock();

		yield return new WaitForSeconds(barrier.timeToOpenOrClose + cameraPauseBeforeReturn);

		yield return cc.CrossFadeTo(originalScript, 1);

	}

	private void OnTriggerEnter(Collider c)
	{

		if (c.tag == "Player" && !LockpickHandler.CurrentlyPlaying && !unlocking)
		{

			unlocking = true;
			StartCoroutine(LockpickHandler.LoadAndStart(lockType.ToString(), this));

		}

	}

	public IEnumerator LockpickReturn(bool won)
	{

		yield return StartCoroutine(LockpickHandler.Unload());

		if (won)
		{
			StartCoroutine(Unlock());
		}
		else
		{
			unlocking = false;
		}

	}

}
