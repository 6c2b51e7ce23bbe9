/*
 * Draws a full-screen tinted overlay whose alpha is animated by coroutines on one lazily created
 * Fader object. The color, the fading flag and the texture are static and shared. FadeIn, FadeOut
 * and FadeTo stop any running fade and start from the current alpha, so a fade reverses midway
 * without a jump. OnGUI draws only while alpha is above zero.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour {
	// -1000 is used in the level flytext tools
	public const int fadeDepth = -1000;
	
	private static Fader _instance = null;
	
	private static bool fading = false;
	/// <summary>
	/// Alpha holds the fade amount. The color setter copies only RGB, so changing the color never
	/// changes the current fade level.
	/// </summary>
	private static Color fadeColor = Color.black;
	private static Texture2D _black;
	
	public static Fader instance {
		get {
			if(_instance == null) {
				GameObject container = new GameObject("Fader");
				_instance = container.AddComponent(typeof(Fader)) as Fader;
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Named black but filled white, so GUI.color alone decides the drawn color.
	/// </summary>
	public static Texture black {
		get {
		if(_black == null) {
				_black = new Texture2D(2,2);
				Color[] colors = new Color[]{Color.white, Color.white, Color.white, Color.white};
				_black.SetPixels(colors);
				_black.Apply(false);
			}
			return _black;
		}
	}
	
	public static Color color {
		get {
			return fadeColor;
		}
		set {
			fadeColor.r = value.r;
			fadeColor.g = value.g;
			fadeColor.b = value.b;
		}
	}
	
	/// <summary>
	/// Disabling resets the overlay to invisible, and the next access to instance creates a new
	/// Fader object.
	/// </summary>
	void OnDisable() {
		_instance = null;
		fading = false;
		fadeColor.a = 0;
	}
	
	void OnGUI() {
		if(fadeColor.a > 0) {
			GUI.depth = fadeDepth; //Comment this line out if the screen is flashing between fadeouts.
			GUI.color = fadeColor;
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),black);
		}
	}
	
	public static Coroutine FadeIn(float time) {
		if(fading) instance.StopAllCoroutines();
		return instance.StartCoroutine(instance.Fade(fadeColor.a, 0.0f, time));
	}
	
	public static Coroutine FadeOut(float time) {
		if(fading) instance.StopAllCoroutines();
		return instance.StartCoroutine(instance.Fade(fadeColor.a, 1.0f, time));
	}
	
	public static Coroutine FadeTo(float to, float time) {
		if(fading) instance.StopAllCoroutines();
		return instance.StartCoroutine(instance.Fade(fadeColor.a, to, time));
	}
	
	/// <summary>
	/// Clear and Maxxed stop any fade and set alpha to 0 or 1 at once.
	/// </summary>
	public static void Clear() {
		instance.StopAllCoroutines();
		fading = false;
		fadeColor.a = 0;
	}
	
	public static void Maxxed() {
		instance.StopAllCoroutines();
		fading = false;
		fadeColor.a = 1;
	}
	
	/// <summary>
	/// Uses realtimeSinceStartup, so fades keep their speed when Time.timeScale is zero. From 0 to
	/// 1 over 0.5 s, alpha is about 0.5 a quarter second in. The final assignment sets the exact
	/// target. With time 0 the loop is skipped and alpha reaches the target after two frames.
	/// </summary>
	IEnumerator Fade(float sourceAlpha, float targetAlpha, float time) {
		fading = true;
		fadeColor.a = sourceAlpha;
		yield return null;
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < time) {
			yield return null;
			fadeColor.a = Mathf.Lerp(sourceAlpha, targetAlpha, (Time.realtimeSinceStartup - startTime) / time);
		}
		yield return null;
		fadeColor.a = targetAlpha;
		fading = false;
	}
	
	
}
