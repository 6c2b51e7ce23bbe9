/*
 * Lets code run once per loaded level. The first call for a tag creates a tagged marker object and
 * returns true; later calls find it and return false.
 */
using UnityEngine;

public class Execute {
	public static bool OncePerLevel(string tag) {
		bool first = !GameObject.FindWithTag(tag);
		if(first) {
			GameObject g = new GameObject("Lock: " + tag);
			g.tag = tag;
		}
		return first;
		
	}
}
