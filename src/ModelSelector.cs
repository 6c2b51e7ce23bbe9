/*
 * Shows only the graphic whose character matches the choice made on the character selection
 * screen. At start it switches every renderer under each listed graphic on or off.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelSelector : MonoBehaviour
{
	[System.Serializable]
	public class Selected
	{
		public GameObject graphic = null;
		public CharacterSelectionScreen.Character character;
	}

	public List<Selected> selected = null;

	void Start ()
	{
		foreach (var s in selected)
		{
			foreach (var r in s.graphic.GetComponentsInChildren<Renderer> ()) {
				r.enabled = s.character == CharacterSelectionScreen.current;
			}
		}
	}
}
