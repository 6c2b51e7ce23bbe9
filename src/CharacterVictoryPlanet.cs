/*
 * Planet-level form of the victory sequence. Victory makes the player immortal, reports the finish
 * with an experience snapshot and starts Fade. Fade turns off controls, crossfades the camera to
 * the end scene and plays mission_end to its end. It then hides the renderers under renderRootGL,
 * shows the HUD victory screen, fades to white and loads the main interface with the next level
 * stored. Die only calls GameSettings.Lose.
 */
using UnityEngine;
using System.Collections;

public class CharacterVictoryPlanet : MonoBehaviour {

	public float fadeInDuration = 3;	

	public Transform renderRootGL;

	
	void Victory ()
	{
		CharacterStats stats = this.gameObject.GetComponent<CharacterStats>();
		// preserve players final stats -> dirty hack!
		stats.immortal = true;
		stats.invisible = true;
		
		stats.tempExperience = stats.experience;
		GameSettings.FinishLevel(Application.loadedLevelName, stats);

		StartCoroutine("Fade");
	}
	
	void Die ()
	{
		GameSettings.Lose();
	}

    float tempStats;
	
	IEnumerator Fade()
	{
        ControlHandler.SetIngameControls(false);

        Animation anim = GetComponentInChildren<Animation>();
	    AnimationProperties props = GetComponentInChildren<AnimationProperties>();
		CameraControl ctrl = Camera.main.GetComponent<CameraControl>();
		CameraEndScene esc = Camera.main.GetComponent<CameraEndScene>();

		
		// The mission_end animation starts only after the camera blend has finished.
		yield return ctrl.CrossFadeTo(esc, 1f);

        anim.CrossFade("mission_end", props.GetFadeInTime("mission_end"));

        // Polls once per frame until one full play of mission_end has elapsed.
        while(anim["mission_end"].normalizedTime < 1f) {
            yield return null;
        }

        // Hides every renderer under renderRootGL before the victory screen appears.
        foreach(Renderer r in renderRootGL.GetComponentsInChildren<Renderer>()) 
        {
            r.enabled = false;
		}

        yield return ((HUD)FindObjectOfType(typeof(HUD))).VictoryScreen();
        
		Debug.Log("HUD");
        
        Fader.color = Color.white;
		Fader.Clear();
		
		yield return Fader.FadeOut(fadeInDuration);

		StartLevelLoader.loadLevel = GameSettings.GetNextLevel(Application.loadedLevelName);
		
		Utils.LoadScene("interface_main");
	}
}
