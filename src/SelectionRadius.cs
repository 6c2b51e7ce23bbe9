/*
 * A Radius that tags its own object as SelectionRadius when it wakes, so other code can find it by
 * that tag.
 */
using UnityEngine;

public class SelectionRadius : Radius {
	private void Awake()
	{
		tag = "SelectionRadius";
	}
}
