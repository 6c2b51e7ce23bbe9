/*
 * Shows one translated message on a GUIText when the object starts. It fetches the translator for
 * the topic, waits for translations to be ready, then fades the text in, holds it for duration
 * seconds and fades it out by animating the material colour's alpha.
 */
using System.Collections;
using UnityEngine;

public class SimpleMissionText : MonoBehaviour {
	public string entry;
	public GUIText missionText;
	
	public float duration = 5.0f;
	public float fadeTime = 0.2f;

	public string topic = "minigames";
	
	IEnumerator Fade( bool fadein )
	{
		// The starting alpha is applied before the timer loop, so the text never shows a frame at
		// the wrong opacity.
		float alpha =  fadein ? 0.0f : 1.0f;
		Color c = Color.white;
		c.a = alpha;
		
		missionText.material.color = c;
		
		Timer t = new Timer( fadeTime );
		while ( t ) {
			alpha = fadein ? t.progress : 1.0f - t.progress;
			
			c.a = alpha;
			missionText.material.color = c;
			
			yield return null;
		}

		// The final alpha is set exactly once the timer stops.
		c.a = fadein ? 1.0f : 0.0f;
		missionText.material.color = c;
	}
	
	IEnumerator DisplayMessage()
	{
		Translator translator = Languages.GetTranslator( topic );
		// The translator is obtained first, but Translate is only called after WaitForTranslator
		// yields.
		yield return Languages.WaitForTranslator();
		
		missionText.text = translator.Translate( entry );
		
		yield return StartCoroutine( Fade( true ) );
		yield return new WaitForSeconds( duration );
		yield return StartCoroutine( Fade( false ) );
	}
	
	void Start()
	{
		StartCoroutine( DisplayMessage() );
	}
}
