/*
 * Opens a loading screen for a scene. A left click inside the element, or its key or named button,
 * plays the click sound and calls DoAction. When enabled, DoAction hands sceneDetail to the
 * loading screen and switches to that screen.
 */
using UnityEngine;

public class InterfaceSceneLoadButton : InterfaceElement {

	public InterfaceScreenLoadScene loadingScreen;
	
	public KeyCode key;
	public string button = string.Empty;
	public InterfaceSceneDetail sceneDetail;

	public Interface.Transition transition = Interface.Transition.Fade;
	public InterfaceSounds.Sound clickSound = InterfaceSounds.Sound.Click;

	protected bool doesOwnRendering;

	public override bool SelfRendering {
		get {
			return false;
		}
	}


	public override void DoAction () {
		if (Enabled) {
			this.loadingScreen.Detail = sceneDetail;
			this.iface.SetScreen (this.loadingScreen, transition);
		}
	}
	
	public override void DoGUI () {

		// Clicks are ignored with no scene detail, or when the detail has no scene while a loading
		// screen is set.
		if (sceneDetail == null || (sceneDetail.scene == null && loadingScreen != null)) {
			return;
		}
		
		if (this.Enabled && Event.current.type == EventType.mouseDown && Event.current.button == 0 && element.rect.Contains(Event.current.mousePosition)) {
			iface.sounds.Play(clickSound);
			this.DoAction();
		}

	}

	public override void OnResolutionChanged (int width, int height) {
		SetupAutoElementRectangleFocusHighlight();
	}
	
	public override void DoUpdate () {
		if (Interface.Pressed(key, button)) {
			iface.sounds.Play(clickSound);
			this.DoAction();
		}
	}



}
