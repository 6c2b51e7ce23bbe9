/*
 * Shows a paged intro story overlay while the game is paused. Start loads the story translator,
 * and after the first frame ends it sets the time scale to 0 and calls
 * ControlHandler.SetIngameControls(false). Any key press advances the stage. OnGUI draws the
 * background, the current stage's translated text and icons, and the press-space prompt. The
 * second stage is skipped when its help element is missing, and any other stage disables the
 * component and restores the saved time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryPopup : MonoBehaviour {

	private Translator translator;

	public GUIStyle textStyle;
	public GUIStyle spaceStyle;
	
	private PopupStage stage;

	private float normalScale;
	
	// Use this for initialization
	IEnumerator Start () {
		translator = Languages.GetTranslator ("introstories");
		this.stage = PopupStage.start;
		yield return new WaitForEndOfFrame();
		this.SetPause (true);
	}
	
	private void RenderText (string name) {
		if (Master2D.HasElement2D(name)) {
			// The element's own content text serves as the translation key; missing elements are
			// skipped.
			GUI.Label(Master2D.Rectangle(name), translator.Translate(Master2D.Content(name).text), textStyle);
		}
	}
	
	private void RenderImage (string name) {
		if (Master2D.HasElement2D(name)) {
			Master2D.Image (name);
		}
	}
	
	private void SetPause (bool to) {
		ControlHandler.SetIngameControls (!to);
		if (to) {
			// Saved so unpausing restores the scale the game had before, not a fixed 1.
			this.normalScale = Time.timeScale;
			Time.timeScale = 0;
		} else {
			Time.timeScale = this.normalScale;
		}
	}
	
	private void Next() {
		this.stage = (PopupStage) Utils.CycleEnum (this.stage, 1);
	}
	
	void Update () {
		// Update still runs at time scale 0, so key presses advance the pages while paused.
		if (Input.anyKeyDown)
			this.Next();
	}
	
	private void OnGUI () {
		
		Master2D.Image ("INTRO_STORY_TEXT");
		
		switch (this.stage) {
			case PopupStage.start:
				this.RenderText ("INTRO_STORY_TEXT_STORY");

				this.RenderImage ("INTRO_STORY_TEXT_PAGE_1_ICON_1");
				this.RenderImage ("INTRO_STORY_TEXT_PAGE_1_ICON_2");
				this.RenderImage ("INTRO_STORY_TEXT_PAGE_1_ICON_3");
				this.RenderImage ("INTRO_STORY_TEXT_PAGE_1_ICON_4");
				this.RenderImage ("INTRO_STORY_TEXT_PAGE_1_ICON_5");
				this.RenderImage ("INTRO_STORY_TEXT_PAGE_1_ICON_6");
				
				break;
			case PopupStage.next:
				if (!Master2D.HasElement2D("INTRO_STORY_TEXT_HELP")) {
					Next();
					return;
				}
				
				this.RenderText ("INTRO_STORY_TEXT_HELP");
				this.RenderText ("INTRO_STORY_TEXT_CONCLUSION");

				this.RenderImage ("INTRO_STORY_TEXT_ICON_1");
				this.RenderImage ("INTRO_STORY_TEXT_ICON_2");
				this.RenderImage ("INTRO_STORY_TEXT_ICON_3");
				this.RenderImage ("INTRO_STORY_TEXT_ICON_4");
				this.RenderImage ("INTRO_STORY_TEXT_ICON_5");
				this.RenderImage ("INTRO_STORY_TEXT_ICON_6");
				this.RenderImage ("INTRO_STORY_TEXT_ICON_7");
				
				break;
			default:
				this.enabled = false;
				this.SetPause (false);
				break;
		}
		
		GUI.Label(Master2D.Rectangle("INTRO_STORY_PRESS_SPACE"), translator.Translate ("pressSpace"), spaceStyle);

	}
}
