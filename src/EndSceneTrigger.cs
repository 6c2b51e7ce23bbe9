using UnityEngine;
using System.Collections;

public class EndSceneTrigger : MissionState {
	
	public CameraControl cameraCtrl;
	public CameraScript fixedPos;
	
	public Color fogColor;
	public Color ambientColor;

	public float waitForPlatform = 2.0f;
	public System.Collections.Generic.List<GameObject> disable;
	
	public Music music = null;
	
	Color levelCol;
	Color ambientCol;
	
	void Start() {
		levelCol = RenderSettings.fogColor;
		ambientCol = RenderSettings.ambientLight;
	}
	
	void OnTriggerEnter(Collider c){
		if(c.gameObject.tag == "Player")
			running = true;
	}
	
	public override void OnActivate() {
		StartCoroutine("DoCameraSwitch");
		
		music.FadeOut();
	}
	
	// simulate first start of the level
	private void Reset() {
		foreach(GameObject go in disable) {
			go.SetActiveRecursively(true);
		}
		
		HUD hud = (HUD)FindObjectOfType(typeof(HUD));
		hud.desperoActive = false;
		
		RenderSettings.fogColor = levelCol;
		RenderSettings.ambientLight = ambientCol;
	
		completed = false;
		failed    = false;
		running   = false;
		
	}
	
	private IEnumerator DoCameraSwitch() {
		
		// don't render other stuff
		Fader.Clear();
		yield return Fader.FadeOut(0.6f);
		
		// pause the game while there's cheap material hacking going on
		float bckScale = Time.timeScale;
		Time.timeScale = 0.0f;
		
		
		// store reference to previous camera controller
		CameraScript backup = cameraCtrl.currentScript;
		cameraCtrl.HardSwitchTo(fixedPos);
		
		// set colors etc.
		RenderSettings.fogColor = fogColor;
		RenderSettings.ambientLight = ambientColor;
		
		foreach(GameObject go in disable) {
			go.SetActiveRecursively(false);
		}
		
		HUD hud = (HUD)FindObjectOfType(typeof(HUD));
		hud.desperoActive = true;

		yield return Fader.FadeIn(1.0f);
		Time.timeScale = bckScale;
		
		// wait some more for you to notice the platform
		yield return new WaitForSeconds(waitForPlatform);

		// play different music
		music.SwapAndPlay("soundtrack");

		// this takes very long
		yield return cameraCtrl.CrossFadeTo(backup, 3.0f);
		completed = true;
	}
}
