/*
 * Provides the shared base for interface widgets. Start finds an Interface in the scene when none
 * is assigned and caches the Element2D on the same object, which Rectangle and the default drawing
 * depend on. Subclasses override the virtual GUI, update, action and state hooks. Focus is kept as
 * a flag plus a focusAlpha that fades between 0 and 1; the alpha is mirrored into the optional
 * AutoElement and read by DrawFocusHighlight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InterfaceElement : MonoBehaviour {
	
	// The Interface these elements belong to
	public Interface iface;
	
	public bool clickToFocus;
	
	protected Element2D element;
	
	protected bool focused;

	protected AutoElement autoElement;

	protected float focusAlpha;

	/// <summary>
	/// Fade generation: each focus change increments it, and a running LerpFocusAlpha that sees a
	/// different value stops.
	/// </summary>
	protected int focusFade;

	protected bool visible = true;

	public virtual bool Enabled {
		get {
			// Without an AutoElement the element always reads as enabled and the setter has no
			// effect.
			if (autoElement != null) {
				return autoElement.enabled;
			}
			return true;
		}
		set {
			if (autoElement != null) {
				autoElement.enabled = value;
			}
		}
	}

	public virtual bool Visible {
		get {
			return visible;
		}
		set {
			visible = value;
		}
	}

	public bool Focused {
		get {
			return focused;
		}
	}
	
	public bool ClickToFocus {
		get {
			return clickToFocus;
		}
	}

	public virtual void SetupAutoElementRectangleFocusHighlight () {
		if (autoElement == null) {
			return;
		}
		autoElement.focusHighlightTexture = iface.GetTexture (InterfaceTextures.Texture.RectFocus);
		autoElement.focusHighlightRect = InterfaceUtils.CalculateFocusRect (iface, Rectangle);
	}

	public virtual void OnResolutionChanged (int width, int height) {
	
	}

	/// <summary>
	/// Fades from the alpha it starts with toward target by t.progress each frame. Example: losing
	/// focus at alpha 0.4 fades toward 0 and reaches 0.2 halfway; if focus changes meanwhile it
	/// quits without setting the target.
	/// </summary>
	IEnumerator LerpFocusAlpha (float target, float time) {
		int fade = focusFade;
		TimerReal t = new TimerReal(time);
		float start = focusAlpha;
		while (t) {
			if (fade != focusFade) {
				yield break;
			}
			focusAlpha = Mathf.Lerp (start, target, t.progress);
			if (autoElement != null) {
				autoElement.focusHighlightAlpha = focusAlpha;
			}
			yield return null;
		}
		focusAlpha = target;
		if (autoElement != null) {
			autoElement.focusHighlightAlpha = target;
		}
	}

	public virtual void SetFocus (bool state, bool immediate) {
		// Repeating the current state does nothing, so a running fade is not restarted.
		if (state != focused) {
			focused = state;
			// Only the running focus fade stops; an action waiting in a coroutine goes on.
			focusFade++;
			if (immediate) {
				focusAlpha = focused ? 1 : 0;
				if (autoElement != null) {
					autoElement.focusHighlightAlpha = focusAlpha;
				}
			} else {
				StartCoroutine (LerpFocusAlpha(focused ? 1 : 0, iface.interfaceFocusHighlightFadeTime));
			}
		}
	}
	
	public Element2D Element2D {
		get {
			// Looks the component up on every access, unlike the element field cached in Start.
			return gameObject.GetComponent<Element2D>();
		}
	}

	public string Identifier {
		get {
			return Element2D.identifier;
		}
	}
	
	public AutoElement AutoElement {
		get {
			return autoElement;
		}
		set {
			autoElement = value;
		}
	}

	public virtual bool SelfRendering {
		get {
			return true;
		}
	}
	
	public Rect Rectangle {
		get {
			return Master2D.Rectangle(element.identifier);
		}
	}

	public bool MouseInside {
		get {
			return Rectangle.Contains (Event.current.mousePosition);
		}
	}

	public virtual void OnScreenStateChange (bool shown) {
	}

	public virtual void DoAction() {
		// Default action
	}

	public virtual void DoGUI () {
		if (SelfRendering) {
			GUIStyle style = new GUIStyle(GUI.skin.box);
			style.alignment = TextAnchor.MiddleCenter;
			style.wordWrap = true;
			GUI.Box (element.rect, name, style);
		}
	}

	public virtual void DoUpdate() {
		// Default
	}
	
	public virtual void Start () {
		if (iface == null) {
			iface = (Interface)FindObjectOfType(typeof(Interface));
		}
		element = gameObject.GetComponent<Element2D>();
	}
	
	public virtual void DrawFocusHighlight (InterfaceTextures.Texture tex, InterfaceStyles.Style style) {
		// Skipped while fully faded out; GUI.color is reset to white afterwards, not to any
		// earlier colour.
		if (focusAlpha <= 0) {
			return;
		}
		Color colour = Color.white;
		colour.a = focusAlpha;
		GUI.color = colour;
		InterfaceUtils.DrawSizeAdjustedTexture(Rectangle, iface.GetTexture(tex), iface.GetTexture(style));
		GUI.color = Color.white;
	}
	
	public virtual void DrawFocusHighlight (InterfaceTextures.Texture tex, InterfaceTextures.Texture baseTex) {
		// Drawn at full opacity only while focused, ignoring focusAlpha.
		if (focused) {
			InterfaceUtils.DrawSizeAdjustedTexture(Rectangle, iface.GetTexture (tex), iface.GetTexture (baseTex));
		}
	}

	public static string JoinNames (string separator, InterfaceElement[] ie) {
		string[] addingUp = new string[ie.Length];
		// The loop runs backwards but writes each name at its own index, so the output keeps the
		// array order.
		for (int i=addingUp.Length-1; i>=0; i--) {
			addingUp[i] = ie[i].ToString()+(ie[i].SelfRendering ? " (self-drawing)" : string.Empty);
		}
		return string.Join (separator, addingUp);
	}

}
