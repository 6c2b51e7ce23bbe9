/*
 * Keeps typed text in code. While focused it draws an editable text field that holds keyboard
 * focus; otherwise it draws a centred label. Showing its screen clears the text, and focusing
 * switches a parent key grid to arrow keys only.
 */
using UnityEngine;
using System.Collections.Generic;

public class InterfaceTextField : InterfaceElement {

	public int maxLength;
	public RectOffset inputRectOffset;

	protected bool doneFocus;
	protected string code = string.Empty;
	protected string controlName;

	protected InterfaceKeyGrid keyGrid;

	public string Code {
		get {
			return code;
		}
	}

	public override void Start () {
		base.Start();
		// Time.time makes the control name differ between fields started at different times, so
		// FocusControl targets this field.
		controlName = "Input" + Time.time;
		keyGrid = Utils.GetComponentInParents<InterfaceKeyGrid>(transform);
	}

	public override bool SelfRendering {
		get {
			return false;
		}
	}
	
	public override void OnScreenStateChange (bool shown) {
		if (shown) {
			code = string.Empty;
		}
	}

	public override void SetFocus (bool state, bool immediate) {
		if (keyGrid != null) {
			keyGrid.ArrowKeysOnly = state;
		}
		base.SetFocus (state, immediate);
	}

	public override void DoGUI () {
		string editing = Code;
		if (focused) {
			GUI.SetNextControlName(controlName);
			// A maxLength of zero or less means no length limit.
			if (maxLength > 0) {
				editing = GUI.TextField(inputRectOffset.Remove(element.rect), code, maxLength, iface.AdjustStyle(InterfaceStyles.Style.Title, TextAnchor.MiddleCenter, false));
			} else {
				editing = GUI.TextField(inputRectOffset.Remove(element.rect), code, iface.AdjustStyle(InterfaceStyles.Style.Title, TextAnchor.MiddleCenter, false));
			}
			GUI.FocusControl (controlName);
		} else {
			GUIStyle centered = iface.AdjustStyle(InterfaceStyles.Style.Title, TextAnchor.UpperCenter, false);
			centered.alignment = TextAnchor.MiddleCenter;
			GUI.Label(inputRectOffset.Remove (element.rect), code, centered);
		}
		if (editing != Code) {
			editing = editing.Replace("\n", string.Empty);
		}
		// Any length change, such as "ab" to "abc" or a deletion, plays the click sound; a typed
		// newline is stripped first, so it makes none.
		if (editing.Length != Code.Length) {
			iface.sounds.Play(InterfaceSounds.Sound.Click);
		}
		code = editing;
	}

}
