/*
 * Waits until the external images are ready, then puts the image for each listed id into the
 * content of the paired Element2D.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SetElement2DImage : MonoBehaviour {
	[Serializable]
	public class Element {
		public string imageId;
		public Element2D element2D;
	}
	
	public List<Element> replacements = new List<Element>();
	
	private System.Collections.IEnumerator Start()
	{
		yield return ExternalImages.WaitUntilReady();
		
		foreach (Element element in replacements) {
			element.element2D.content.image = ExternalImages.GetImage(element.imageId);
		}
	}
}
