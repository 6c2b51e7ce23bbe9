using UnityEngine;

/// <summary>
/// Setup of Tab controls.
/// </summary>
[System.Serializable]
public class TabSetup {
	/// <summary>
	/// Page object that should show when tab is selected.
	/// </summary>
	public SafespotPage pageObject;
	/// <summary>
	/// Texture containing area the player can hover.
	/// </summary>
	public Texture2D areaTexture;
	/// <summary>
	/// Texture containing area for the selected tab.
	/// </summary>
	public Texture2D selectionTexture;
	/// <summary>
	/// Text to display when tab is selected.
	/// </summary>
	public Element2D textArea;
	/// <summary>
	/// Translation key for the text.
	/// </summary>
	public string textID;
}
