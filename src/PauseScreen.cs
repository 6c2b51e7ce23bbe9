using System.Collections;
using UnityEngine;

/// <summary>
/// Pause screen.
/// </summary>
public class PauseScreen : MonoBehaviour {
	// Pause settings
	public ColorCorrectionEffect colorCorrectionEffect;
	public Texture pauseRamp;
	private Texture normalRamp;
	private float normalScale;
	private static int scrollDir = 0;

	// Text settings
	public GUIStyle buttonStyle;
	public GUIStyle textStyle;
	protected Translator translator;
	public InterfaceSounds sounds;
	private StereoSwitcher switcher;

	// Other components
	public Interface iface;
	public InterfaceScreen redeem;
	public InterfaceScreen help;

	// Should show?
	private bool show;
	private bool _paused;
	public bool paused {
		get {
			return _paused;
		}
		set {
			if (_paused != value) {
				_paused = value;
				SetPause(value);
			}
		}
	}

	/// <summary>
	/// Initialize.
	/// </summary>
	private void Start() {
		translator = Languages.GetTranslator("pausemenu");
		sounds.Initialize();

		normalScale = Time.timeScale;
		if (colorCorrectionEffect != null) {
			normalRamp = colorCorrectionEffect.textureRamp;
			switcher = colorCorrectionEffect.GetComponent<StereoSwitcher>();
		}
	}

	/// <summary>
	/// Set a new pause state.
	/// </summary>
	/// <param name="to">Pause state.</param>
	private void SetPause(bool to) {
		ControlHandler.SetIngameControls(!to);
		if (to) {
			show = true;
			Time.timeScale = 0f;
			if (colorCorrectionEffect != null)
				colorCorrectionEffect.textureRamp = pauseRamp;
		}
		else {
			show = false;
			Time.timeScale = normalScale;
			if (colorCorrectionEffect != null)
				colorCorrectionEffect.textureRamp = normalRamp;
		}
	}

	/// <summary>
	/// Display the help menu page.
	/// </summary>
	/// <param name="direct">If set to <c>true</c>, skip the pause screen when exiting the help screen.</param>
	public void SetHelpScreen(bool direct) {
		paused = true;
		iface.SetScreen(help, Interface.Transition.Instant);
		show = false;
		StartCoroutine("WaitForInterface", direct);
		sounds.Play(InterfaceSounds.Sound.Click);
	}

	/// <summary>
	/// Update component.
	/// </summary>
	bool select;
	private void Update() {
		if (Input.GetButtonDown("Pause") && !SafespotMenu.AnyOpen() && !LockpickHandler.CurrentlyPlaying) {
			if (show || !paused) {
				paused = !paused;
			}
		}

		select = Input.GetButtonDown("Jump") || Input.GetButtonDown("Fire1");
	}

	/// <summary>
	/// Wait for the interface to release control.
	/// </summary>
	/// <param name="direct">If set to <c>true</c>, skip the pause screen when exiting the help screen.</param>
	private IEnumerator WaitForInterface(bool direct) {
		yield return iface.WaitForInterfaceToStop();
		if (direct) {
			paused = false;
		}
		else {
			show = true;
		}
	}

	/// <summary>
	/// Gets the direction of the keyboard scroll.
	/// </summary>
	/// <returns>Amount of scrolling (max -1, min 1).</returns>
	public static int GetKeyboardInput() {
		int result = 0;
		float dir = -Input.GetAxisRaw("Vertical");
		if (dir < 0f) {
			result = -1;
		} else if (dir > 0f) {
			result = 1;
		}
		if (result != scrollDir) {
			scrollDir = result;
			return result;
		}
		return 0;
	}

	/// <summary>
	/// Display GUI if paused.
	/// </summary>
	private int keyboardHighlight = -1;
	private Vector2 mousePos;
	private void OnGUI() {
		GUI.depth = -50;
		if (show) {
			int change = GetKeyboardInput();
			if (change != 0) {
				sounds.Play(InterfaceSounds.Sound.MoveFocus);
				if (keyboardHighlight < 0) {
					keyboardHighlight = 0;
				}
				else {
					keyboardHighlight = Utils.CyclicAdd(keyboardHighlight, change, 5);
					// slot 2 holds no button
					if (keyboardHighlight == 2) keyboardHighlight = Utils.CyclicAdd(keyboardHighlight, change, 5);
				}
			}
			if (Mathf.Abs(Event.current.mousePosition.x - mousePos.x) > 0.5f) {
				mousePos.x = Event.current.mousePosition.x;
				keyboardHighlight = -1;
			}

			string stereoText = translator.Translate(GameSettings.effect3D ? "StereoOn" : "StereoOff");
			string audioText = translator.Translate(GameSettings.audioMode.ToString());

			// Button displays
			Master2D.Image("PAUSE_SCREEN");
			Master2D.TextWithDropShadow("PAUSE_TITLE", translator.Translate("Paused"), textStyle, Color.black, new Vector2(1, 1));
			Vector2 offset = new Vector2(1f, 2f);
			if (Master2D.ButtonWithSeparateClickArea("PAUSE_RESUME", "PAUSE_RESUME_SEL", translator.Translate("Resume"), buttonStyle, offset, keyboardHighlight == 0) || (select && keyboardHighlight == 0)) {
				sounds.Play(InterfaceSounds.Sound.Click);
				paused = false;
				sounds.Play(InterfaceSounds.Sound.Close);
			}
			if (Master2D.ButtonWithSeparateClickArea("PAUSE_HELP", "PAUSE_HELP_SEL", translator.Translate("Help"), buttonStyle, offset, keyboardHighlight == 1) || (select && keyboardHighlight == 1)) {
				SetHelpScreen(false);
			}
			if (Master2D.ButtonWithSeparateClickArea("PAUSE_MAINMENU", "PAUSE_MAINMENU_SEL", translator.Translate("MainMenu"), buttonStyle, offset, keyboardHighlight == 4) || (select && keyboardHighlight == 4)) {
				sounds.Play(InterfaceSounds.Sound.Click);
				sounds.Play(InterfaceSounds.Sound.Close);
				StartCoroutine("BackToMain");
			}
			if (Master2D.ButtonWithSeparateClickArea("PAUSE_AUDIO", "PAUSE_AUDIO_SEL", translator.TranslateReplace("Audio", audioText), buttonStyle, offset, keyboardHighlight == 3) || (select && keyboardHighlight == 3)) {
				GameSettings.ToggleAudio();
				sounds.Play(InterfaceSounds.Sound.Click);
			}
			select = false;
		}
	}

	/// <summary>
	/// Return to main menu.
	/// </summary>
	private IEnumerator BackToMain() {
		yield return GameSettings.CommitNull();
		paused = false;
		Utils.LoadScene("interface_main");
	}
}
