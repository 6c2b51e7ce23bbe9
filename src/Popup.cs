using System.Collections;
using UnityEngine;

/// <summary>
/// Class containing tutorial popups.
/// </summary>
public class Popup : MonoBehaviour {
	protected static bool visible = false;
	protected static string content;
	protected static Color guiTint;
	protected static InterfaceStyles styles;
	protected static Popup instance;
	/// <summary>
	/// Gets this class singleton instance.
	/// </summary>
	/// <value>The instance of this class.</value>
	public static Popup Instance {
		get {
			if (instance == null) {
				instance = (Popup)FindObjectOfType(typeof(Popup));
				if (instance == null) {
					instance = (Popup)Camera.main.gameObject.AddComponent(typeof(Popup));
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Gets if the popup is actually up.
	/// </summary>
	/// <value>If the popup is up.</value>
	public static bool Visible {
		get { return visible; }
	}

	/// <summary>
	/// Display a popup.
	/// </summary>
	/// <param name="content">Cnotnet to display.</param>
	/// <param name="fadeTime">Fade time, both ways.</param>
	/// <param name="waitTime">Wait time.</param>
	/// <returns>The running popup coroutine.</returns>
	public static Coroutine Pop(string content, float fadeTime, float waitTime) {
		Instance.StopAllCoroutines();
		return Instance.StartCoroutine(PopupImpl(content, fadeTime, waitTime));
	}

	/// <summary>
	/// Display the popup.
	/// </summary>
	/// <param name="content">Cnotnet to display.</param>
	/// <param name="fadeTime">Fade time, both ways.</param>
	/// <param name="waitTime">Wait time.</param>
	protected static IEnumerator PopupImpl(string content, float fadeTime, float waitTime) {
		if (visible) {
			yield return Instance.StartCoroutine(Fade(false, fadeTime * 0.5f));
		}
		visible = true;
		Popup.content = content;
		yield return Instance.StartCoroutine(Fade(true, fadeTime));
		yield return new WaitForSeconds(waitTime);
		yield return Instance.StartCoroutine(Fade(false, fadeTime));
		visible = false;
	}

	/// <summary>
	/// Lerp in or out the popup.
	/// </summary>
	/// <param name="fadein">If set to <c>true</c> fade in; otherwise fade out.</param>
	/// <param name="fadeTime">Fade time, both ways.</param>
	protected static IEnumerator Fade(bool fadein, float fadeTime) {
		guiTint = Color.white;
		guiTint.a = fadein ? 0f : 1f;
		Timer t = new Timer(fadeTime);

		while (t) {
			guiTint.a = fadein ? t.progress : 1f - t.progress;
			yield return null;
		}
		guiTint.a = fadein ? 1f : 0f;
	}

	/// <summary>
	/// Renders the GUI.
	/// </summary>
	private void OnGUI() {
		if (!visible) {
			return;
		}
		GUI.color = guiTint;
		GUIStyle style = styles != null ? styles.Fetch(InterfaceStyles.Style.Title) : GUI.skin.label;
		if (styles != null) {
			Interface.AdjustStyle(styles, ref style, TextAnchor.MiddleCenter);
		}

		Master2D.Image("POPUP_WINDOW");
		GUI.Label(Master2D.Rectangle("POPUP_CONTENT"), content, style);
		GUI.color = Color.white;
	}

	void Awake() {
		visible = false;
	}

	void Start() {
		Interface iface = (Interface)FindObjectOfType(typeof(Interface));
		if (iface != null) {
			styles = iface.styles;
		}
	}
}
