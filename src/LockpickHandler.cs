/*
 * Moves play into a lockpick minigame scene and back behind a screen fade, split into half of
 * fadeTime out and half in. LoadAndStart turns off in-game controls, starts an additive scene
 * load, records the activator and blanks the main camera. The minigame reports back through
 * GameCompleted or GameFailed, which run the activator's LockpickReturn. Unload destroys the
 * object tagged LockGame and restores the camera, fog and controls. All state is static, and
 * instance must be set by Start before either coroutine runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class LockpickHandler : MonoBehaviour
{
	protected static LockActivator activator = null;

	protected static bool currentlyPlaying = false;
	public static bool CurrentlyPlaying
	{
		get { return currentlyPlaying; }
	}

	public float fadeTime = 0.4f;

	protected static int oldCullingMask;
	protected static bool oldFogValue;

	protected static LockpickHandler instance;

	void Start()
	{
		instance = this;
	}

	public static void GameCompleted()
	{
		if (activator != null)
		{
			// The result coroutine runs on the activator's own MonoBehaviour, so its lifetime is
			// tied to that object.
			activator.StartCoroutine(activator.LockpickReturn(true));
		}
	}

	public static void GameFailed()
	{
		if (activator != null)
		{
			activator.StartCoroutine(activator.LockpickReturn(false));
		}
	}
	

	static void FocusMinigame()
	{
		if (Camera.main != null)
		{
			oldCullingMask = Camera.main.cullingMask;
			// A culling mask of 0 makes the main camera draw no layers while the minigame is
			// shown.
			Camera.main.cullingMask = 0;
		}

		oldFogValue = RenderSettings.fog;
	}

	static void UnfocusMinigame()
	{
		if (Camera.main != null)
		{
			Camera.main.cullingMask = oldCullingMask;
		}

		RenderSettings.fog = oldFogValue;
	}

	public static IEnumerator LoadScene(string scene)
	{
		// Polls once per frame until the scene's data is available, then loads it on top of the
		// current scene.
		while (!Application.CanStreamedLevelBeLoaded(scene))
		{
			yield return 1;
		}
		Application.LoadLevelAdditive(scene);
	}
	
	public static IEnumerator LoadAndStart(string level, LockActivator activatorObject)
	{
		yield return Interface.FadeOut(instance.fadeTime * 0.5f);

		ControlHandler.SetIngameControls(false);

		// This load is not yielded on, so the fade-in below can start before the scene has
		// finished loading.
		Coroutines.Run(LoadScene(level));
		
		activator = activatorObject;
		
		currentlyPlaying = true;
		FocusMinigame();

		yield return Interface.FadeIn(instance.fadeTime * 0.5f);
	}

	public static IEnumerator Unload()
	{
		yield return Interface.FadeOut(instance.fadeTime * 0.5f);

		//Unload the minigame
		UnityEngine.Object.Destroy(GameObject.FindGameObjectWithTag("LockGame"));
	
		UnfocusMinigame();
		
		currentlyPlaying = false;

		ControlHandler.SetIngameControls(true);

		yield return Interface.FadeIn(instance.fadeTime * 0.5f);
	}
}
