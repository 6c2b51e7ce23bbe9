/*
 * Shows the stored total experience as a whole number, never below 0.
 */
using UnityEngine;

public class SetXPNumber : MonoBehaviour {
	
	/// <summary>
	/// Starts at -1 so the first frame writes the text; after that the text changes only when the
	/// value does.
	/// </summary>
	float xp = -1;
	
	private void Update()
	{
		float n = GameSettings.GetTotalExperience();
		
		if (xp != n) {
			xp = n;
			guiText.text = Mathf.Max(0, xp).ToString("F0");
		}
	}
}
