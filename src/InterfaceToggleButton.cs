using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InterfaceToggleButton : InterfaceElement {

	public KeyCode key;
	public string button = string.Empty;
	public bool buttonEnabled = true;

	public InterfaceCallback actionCallback;
	public InterfaceCallback valueCallback;

	public string labelID;

	public InterfaceSounds.Sound clickSound = InterfaceSounds.Sound.Click;

	protected bool pretendPressed;

	protected string valueString = string.Empty;
	
	public InterfaceToggleButton () {
		if (actionCallback == null) {
			actionCallback = new InterfaceCallback();
		}
		if (valueCallback == null) {
			valueCallback = new InterfaceCallback();
		}
	}
	
	public override bool Enabled {
		get {
			return buttonEnabled;
		}
		set {
			buttonEnabled = value;
		}
	}
	
	void UpdateValueString () {
		object o = valueCallback.Invoke();
		valueString = iface.translator.Translate(labelID)+"\n"+(o == null ? string.Empty : iface.translator.Translate((string)o));
	}

	public override void DoAction () {
		// Code that calls when the associated Button is clicked (and the screen is in focus).
		// Depending on preferences, it also gives this button and the screen some visual feedback before continuing to the targetScreen.
		if (buttonEnabled) {
			StartCoroutine(DoAction(false));
		}
	}

	IEnumerator DoAction (bool mouseInitiated) {
		if (!mouseInitiated) {
			pretendPressed = true;
			yield return new WaitForSeconds(0.1f);
			pretendPressed = false;
		}
		actionCallback.Invoke();
		UpdateValueString();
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
		// While kind of a bit of a hassle, doing it this way instead of on Start() prevents startup errors caused by someone else requiring the value in their Start.
		if (valueString.Length == 0) {
			UpdateValueString();
		}
		DrawFocusHighlight(InterfaceTextures.Texture.ButtonFocusHighlight, InterfaceStyles.Style.Button);
		if (Master2D.DropShadowButton(element.identifier, valueString, ButtonStyle(), !buttonEnabled)) {
			iface.sounds.Play(clickSound);
			StartCoroutine(DoAction(true));
		}
	}

	public override void DoUpdate () {
		if (buttonEnabled && Interface.Pressed(key, button)) {
			iface.sounds.Play(clickSound);
			StartCoroutine(DoAction (false));
		}
	}

}
