/*
 * Sets this object's GUIText to the translation of id under topic once the translator is ready.
 */
using UnityEngine;

public class SetGUITextTranslated : MonoBehaviour {
	public string id;
	public string topic;
	
	private Translator translator;
	
	private System.Collections.IEnumerator Start()
	{
		translator = Languages.GetTranslator(topic);
		yield return Languages.WaitForTranslator();
			
		guiText.text = translator.Translate(id);
	}
}
