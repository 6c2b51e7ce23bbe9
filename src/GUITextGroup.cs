/*
 * Treats every GUIText found on objects with a given tag as one unit. Setting enabled, text or
 * alpha stores the value and writes it to each text in the group.
 */
using UnityEngine;

[System.Serializable]
public class GUITextGroup
{
	#region GUITexts
	public GUIText[] texts;
	#endregion

	#region Constructors
	public GUITextGroup(string tag)
	{
		System.Collections.Generic.List<GUIText> texts = new System.Collections.Generic.List<GUIText>();
		GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);
		GUIText gui;
		
		foreach(GameObject obj in objs)
		{
			gui = obj.GetComponent<GUIText>();
			if(gui != null)
				texts.Add(gui);
		}
		
		this.texts = texts.ToArray();
		
		// Pushes the stored default of false to every found text, so a new group starts hidden.
		this.enabled = _e;
		
		// The group's text starts as the first found text's content, and stays empty when nothing
		// matches.
		if (this.texts.Length > 0)
			_t = this.texts[0].text;
	}
	#endregion

	#region Property: Enabled
	private bool _e = false;
	
	public bool enabled
	{
		get
		{
			return _e;
		}
		
		set
		{
			_e = value;
			foreach(GUIText text in texts)
				text.enabled = value;
		}
	}
	#endregion

	#region Property: Text
	private string _t = string.Empty;
	
	public string text
	{
		get
		{
			return _t;
		}
		
		set
		{
			_t = value;
			foreach(GUIText text in texts)
				text.text = value;
		}
	}
	#endregion

	#region Property: Alpha
	private float _a = 1f;
	
	public float alpha
	{
		get
		{
			return _a;
		}
		set
		{
			// Only each material color's alpha is replaced; its RGB values are kept.
			_a = value;
			foreach(GUIText text in texts)
			{
				Color c = text.material.color;
        		c.a = _a;
        		text.material.color = c;
			}
		}
	}
	#endregion
}
