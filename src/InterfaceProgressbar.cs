/*
 * Draws a bar: the element's image, then a fill stat bar sized by progress inside fillElement's
 * rect when set (else its own), plus translated title text when textID is not empty.
 */
using UnityEngine;

public class InterfaceProgressbar : InterfaceElement {

	public Texture2D barTexture;

	public Texture2D fillTexture;

	public Element2D fillElement;

	public string textID;
	
	public DrainDirection drainDirection = DrainDirection.left;

	protected float progress;

	public float Progress {
		get {
			return progress;
		}
		set {
			// Clamps to 0..1; for example 1.3 stores 1 and -0.2 stores 0.
			if (value < 0) {
				progress = 0;
			} else if (value > 1) {
				progress = 1;
			} else {
				progress = value;
			}
		}
	}

	public override void DoGUI () {
		Master2D.Image (element.identifier);
		Rect rect = fillElement != null ? fillElement.rect : element.rect;
		Utils.SimpleStatBar (rect, fillTexture, progress, drainDirection);
		if (textID.Length > 0) {
			Master2D.TextWithDropShadow(element.identifier, iface.translator.Translate(textID), iface.AdjustStyle(InterfaceStyles.Style.Title, TextAnchor.MiddleCenter), Color.black, iface.styles.dropShadowOffset);
		}
	}

}
