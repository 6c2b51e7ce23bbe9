/*
 * At start, gives each listed element's AutoElement a disabled image: a greyscale copy of its
 * Element2D image, tinted by the red, green and blue offsets.
 */
using UnityEngine;
using System.Collections.Generic;

// We don't save the designer thousands of years of work by storing pre-made disabled-textures now, do we? :]

public class SetDisabledTextures : MonoBehaviour {

	public List<InterfaceElement> elements;

	public float gOffset;
	public float rOffset = -10;
	public float bOffset = 18;

	void Start () {
		foreach (InterfaceElement e in elements) {
			AutoElement ae = e.AutoElement;
			Element2D el = ae.element2D;
			if (el.content.image != null) {
				ae.disabledContent.image = Convert((Texture2D)el.content.image);
			}
		}
	}
	
	Texture2D Convert (Texture2D tex) {
		Texture2D dupe = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, tex.mipmapCount>1);
		Color[] colours = tex.GetPixels ();
		Color[] newColours = new Color[colours.Length];
		for (int i = 0; i < colours.Length; i++) {
			float grey = colours[i].grayscale;
			// Tint peaks at mid grey and is zero at black and white; offsets are in 0-255 steps.
			// Example: grey 0.5 gives greyT 1/255, so red becomes about 0.461 with rOffset -10.
			float greyT = (1-Mathf.Abs(grey-0.5f)*2) / 255;
			newColours[i] = new Color(grey+greyT*rOffset, grey+greyT*gOffset, grey+greyT*bOffset, colours[i].a);
		}
		dupe.SetPixels (newColours);
		dupe.Apply ();
		return dupe;
	}

}
