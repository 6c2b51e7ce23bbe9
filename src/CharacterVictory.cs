/*
 * Runs the end-of-level flight when a Victory message arrives. It makes the player immortal, stops
 * spline following, spawns the victory effect and reports the finish. Three coroutines then run
 * side by side: MovePlayer flies the rig forward and upward, FoV widens the main camera, and Fade
 * whitens the screen. When the screen is white, Fade switches to the finish camera, waits for the
 * HUD victory screen, stores the next level and loads the main interface. Die reports the death
 * and calls GameSettings.Lose.
 */
using UnityEngine;
using System.Collections;

public class CharacterVictory : MonoBehaviour {

	public float fadeInDuration = 3;

	
	public float flightDuration = 5;

	public Camera finishCam;

	public float fadeFrom = 4;
	
	public float fovExpandTime = 2;
	public float fovExpand = 90;

	public float distance = 300;

	public GameObject victoryPrefab;

	public float fadeToWhiteDuration = 3;
	public float fadeBackDuration = 0.5f;

	/// <summary>
	/// Set at the very start of Victory, not when the sequence ends.
	/// </summary>
	private bool _completed = false;

	public bool complete
	{
		get
		{
			return _completed;
		}
	}
	
	void Start()
	{
		// Replaces any camera assigned in the inspector with the one tagged EndSceneCamera.
		finishCam = Hierarchy.GetComponentWithTag<Camera>("EndSceneCamera");
	}

	private ManagedClip clip;
	private AudioSource audioSrc;

	private GameObject vic;

	void Victory ()
	{
		_completed = true;

		CharacterStats stats = this.gameObject.GetComponent<CharacterStats>();
		// preserve players final stats -> dirty hack!
		stats.immortal = true;
		stats.invisible = true;
		// disable myself
		this.transform.GetComponentInParents<FollowSpline>().enabled = false;
		// create victory effect
		vic = (GameObject)Instantiate(this.victoryPrefab, this.transform.position,
		                              Quaternion.LookRotation(this.transform.parent.forward));

		// Parented to the root only for the first frame; MovePlayer detaches it after one yield so
		// the rig can fly away from it.
		vic.transform.parent = this.transform.root;

		StartCoroutine(Utils.MultiRendererFade(vic.GetComponentsInChildren<Renderer>(), fadeInDuration, 1f));

		StartCoroutine(MovePlayer(flightDuration, vic));

		StartCoroutine(FoV(Camera.main, fovExpand, fovExpandTime));

		// Snapshot of experience taken before FinishLevel receives the stats.
		stats.tempExperience = stats.experience;
		GameSettings.FinishLevel(Application.loadedLevelName, stats);

		StartCoroutine("Fade");

		clip = ManagedAudio.GetClip("enterhyperspace");
		audioSrc = clip.PlayOnce();

	}
		
	void Die ()
	{
		GameSettings.SubmitDeath(this.GetComponent<CharacterStats>());

		GameSettings.Lose();
	}

	/// <summary>
	/// Lerps the field of view from its current value to expand over the timer: going from 60 to
	/// 90, halfway through gives 75.
	/// </summary>
	IEnumerator FoV(Camera c, float expand, float duration)
	{
		float src = c.fieldOfView;
		float dst = expand;

		Timer timer = new Timer(duration);
		while (timer)
		{
			c.fieldOfView = Mathf.Lerp(src, dst, timer.progress);
			yield return null;
		}
	}

	/// <summary>
	/// The forward part uses progress squared, so at half the duration only a quarter of distance
	/// is covered. A linear rise toward root.up × 5000 is added on top. The effect copies only the
	/// rise, so the player pulls ahead of it.
	/// </summary>
	IEnumerator MovePlayer(float duration, GameObject effect)
	{
		yield return null;

		effect.transform.parent = null;

		Timer timer = new Timer(duration);

		Transform root = this.transform.root;

		Vector3 eff = effect.transform.position;
		
		Vector3 src = Vector3.zero;
		Vector3 tgt = root.up * 5000;


		Vector3 start = root.position;
		Vector3 end = start + root.forward * distance;
		while (timer)
		{
			root.position = Vector3.Lerp(start, end, Mathf.Pow(timer.progress, 2.0f)) 
				+ Vector3.Lerp(src, tgt, timer.progress);

			if (effect)
				effect.transform.position = eff + Vector3.Lerp(src, tgt, timer.progress);

			yield return null;
		}
	}

	IEnumerator Fade()
	{
        // set fader color (to rgba(255, 255, 255, 1))
        Fader.color = Color.white;

        // clear occluded screen
        Fader.Clear();

        // fade out to white
		yield return Fader.FadeOut(fadeToWhiteDuration);

		// Runs only once the screen is fully white, so the hyperspace sound lasts through the
		// whole fade.
		clip.CleanUp(audioSrc);

		Destroy(vic);

		// switch to finish camera
		Camera.main.enabled = false;
		finishCam.enabled = true;

        // fade back in
		Fader.FadeIn(fadeBackDuration);


        //must be placed after next level is set by game settings
        yield return ((HUD)FindObjectOfType(typeof(HUD))).VictoryScreen();

		StartLevelLoader.loadLevel = GameSettings.GetNextLevel(Application.loadedLevelName);

		Utils.LoadScene("interface_main");
	    
	}
}
