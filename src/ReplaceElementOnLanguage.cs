/*
 * Swaps this object's Element2D settings for those of a replacement element when the active
 * localization language is in the list. It waits for the translator and one more frame before
 * checking. It then copies each listed layout and content field from the replacement onto the
 * original element.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReplaceElementOnLanguage : MonoBehaviour
{
	public List<string> languages = new List<string> ();
	public Element2D replacement;
	Element2D original;

	IEnumerator Start ()
	{
		original = gameObject.GetComponent<Element2D> ();

		var t = Languages.GetTranslator ("localization");
		yield return Languages.WaitForTranslator ();
		yield return null;

		// Does nothing if this object has no Element2D or no replacement is set.
		if (languages.Contains (t.language) && original != null && replacement != null)
		{
			Replace ();
		}
	}

	/// <summary>
	/// Copies field by field, so the original component and its object stay in place and only the
	/// listed settings change.
	/// </summary>
	void Replace ()
	{
		original.style = replacement.style;
		original.rect = replacement.rect;
		original.depth = replacement.depth;
		original.content = replacement.content;
		original.aspectSettings = replacement.aspectSettings;
		original.rotation = replacement.rotation;
		original.tableSettings = replacement.tableSettings;
		original.autoName = replacement.autoName;
		original.autoScale = replacement.autoScale;
		original.lockPosition = replacement.lockPosition;
		original.hide = replacement.hide;
		original.screenWidth = replacement.screenWidth;
		original.screenHeight = replacement.screenHeight;
	}
}
