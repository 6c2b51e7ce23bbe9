/*
 * Serializable holder of focus-highlight textures; Fetch returns the field matching each Texture
 * value and null for any other, so a new value needs its own case.
 */
using UnityEngine;

[System.Serializable]
public class InterfaceTextures {
	
	public enum Texture {
		ButtonFocusHighlight,
		RectFocus,
		RectFocusReference,
	}
	
	public Texture2D buttonFocusHighlight;
	public Texture2D rectangleFocus;
	public Texture2D rectangleFocusCenterReference;

	public Texture2D Fetch (Texture tex) {
		switch (tex) {
		case Texture.ButtonFocusHighlight:
			return buttonFocusHighlight;
		case Texture.RectFocus:
			return rectangleFocus;
		case Texture.RectFocusReference:
			return rectangleFocusCenterReference;
		default:
			return null;
		}
	}
			
	
}
