/*
 * Runs a button that, when clicked, pressed by key or triggered through DoAction, optionally tells
 * a responder and then switches the interface to the target screen or back to the last one. Mouse
 * clicks arrive in DoGUI and key presses in DoUpdate, and both play the click sound. Every path
 * starts the DoAction coroutine, whose ignoreInput flag drops further presses until the screen
 * change is issued. Non-mouse presses first show the pretend-pressed style for 0.1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InterfaceButton : InterfaceElement {

	public KeyCode key;
	public string button = string.Empty;
	public bool buttonEnabled = true;

	public bool doNothing;
	public InterfaceScreen targetScreen;
	public InterfaceButtonResponse responder;

	public bool previousScreen;
	public Interface.Transition transition;

	public string labelID;

	public InterfaceSounds.Sound clickSound = InterfaceSounds.Sound.Click;

	protected bool pushedKeyboard;
	protected bool pushedMouse;
	/// <summary>
	/// Frame on which pushedMouse was last written, which lets DoGUI keep a click set for the rest
	/// of that frame even though it runs for several GUI events per frame.
	/// </summary>
	protected int pushedMouseFrame;
	protected bool pretendPressed;

	protected bool ignoreInput;
	
	public override bool Enabled {
		get {
			return buttonEnabled;
		}
		set {
			buttonEnabled = value;
		}
	}

	public bool Pushed {
		get {
			return pushedMouse || pushedKeyboard;
		}
	}
	
	public override void DoAction() {
		// Code that calls when the associated Button is clicked (and the screen is in focus).
		// Depending on preferences, it also gives this button and the screen some visual feedback before continuing to the targetScreen.
		if (buttonEnabled && !ignoreInput) {
			StartCoroutine(DoAction(false));
		}
	}

	IEnumerator DoAction (bool mouseInitiated) {
		ignoreInput = true;
		if (!mouseInitiated) {
			pretendPressed = true;
			TimerReal t = new TimerReal(0.1f);
			while (t) {
				yield return null;
			}
			pretendPressed = false;
		}
		if (responder) {
			responder.ButtonPressed(this);
		}
		if (previousScreen) {
			iface.SetScreen (iface.LastScreen, transition);
		} else {
			iface.SetScreen(targetScreen, transition);
		}
		ignoreInput = false;
	}
	
	private GUIStyle ButtonStyle () {
		if (pretendPressed) {
			return iface.AdjustStyle(InterfaceStyles.Style.ButtonPretendPressed, TextAnchor.MiddleCenter);
		}
		if (buttonEnabled) {
			return iface.AdjustStyle(InterfaceStyles.Style.Button, TextAnchor.MiddleCenter);
		} else {
			return iface.AdjustStyle(InterfaceStyles.Style.ButtonDisabled, TextAnchor.MiddleCenter);
		}
	}
			
	public override void DoGUI () {
		GUIStyle style = ButtonStyle();
		DrawFocusHighlight(InterfaceTextures.Texture.ButtonFocusHighlight, InterfaceStyles.Style.Button);
		// A click stays pushed until the next frame's GUI, so coroutines polling Pushed see it.
		bool clicked = Master2D.DropShadowButton(element.identifier, iface.translator.Translate(this.labelID), style, !buttonEnabled);
		// Example: a click on frame 10 sets pushedMouse and stores 10; later calls on frame 10
		// with no click change nothing, and the first call on frame 11 clears it.
		if (clicked || Time.frameCount != pushedMouseFrame) {
			pushedMouse = clicked;
			pushedMouseFrame = Time.frameCount;
		}
		if (clicked && !pretendPressed && !doNothing && !ignoreInput) {
			iface.sounds.Play(clickSound);
			StartCoroutine(DoAction(true));
		}
	}

	public override void DoUpdate () {
		pushedKeyboard = (buttonEnabled && !pretendPressed && Interface.Pressed(key, button));
		if (pushedKeyboard && !doNothing && !ignoreInput) {
			iface.sounds.Play(clickSound);
			StartCoroutine(DoAction(false));
		}
	}

}
