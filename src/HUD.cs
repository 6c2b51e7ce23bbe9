/*
 * Draws the in-game overlay on each GUI pass: the energy bar and portrait, one of a timer, orb or
 * boss-health bar, the item and construct cooldown slots, and a fading warning message. While
 * showVictory is set, it draws the victory screen and its three buttons instead. Start keeps the
 * component disabled until the translator is ready, then finds the player's components and builds
 * the text groups. Update eases the XP counter and latches the select input that OnGUI reads.
 * Coroutines run the fades and the blink by writing fields such as alpha, messageAlpha, flicker
 * and the intro text alpha, and OnGUI reads those fields when drawing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// In-game heads-up display, including the victory screen.
/// </summary>
public class HUD : MonoBehaviour {
	// Styles
	public GUIStyle scrollStyle;
	public GUIStyle victoryTextStyle;
	public GUIStyle victoryXPStyle;
	public GUIStyle victoryUnlockStyle;
	public GUIStyle buttonStyle;

	// Player components
	private CharacterStats stats;
	private LanveTixInventory inventory;

	// Slot textures
	public Texture2D bgRed;
	public Texture2D constructCooler;
	public Texture2D constructCoolerOverheated;
	public Texture2D itemCooler;

	public bool openVictoryScreen;
	/// <summary>
	/// The XP value actually shown, eased each frame toward stats.experience plus the total
	/// experience, so gains count up rather than jump.
	/// </summary>
	protected float xpDisplay;

	// Warning message
	private float messageAlpha;
	public GUIStyle messageStyle;

	// What to show
	public bool showDespero;
	public bool showVictory;
	/// <summary>
	/// Hides the XP icon and XP text together.
	/// </summary>
	public bool showMinimum;
	private DesperoHostile hostile;

	// Text groups
	private GUITextGroup item;
	private GUITextGroup construct;
	private GUITextGroup mapCoords;
	private GUITextGroup xpIcon;
	private GUITextGroup desperoText;
	private GUITextGroup lanveTix;
	private GUITextGroup timerText;
	private GUITextGroup introText;
	private GUITextGroup xp;

	[HideInInspector]
	public Texture2D mugShot;
	private Translator translator;
	public GUIText victory;
	public InterfaceSounds sounds;
	public bool lastMission;
	public MissionStateTimer timer;
	[HideInInspector]
	public bool desperoActive;

	/// <summary>
	/// Set by Update when Jump or Fire1 is released, read by the victory screen to activate the
	/// highlighted button, and cleared there after use.
	/// </summary>
	private bool select;
	/// <summary>
	/// Guards Flicker, so a Blink call made while one is already blinking ends at once instead of
	/// running a second overlapping blink.
	/// </summary>
	private bool running;
	private float _displayTime;
	private float _fadeTime;
	private bool fadeOutMessage;
	/// <summary>
	/// Set by the Play Next Mission button; VictoryScreenImpl waits for it to end the victory
	/// screen.
	/// </summary>
	private bool cont;
	/// <summary>
	/// Last input state seen by GetKeyboardInput, so holding a direction counts as one press only.
	/// </summary>
	private static int scrollDir;
	private Vector2 mousePos;
	/// <summary>
	/// Construct seen on the previous repaint; when it changes, the cooler bar jumps to the new
	/// construct's cooldown instead of easing from the old one's.
	/// </summary>
	private LanveTixConstruct lastConstruct;
	private float currentConstructFrac;
	private float currentItemFrac;
	public bool showOrbs = true;
	public bool showItems = true;
	private string message = string.Empty;
	private Color messageColor = Color.white;
	/// <summary>
	/// Alpha of the overheated cooler overlay, switched between 1 and 0.5 by Flicker.
	/// </summary>
	private float flicker = 0.5f;
	/// <summary>
	/// Alpha of the mission timer bar and text, lowered to 0 by FadeOutImpl.
	/// </summary>
	private float alpha = 1f;
	/// <summary>
	/// -1 means mouse mode with nothing highlighted; 0, 1 and 2 highlight Character Selection, Main
	/// Menu and Play Next Mission.
	/// </summary>
	private int keyboardHighlight = -1;

	public static HUD instance = null;

	/// <summary>
	/// Initialize once the translator is ready.
	/// </summary>
	private IEnumerator Start() {
		sounds.Initialize();
		instance = this;
		// Disabling stops Update and OnGUI from running on null stats and translator while the
		// translator loads.
		enabled = false;
		translator = Languages.GetTranslator("interface");
		yield return Languages.WaitForTranslator();
		enabled = true;

		currentItemFrac = 0f;
		GameObject player = GameObject.FindWithTag("Player");
		stats = player.GetComponentInChildren<CharacterStats>();
		inventory = player.GetComponentInChildren<LanveTixInventory>();
		// Starts the counter at its target so it does not roll up from zero when the level loads.
		xpDisplay = stats.experience + GameSettings.GetTotalExperience();

		xp = new GUITextGroup("XPText");
		item = new GUITextGroup("ItemText");
		construct = new GUITextGroup("ConstructText");
		mapCoords = new GUITextGroup("MapCoordsText");
		xpIcon = new GUITextGroup("XP");
		lanveTix = new GUITextGroup("GLText");
		timerText = new GUITextGroup("TimerText");
		introText = new GUITextGroup("IntroText");

		xp.text = translator.Translate("XP");
		item.text = translator.Translate("Item");
		construct.text = translator.Translate("Construct");
		lanveTix.text = translator.Translate("LanveTix");
		mapCoords.text = translator.Translate("MapCoords");
		victory.text = translator.Translate("MissionCompleted");
		timerText.text = translator.Translate("TimeRemaining");
		timerText.enabled = false;
		introText.text = string.Empty;

		GameObject desperoObject = GameObject.FindWithTag("DesperoText");
		// The Despero text group is created only if a tagged object exists, which is why later
		// code checks desperoText for null.
		desperoText = desperoObject != null ? new GUITextGroup("DesperoText") : null;
		if (desperoText != null) {
			desperoText.text = translator.Translate("Despero");
		}
		// May be null, in which case the boss frame is drawn without its fill bar.
		hostile = (DesperoHostile)FindObjectOfType(typeof(DesperoHostile));
	}

	/// <summary>
	/// Update the experience counter and input.
	/// </summary>
	private void Update() {
		// Closes 5 × deltaTime of the remaining gap each frame. For example, with a target of
		// 1000, a display of 900 and a deltaTime of 0.02, the display becomes 900 + 100 × 0.1 =
		// 910.
		xpDisplay += (stats.experience + GameSettings.GetTotalExperience() - xpDisplay) * 5f * Time.deltaTime;
		select = Input.GetButtonUp("Jump") || Input.GetButtonUp("Fire1");
	}

	/// <summary>
	/// Show a cooldown warning.
	/// </summary>
	/// <param name="s">Warning text.</param>
	public void CooldownWarning(string s) {
		SetMessage(s, Color.red);
	}

	/// <summary>
	/// Display an intro text for a while.
	/// </summary>
	/// <param name="intromsg">Text to display.</param>
	/// <param name="displayTime">Time the text stays fully visible.</param>
	/// <param name="fadeTime">Fade time, both ways.</param>
	public void SetIntroText(string intromsg, float displayTime, float fadeTime) {
		_displayTime = displayTime;
		_fadeTime = fadeTime;
		// Started by name so that FadeIntroText can stop it by name. The shared _displayTime and
		// _fadeTime fields also affect fades that are already running.
		StartCoroutine("SetIntroTextImpl", intromsg);
	}

	/// <summary>
	/// Fade the intro text in or out.
	/// </summary>
	/// <param name="fadein">If set to <c>true</c> fade in; otherwise fade out.</param>
	public void FadeIntroText(bool fadein) {
		// Stopping the timed sequence keeps it from fading the text out and clearing it later.
		StopCoroutine("SetIntroTextImpl");
		StartCoroutine("FadeIntroTextImpl", fadein);
	}

	private IEnumerator SetIntroTextImpl(string intromsg) {
		introText.text = intromsg;
		yield return StartCoroutine("FadeIntroTextImpl", true);
		yield return new WaitForSeconds(_displayTime);
		yield return StartCoroutine("FadeIntroTextImpl", false);
		introText.text = string.Empty;
	}

	private IEnumerator FadeIntroTextImpl(bool fadein) {
		// Snaps to fully hidden or fully visible before fading, whatever the current alpha is.
		float textAlpha = fadein ? 0f : 1f;
		introText.alpha = textAlpha;
		Timer fadeTimer = new Timer(_fadeTime);
		while (fadeTimer) {
			textAlpha = fadein ? fadeTimer.progress : 1f - fadeTimer.progress;
			introText.alpha = textAlpha;
			yield return null;
		}
	}

	/// <summary>
	/// Make the construct slot blink.
	/// </summary>
	/// <returns>The running blink coroutine.</returns>
	public Coroutine Blink() {
		// Six cycles of 0.075 s bright and 0.075 s dim give about 0.9 s of blinking.
		return StartCoroutine(Flicker(0.075f, 6));
	}

	private IEnumerator Flicker(float freq, int times) {
		if (running) {
			yield break;
		}
		running = true;
		for (int i = 0; i < times; i++) {
			flicker = 1f;
			yield return new WaitForSeconds(freq);
			flicker = 0.5f;
			yield return new WaitForSeconds(freq);
		}
		running = false;
	}

	/// <summary>
	/// Show a message until it is removed.
	/// </summary>
	/// <param name="name">Message text.</param>
	/// <param name="c">Message color.</param>
	/// <returns>The running fade coroutine.</returns>
	public Coroutine SetMessage(string name, Color c) {
		fadeOutMessage = false;
		message = name;
		messageColor = c;
		// Restarts the fade. The fade-in begins from the current messageAlpha, so replacing a
		// visible message causes no flash.
		StopCoroutine("FadeName");
		return StartCoroutine("FadeName");
	}

	/// <summary>
	/// Fade out the current message.
	/// </summary>
	public void RemoveMessage() {
		// Only raises a flag. FadeName starts its 0.5 s fade-out once its fade-in is done and it
		// is polling this flag.
		fadeOutMessage = true;
	}

	private IEnumerator FadeName() {
		// Fades in from wherever the alpha is. For example, from 0.4 at half progress the alpha is
		// 0.4 + 0.6 × 0.5 = 0.7.
		float start = messageAlpha;
		Timer fadeTimer = new Timer(0.1f);
		while (fadeTimer) {
			messageAlpha = Mathf.Lerp(start, 1f, fadeTimer.progress);
			yield return null;
		}
		messageAlpha = 1f;
		// The message holds at full alpha until RemoveMessage is called.
		while (!fadeOutMessage) {
			yield return null;
		}
		fadeTimer = new Timer(0.5f);
		while (fadeTimer) {
			messageAlpha = Mathf.Lerp(1f, 0f, fadeTimer.progress);
			yield return null;
		}
		messageAlpha = 0f;
	}

	/// <summary>
	/// Show the victory screen until the player continues.
	/// </summary>
	/// <returns>The running victory screen coroutine.</returns>
	public Coroutine VictoryScreen() {
		return StartCoroutine("VictoryScreenImpl");
	}

	private IEnumerator VictoryScreenImpl() {
		showVictory = true;
		while (!cont) {
			yield return null;
		}
		showVictory = false;
	}

	/// <summary>
	/// Gets whether a keyboard direction was newly pressed.
	/// </summary>
	/// <returns>1 when a direction was just pressed; otherwise 0.</returns>
	public static int GetKeyboardInput() {
		int result = 0;
		// Any nonzero sum counts as a press. Up (+1 vertical) with left (−1 horizontal) sums to
		// zero and counts as no input.
		float dir = -Input.GetAxisRaw("Vertical") - Input.GetAxisRaw("Horizontal");
		if (dir != 0f) {
			result = 1;
		}
		// Returns 1 only on the frame the input goes from none to some. A release updates
		// scrollDir but returns 0.
		if (result != scrollDir) {
			scrollDir = result;
			return result;
		}
		return 0;
	}

	/// <summary>
	/// Fade out the mission timer.
	/// </summary>
	/// <param name="duration">Fade time.</param>
	/// <returns>The running fade coroutine.</returns>
	public Coroutine FadeOutTimer(float duration) {
		return StartCoroutine(FadeOutImpl(duration));
	}

	private IEnumerator FadeOutImpl(float duration) {
		Timer t = new Timer(duration);
		while (t) {
			// Alpha goes from 1 to 0 over the duration; OnGUI applies it to the timer bar and
			// timer text.
			alpha = Mathf.Lerp(1f, 0f, t.progress);
			yield return null;
		}
		alpha = 0f;
	}

	/// <summary>
	/// Render the HUD or the victory screen.
	/// </summary>
	private void OnGUI() {
		victory.enabled = showVictory;
		if (showVictory) {
			int change = GetKeyboardInput();
			if (change != 0) {
				// The first press highlights 0, and later presses cycle 0, 1, 2, 0, that is
				// Character Selection, Main Menu, Play Next Mission.
				keyboardHighlight = keyboardHighlight >= 0 ? (keyboardHighlight + 1) % 3 : 0;
			}
			// Horizontal mouse movement of more than half a pixel returns to mouse mode and drops
			// the keyboard highlight.
			if (Mathf.Abs(Event.current.mousePosition.x - mousePos.x) > 0.5f) {
				mousePos.x = Event.current.mousePosition.x;
				keyboardHighlight = -1;
			}

			mapCoords.enabled = false;
			xpIcon.enabled = false;
			xp.enabled = false;
			item.enabled = false;
			construct.enabled = false;
			lanveTix.enabled = false;
			if (desperoText != null) {
				desperoText.enabled = false;
			}

			Master2D.Image("VICTORY");
			GUI.Label(Master2D.Rectangle("VICTORY_TEXT"), translator.Translate("ExperienceCollected"), victoryTextStyle);
			Master2D.TextWithDropShadow("VICTORY_XP_TEXT", stats.tempExperience.ToString("F0"), victoryXPStyle, Color.black, new Vector2(2f, 2f));
			Vector2 offset = new Vector2(1f, 2f);

			// Greys out the first two buttons on the last mission. The inner lastMission checks
			// are still needed because keyboard select bypasses GUI.enabled.
			GUI.enabled = !lastMission;
			if (Master2D.ButtonWithSeparateClickArea("VICTORY_SELECT", "VICTORY_SELECT", translator.Translate("CharSelection"), buttonStyle, offset, keyboardHighlight == 0) || (select && keyboardHighlight == 0)) {
				if (!lastMission) {
					sounds.Play(InterfaceSounds.Sound.Click);
					enabled = false;
					// The next level is derived from the current scene's name and stored for the
					// character select screen.
					CharacterSelectionScreen.nextScene = GameSettings.GetNextLevel(Application.loadedLevelName);
					Utils.LoadScene("interface_character_select");
				}
			}
			if (Master2D.ButtonWithSeparateClickArea("VICTORY_PLAY", "VICTORY_PLAY", translator.Translate("PlayNextMission"), buttonStyle, offset, keyboardHighlight == 2) || (select && keyboardHighlight == 2)) {
				if (!lastMission) {
					enabled = false;
					sounds.Play(InterfaceSounds.Sound.Click);
					// Ends VictoryScreenImpl so the caller of VictoryScreen resumes, while enabled
					// = false stops further HUD drawing.
					cont = true;
				}
			}
			GUI.enabled = true;
			if (Master2D.ButtonWithSeparateClickArea("VICTORY_NEXT", "VICTORY_NEXT", translator.Translate("MainMenu"), buttonStyle, offset, keyboardHighlight == 1) || (select && keyboardHighlight == 1)) {
				enabled = false;
				sounds.Play(InterfaceSounds.Sound.Click);
				StartLevelLoader.setVictory = openVictoryScreen;
				Utils.LoadScene("interface_main");
			}
			// Clears the latch so one release cannot trigger buttons on several GUI events within
			// the same frame.
			select = false;

			if (GameSettings.unlockedBonus && Master2D.HasElement2D("VICTORY_UNLOCKMESSAGE")) {
				Master2D.TextWithDropShadow("VICTORY_UNLOCKMESSAGE", translator.Translate("UnlockedBonus"), victoryUnlockStyle, Color.black, new Vector2(2f, 2f));
			}
			return;
		}

		// PauseScreen turns in-game controls off while paused, so the HUD is hidden during the
		// pause screen.
		if (!ControlHandler.IngameControl) {
			return;
		}

		// Help button
		Master2D.Image("QUESTIONMARK");
		// Handled on non-Repaint events, since clicks arrive in mouse events and not in Repaint.
		if (Event.current.type != EventType.Repaint && GUI.Button(Master2D.Rectangle("QUESTIONMARK"), string.Empty, GUIStyle.none)) {
			((PauseScreen)FindObjectOfType(typeof(PauseScreen))).SetHelpScreen(true);
		}
		// Everything below draws only on Repaint, so the deltaTime-based easing advances once per
		// frame and not once per GUI event.
		if (Event.current.type != EventType.Repaint) {
			return;
		}

		// Energy and portrait
		lanveTix.enabled = true;
		xp.text = xpDisplay.ToString("F0");
		Master2D.Image("ENERGY");
		Utils.SimpleStatBar(Master2D.Rectangle("ENERGY BAR"), Master2D.Content("ENERGY BAR").image, stats.energyPercent, DrainDirection.left);
		GUI.DrawTexture(Master2D.Rectangle("PORTRAIT"), mugShot);

		mapCoords.enabled = showOrbs && !showDespero;
		xpIcon.enabled = !showDespero && !showMinimum;
		xp.enabled = !showDespero && !showMinimum;
		if (desperoText != null) {
			desperoText.enabled = showDespero && desperoActive;
		}

		// Timer, orbs or boss health
		timerText.enabled = timer != null;
		// Only one bar is drawn here, chosen in priority order: the mission timer, then orbs, then
		// boss health.
		if (timer != null) {
			Color timerColor = new Color(1f, 1f, 1f, alpha);
			timerText.alpha = alpha;
			GUI.color = timerColor;
			Master2D.Image("MAPCOORDS");
			// 1 − progress makes the bar drain as mission time runs out.
			Utils.SimpleStatBar(Master2D.Rectangle("TIMER_BAR"), Master2D.Content("TIMER_BAR").image, 1f - timer.timer.progress, DrainDirection.left);
			GUI.color = new Color(1f, 1f, 1f, alpha);
		}
		else if (showOrbs && !showDespero) {
			Master2D.Image("MAPCOORDS");
			Utils.SimpleStatBar(Master2D.Rectangle("MAPCOORDS_BAR"), Master2D.Content("MAPCOORDS_BAR").image, stats.orbPercentage, DrainDirection.left);
		}
		else if (showDespero && desperoActive) {
			Master2D.Image("DESPERO");
			if (hostile != null) {
				Utils.SimpleStatBar(Master2D.Rectangle("DESPERO_FILLER"), Master2D.Content("DESPERO_FILLER").image, hostile.hitpointPercentage, DrainDirection.left);
			}
		}

		// Item and construct slots
		item.enabled = showItems;
		construct.enabled = showItems;
		if (!showItems) {
			return;
		}

		// Resets the eased fraction when the active construct changes.
		if (inventory != null && inventory.activeConstruct != lastConstruct) {
			lastConstruct = inventory.activeConstruct;
			currentConstructFrac = inventory.constructCooldownPercentage;
		}
		if (inventory != null && inventory.activeConstruct != null) {
			float cooldown = inventory.constructCooldownPercentage;
			Rect slot = Master2D.Rectangle("CONSTRUCT_SLOT");
			// While firing is blocked, the slot shows a red background and a flickering overlay
			// eased toward the wait percentage.
			if (!inventory.canFire) {
				GUI.DrawTexture(slot, bgRed);
				GUI.DrawTexture(slot, inventory.activeConstruct.icon);
				GUI.color = new Color(1f, 1f, 1f, flicker);
				currentConstructFrac = Mathf.Lerp(currentConstructFrac, inventory.constructCooldownWaitPercentage, Time.deltaTime * 5f);
				Utils.SimpleStatBar(slot, constructCoolerOverheated, currentConstructFrac, DrainDirection.down);
			}
			else {
				Master2D.Image("CONSTRUCT_SLOT");
				GUI.DrawTexture(slot, inventory.activeConstruct.icon);
				GUI.color = new Color(1f, 1f, 1f, 0.5f);
				// Eases the cooler bar toward the cooldown fraction at the same 5 × deltaTime rate
				// as the XP counter.
				currentConstructFrac = Mathf.Lerp(currentConstructFrac, cooldown, Time.deltaTime * 5f);
				Utils.SimpleStatBar(slot, constructCooler, currentConstructFrac, DrainDirection.down);
			}
			GUI.color = Color.white;
		}
		if (inventory != null) {
			Master2D.Image("ITEM_SLOT");
			Rect slot = Master2D.Rectangle("ITEM_SLOT");
			if (inventory.currentItemIcon != null) {
				GUI.DrawTexture(slot, inventory.currentItemIcon);
			}
			GUI.color = new Color(1f, 1f, 1f, 0.5f);
			float remaining = inventory.currentItemRemaining;
			// Eases the item bar toward the remaining amount so that it drains smoothly.
			currentItemFrac = Mathf.Lerp(currentItemFrac, remaining, Time.deltaTime * 5f);
			Utils.SimpleStatBar(slot, itemCooler, currentItemFrac, DrainDirection.down);
			GUI.color = Color.white;
		}

		// Warning message
		if (messageAlpha > 0f) {
			messageColor.a = messageAlpha;
			GUI.color = messageColor;
			GUI.Label(Master2D.Rectangle("WARNING TEXT"), message, messageStyle);
		}
	}
}
