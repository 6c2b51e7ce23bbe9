/*
 * Shows one message at a time on a GUIText by fading it in, holding it for duration and fading it
 * out. A new message is dropped while one is showing unless forced. A forced message stops the
 * running display and first fades the old text out in half the fade time.
 */
using UnityEngine;
using System.Collections;

public class SimpleNotifications : MonoBehaviour {
	public float duration = 1.0f;
	public float fadeTime = 0.2f;
	
	public GUIText guitext;
	protected bool showing;
	
	public bool Showing { get { return showing; } }
	
	public virtual void Start()
	{
		// Starts as fully transparent white, so nothing shows before the first message.
		Color c = Color.white;
		c.a = 0;
		guitext.material.color = c;
	}
	
	protected IEnumerator Fade(bool fadein, float fadeTime)
	{
		float alpha = fadein ? 0 : 1;
		Color c = Color.white;
		c.a = alpha;
		guitext.material.color = c;
		
		Timer t = new Timer(fadeTime);
		
		while (t) {
			alpha = fadein ? t.progress : (1.0f-t.progress);
			c.a = alpha;
			guitext.material.color = c;
			
			yield return null;
		}
		
		c.a = fadein ? 1.0f : 0.0f;
		guitext.material.color = c;
	}
	
	protected IEnumerator DisplayMessage(string text, float duration, float fadeTime)
	{
		// showing stays true after StopAllCoroutines, so a forced replacement fades the old text
		// out here. With the defaults that is 0.1 s out, 0.2 s in, a 1 s hold and 0.2 s out.
		if (showing) yield return StartCoroutine(Fade(false, fadeTime*0.5f));
		
		guitext.text = text;
		showing = true;
		
		yield return StartCoroutine(Fade(true, fadeTime));
		yield return new WaitForSeconds(duration);
		yield return StartCoroutine(Fade(false, fadeTime));
		
		showing = false;
	}
	
	public void ShowNotification(string text, bool force)
	{
		if (!force && showing) return;
		
		StopAllCoroutines();
		StartCoroutine(DisplayMessage(text, duration, fadeTime));
	}
}
