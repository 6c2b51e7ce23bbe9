/*
 * When the menu scene starts, handles two static requests set before it loaded. A scene name opens
 * the loading screen of the matching load button, and the victory flag opens the victory screen.
 * Each request is cleared once handled and followed by a 0.3 s fade-in.
 */
using System;
using UnityEngine;

public class StartLevelLoader : MonoBehaviour {
	public static string loadLevel = string.Empty;
	public static bool setVictory;
	
	public InterfaceScreenLoadScene victory;
	public Interface iface;
	
	private void Start()
	{		
		if (!string.IsNullOrEmpty(loadLevel)) {
			InterfaceSceneDetail sceneDetail = null;
			InterfaceScreenLoadScene screen = null;
			
			UnityEngine.Object[] buttons = GameObject.FindObjectsOfType(typeof(GLInterfaceSceneLoadButton));
			// If several buttons name the scene, the last one found is used.
			foreach (GLInterfaceSceneLoadButton button in buttons) {
				if (button.sceneDetail.scene == loadLevel) {
					screen = button.loadingScreen;
					sceneDetail = button.sceneDetail;
				}
			}
			
			screen.Detail = sceneDetail;
		
			iface.SetScreen(screen, Interface.Transition.Instant);
			loadLevel = string.Empty;
			Fader.FadeIn(0.3F);
		} 
		
		// Checked after the level request, so when both are set the victory screen is the one left
		// showing.
		if (setVictory) {
			iface.SetScreen(victory, Interface.Transition.Instant);
			setVictory = false;
			Fader.FadeIn(0.3f);
		}
	}	
}
