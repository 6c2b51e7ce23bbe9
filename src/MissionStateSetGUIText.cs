using UnityEngine;
using System.Collections;

/// <summary>
/// Display text on the screen with a translation file.
/// </summary>
public class MissionStateSetGUIText : MissionState
{

	/// <summary>
	/// The translation topic to load.
	/// </summary>
	public string topic;

	/// <summary>
	/// The translation entry to display.
	/// </summary>
	public string entry;

	/// <summary>
	/// How long the text will remain on the screen.
	/// </summary>
	public float displayTime = 5;
	/// <summary>
	/// The duration the fade-out animation will take.
	/// </summary>
	public float fadeTime = 1;

	private Translator translator;
	public HUD hud;

	public override void OnActivate ()
	{

		StartCoroutine("Wait");

	}
	public override void OnDeactivate ()
	{

		StopCoroutine("Wait");
		hud.FadeIntroText(false);

	}

	IEnumerator Wait()
	{

		yield return null;

		translator = Languages.GetTranslator(topic);

		yield return Languages.WaitForTranslator();

		string mytext = translator.Translate(entry);

		hud.SetIntroText(mytext, displayTime, fadeTime);

	}

}
