/*
 * Serializable set of GUI styles plus tint, drop-shadow, scale and offset settings used by the
 * interface; Fetch maps each Style value to its GUIStyle field.
 */
using UnityEngine;

[System.Serializable]
public class InterfaceStyles {
	
	public enum Style {
		Text,
		Title,
		Button,
		ButtonDisabled,
		ButtonPretendPressed,
	}
	
	public Color disableTint = new Color(0.3f, 0.3f, 0.3f, 0.9f);
	
	public Vector2 dropShadowOffset = new Vector2(1, 1);
	
	public Vector2 scale = new Vector2(1.05f, 1.05f);
	public Vector2 normalOffset = new Vector2(0, 0);
	public Vector2 middleAlignOffset = new Vector2(0, -3);
	
	public GUIStyle text;
	public GUIStyle title;
	public GUIStyle button;
	public GUIStyle buttonDisabled;
	public GUIStyle buttonPretendPressed;

	public InterfaceTextures textures;

	public GUIStyle Fetch (Style style) {
		// A new Style value needs its own case here, otherwise Fetch returns null for it.
		switch (style) {
		case Style.Text:
			return text;
		case Style.Title:
			return title;
		case Style.Button:
			return button;
		case Style.ButtonDisabled:
			return buttonDisabled;
		case Style.ButtonPretendPressed:
			return buttonPretendPressed;
		default:
			return null;
		}
	}

}
