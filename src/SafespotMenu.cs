/*
 * Drives a tabbed in-game menu of SafespotPage objects drawn with immediate-mode GUI. Open
 * disables game controls, shows a link popup, opens tab 0 and fades the GUI tint in. Update then
 * routes keyboard or gamepad input between four focus areas (tabs, page content, previous/next
 * page buttons, close button) and forwards keys to the current page. OnGUI draws the frame, tabs,
 * page buttons, page indicators and an eased experience counter. Close closes the page, shows a
 * saved message, fades out, pops an unlink popup and only then gives controls back. The static
 * instance, stats and inventory set in Start are shared with the pages.
 */
using System.Collections;
using UnityEngine;

public class SafespotMenu : MonoBehaviour
{
	/// <summary>
	/// Focus selects which area directional and Jump input act on in Update.
	/// </summary>
	public enum Focus {Tabs, Content, NextPrev, Close}
	
	public Element2D element2D;
	
	/// <summary>
	/// Each entry supplies the page object plus the textures, text area and translation key used to
	/// draw its tab.
	/// </summary>
	public TabSetup[] tabPages;
	
	public Texture2D pageIndicatorOn;
	public Texture2D pageIndicatorOff;
	public bool wrapTabSwitching = true;
	public InterfaceSounds sounds;

	/// <summary>
	/// Seconds the "SavedLocation" text stays up after Close starts, before the fade-out.
	/// </summary>
	public float closeMessageTime = 1.4f;
	public float fadeTime = 0.15f;
	
	public Font titleAndTabFont;
	public Font contentFont;
	
	public float connectionPopupFadeTime = 0.15f;
	public float connectionPopupWaitTime = 1.2f;
	
	public GUIStyle textStyle = new GUIStyle( GUIStyle.none );
	public GUIStyle textStyleHover = new GUIStyle( GUIStyle.none );
	public GUIStyle textStyleDisabled = new GUIStyle( GUIStyle.none );
	public GUIStyle closeButtonStyle;
	public GUIStyle closeButtonStyleHighlighted;
	public GUIStyle deselectedTabStyle;
	public GUIStyle genericButtonStyle;
	public GUIStyle genericButtonStyleHighlighted;
	public GUIStyle genericButtonStyleDisabled;
	public GUIStyle prevButtonStyle;
	public GUIStyle prevButtonStyleHighlighted;
	public GUIStyle prevButtonStyleDisabled;
	public GUIStyle nextButtonStyle;
	public GUIStyle nextButtonStyleHighlighted;
	public GUIStyle nextButtonStyleDisabled;

	/// <summary>
	/// These are assigned in Start from the Player-tagged object and the first LanveTixInventory
	/// found, and pages can read them.
	/// </summary>
	public static CharacterStats stats;
	public static LanveTixInventory inventory;
	protected static SafespotMenu instance;
	public static SafespotMenu Instance
	{
		get
		{
			return instance;
		}
	}

	protected Translator translator;

	/// <summary>
	/// CurrentTab returns null when this index is out of range, but Update and OnGUI dereference it
	/// unchecked. The menu is therefore only opened when tabPages is non-empty.
	/// </summary>
	protected int currentTab;
	public SafespotPage CurrentTab
	{
		get
		{
			return currentTab >= 0 && currentTab < tabPages.Length ?
				tabPages[currentTab].pageObject : null;
		}
	}
	public enum Button {Prev, Next}
	
	/// <summary>
	/// open gates both Update and OnGUI. closing stops input handling and swaps the controls for
	/// the saved message.
	/// </summary>
	protected bool open;
	protected bool closing;
	
	protected float mouseMoveThreshold = 0.1f;
	
	/// <summary>
	/// This value eases toward the real total each frame so the displayed number counts up or down
	/// smoothly.
	/// </summary>
	protected float experiencePointsDisplay;
	
	/// <summary>
	/// Which page button is highlighted while focus is NextPrev.
	/// </summary>
	protected Button button;
	[HideInInspector]
	public Focus focus;
	
	/// <summary>
	/// Directional axes are ignored until this timer expires. It is started 0.2 s after opening, so
	/// input held from gameplay does not move focus at once.
	/// </summary>
	protected Timer inputStartTimer;

	/// <summary>
	/// The alpha of this tint is animated by Fade and applied to all menu drawing.
	/// </summary>
	protected Color guiTint;

	protected ManagedClip snd_purchase;

	public void PlayPurchaseSound()
	{
		snd_purchase.PlayOnce();
	}
	
	void Start()
	{
		instance = this;

		translator = Languages.GetTranslator("constructs");
		sounds.Initialize();

		// Start requires an object tagged Player with a CharacterStats component, otherwise
		// GetComponent is called on null.
		stats = GameObject.FindGameObjectWithTag("Player").
			GetComponent<CharacterStats>();
		inventory = GameObject.FindObjectOfType(
			typeof(LanveTixInventory)) as LanveTixInventory;

		open = false;
		closing = false;

		snd_purchase = ManagedAudio.GetClip("purchase");
	}

	/// <summary>
	/// Returns true if any SafespotMenu in the scene is open, scanning every instance rather than
	/// only the static one.
	/// </summary>
	public static bool AnyOpen()
	{
		SafespotMenu[] all = FindObjectsOfType(
			typeof(SafespotMenu)) as SafespotMenu[];

		foreach (SafespotMenu menu in all)
		{
			if (menu.open)
			{
				return true;
			}
		}

		return false;
	}

	public void Open()
	{
		StartCoroutine(OpenImpl());
	}

	protected IEnumerator OpenImpl()
	{
		if (tabPages.Length > 0)
		{
			// Controls are disabled before the popup, so the player cannot act while the link
			// message shows.
			ControlHandler.SetIngameControls(false);

			yield return Popup.Pop(
				translator.Translate("LinkToPlanet"),
				connectionPopupFadeTime, connectionPopupWaitTime);

			focus = Focus.Content;
			// viaKeyboard is true here, so SetTab skips SetFocus and the focus set just above is
			// kept.
			SetTab(0, true, true);
			open = true;
			closing = false;

			// The display starts at the current total, so the counter does not animate up from
			// zero.
			experiencePointsDisplay = stats.experience + GameSettings.GetTotalExperience();

			// Resetting the axes and arming the input delay stop a held direction from being read
			// as menu input on the first frames.
			Interface.ResetAxes();
			inputStartTimer = new Timer(0.2f);
			// The fade-in is not awaited, so input handling starts while the menu is still fading
			// in.
			StartCoroutine(Fade(true, fadeTime));
		}
	}

	public IEnumerator Close()
	{
		// Setting closing first makes OnGUI show only the saved message and Update stop handling
		// input. This also stops the close button and Cancel from starting Close again.
		closing = true;
		CurrentTab.Close();

		yield return new WaitForSeconds(closeMessageTime);
		yield return StartCoroutine(Fade(false, fadeTime));
		// open is cleared only after the fade-out completes, so the menu keeps drawing while it
		// fades.
		open = false;

		yield return Popup.Pop(
			translator.Translate("UnlinkFromPlanet"),
			connectionPopupFadeTime, connectionPopupWaitTime);

		// Controls come back only after the unlink popup finishes.
		ControlHandler.SetIngameControls(true);
	}

	public static int LevelNumberFromName()
	{
		// Reads the number at the end of the loaded scene's name. For "Level12", i steps from
		// index 6 ('2') to 5 ('1'), stops at 4 ('l'), and Substring(5) gives 12. With no trailing
		// digit it logs a warning and returns 0.
		string name = Application.loadedLevelName;

		int number = 0;

		int i = name.Length - 1;
		// The i > 0 test stops at index 0, so the first character is never taken as a digit: "123"
		// yields Substring(1), which is 23.
		while (i > 0 && char.IsNumber(name[i]))
		{
			--i;
		}

		if (i < name.Length - 1)
		{
			// Convert.ToInt32 throws an OverflowException if the trailing digits exceed the int
			// range.
			number = System.Convert.ToInt32(name.Substring(i + 1));
		}
		else
		{
			Debug.LogWarning("The level name " + name +
				" has no number at the end; level number set to " +
				number + ".");
		}

		return number;
	}

	/// <summary>
	/// Moves the highlight off a page button that is disabled: Prev on the first page becomes Next,
	/// and Next on the last page becomes Prev.
	/// </summary>
	void AdjustNextPrevHighlight()
	{
		switch (button)
		{
		case Button.Prev:
			if (CurrentTab.CurrentPage == 0)
			{
				button = Button.Next;
			}
			break;
		case Button.Next:
			if (CurrentTab.CurrentPage == CurrentTab.NumPages - 1)
			{
				button = Button.Prev;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Fades the page highlight in when focus enters Content from another area and fades it out
	/// whenever focus is currently Content. Calling this with Content while already in Content
	/// therefore hides the highlight.
	/// </summary>
	void SetFocus(Focus f)
	{
		switch (f)
		{
		case Focus.Content:
			if (focus != Focus.Content)
			{
				CurrentTab.Highlight.Show(false);
			}
			break;
		case Focus.NextPrev:
			// Entering NextPrev always starts on Prev, then shifts to Next if Prev is disabled.
			button = Button.Prev;
			AdjustNextPrevHighlight();
			break;
		}

		if (focus == Focus.Content)
		{
			CurrentTab.Highlight.Hide(false);
		}

		focus = f;
	}

	void SwitchTab(bool viaKeyboard, int delta, bool wrap)
	{
		// With wrapping, 3 tabs, current tab 0 and delta -1 gives -1, which becomes 2. Without
		// wrapping the result is clamped to 0 to Length-1.
		int newTab = currentTab + delta;

		if (wrap)
		{
			while (newTab < 0)
			{
				newTab += tabPages.Length;
			}
			while (newTab >= tabPages.Length)
			{
				newTab -= tabPages.Length;
			}
		}
		else
		{
			if (newTab < 0)
			{
				newTab = 0;
			}
			else if (newTab >= tabPages.Length)
			{
				newTab = tabPages.Length - 1;
			}
		}

		// The click sounds only on a real change, but SetTab still runs and reopens the same tab.
		if (newTab != currentTab)
		{
			sounds.Play(InterfaceSounds.Sound.Click);
		}

		SetTab(newTab, viaKeyboard, false);
	}

	/// <summary>
	/// Closes the old page, switches the index and opens the new page. tab is not range-checked.
	/// </summary>
	void SetTab(int tab, bool viaKeyboard, bool firstTime)
	{
		if (CurrentTab != null)
		{
			CurrentTab.Close();
		}

		currentTab = tab;

		// A mouse selection moves focus to Content, which fades the page highlight in.
		if (!viaKeyboard)
		{
			SetFocus(Focus.Content);
		}

		CurrentTab.Open(viaKeyboard, firstTime);
	}

	public void SetGUITint()
	{
		GUI.color = guiTint;
	}

	/// <summary>
	/// Uses whichever colour is more transparent, so a page's own fading cannot show brighter than
	/// the menu fade. For example, a tint alpha of 0.5 and a suggested alpha of 0.3 use the
	/// suggested colour.
	/// </summary>
	public void SetGUITint(Color suggested)
	{
		if (suggested.a < guiTint.a)
		{
			GUI.color = suggested;
		}
		else
		{
			GUI.color = guiTint;
		}
	}

	/// <summary>
	/// Animates only the tint alpha, following the timer's progress. The final assignment pins the
	/// exact end value once the timer stops.
	/// </summary>
	protected IEnumerator Fade(bool fadein, float fadeTime)
	{
		guiTint = Color.white;
		guiTint.a = fadein ? 0.0f : 1.0f;

		Timer t = new Timer(fadeTime);
		while (t)
		{
			guiTint.a = fadein ? t.progress : 1.0f - t.progress;
			yield return null;
		}

		guiTint.a = fadein ? 1.0f : 0.0f;
	}

	void OnGUI()
	{
		if (!open)
		{
			return;
		}

		GUI.color = guiTint;

		Master2D.Image("SAFESPOT_AREA");

		Master2D.TextWithDropShadow("SAFESPOT_TITLE",
			translator.Translate("SafespotMenu"),
			textStyle, Color.black);

		// While closing, only the saved-location message is drawn over the area, with no controls.
		if (!closing)
		{
			if (Master2D.DropShadowButton("SAFESPOT_CLOSE_BUTTON",
				translator.Translate("Close"),
				focus == Focus.Close ? closeButtonStyleHighlighted : closeButtonStyle))
			{
				sounds.Play(InterfaceSounds.Sound.Close);
				StartCoroutine(Close());
			}

			if (CurrentTab.NumPages > 1)
			{
				if (CurrentTab.CurrentPage > 0)
				{
					if (Master2D.DropShadowButton("SAFESPOT_PREV_BUTTON",
						translator.Translate("Previous"),
						focus == Focus.NextPrev && button == Button.Prev ?
						prevButtonStyleHighlighted : prevButtonStyle))
					{
						sounds.Play(InterfaceSounds.Sound.Click);
						CurrentTab.SetPage(CurrentTab.CurrentPage - 1, false);
					}
				}
				else
				{
					// The disabled style still draws the button on the first page. Its result is
					// ignored.
					Master2D.DropShadowButton("SAFESPOT_PREV_BUTTON",
						translator.Translate("Previous"), prevButtonStyleDisabled, true);
				}

				if (CurrentTab.CurrentPage < CurrentTab.NumPages - 1)
				{
					if (Master2D.DropShadowButton("SAFESPOT_NEXT_BUTTON",
						translator.Translate("Next"),
						focus == Focus.NextPrev && button == Button.Next ?
						nextButtonStyleHighlighted : nextButtonStyle))
					{
						sounds.Play(InterfaceSounds.Sound.Click);
						CurrentTab.SetPage(CurrentTab.CurrentPage + 1, false);
					}
				}
				else
				{
					Master2D.DropShadowButton("SAFESPOT_NEXT_BUTTON",
						translator.Translate("Next"), nextButtonStyleDisabled, true);
				}

				Rect indicatorRect = Master2D.Rectangle("SAFESPOT_PAGE_INDICATORS");
				// Indicators are one rect width w wide and 2w apart, and the row is centred on the
				// configured rect. For 3 pages starting at x, they sit at x-2w, x and x+2w.
				float pitch = indicatorRect.width * 2;
				indicatorRect.xMin -= indicatorRect.width * (CurrentTab.NumPages - 1);
				indicatorRect.xMax = indicatorRect.xMin + pitch * 0.5f;
				for (int i = 0; i < CurrentTab.NumPages; ++i)
				{
					GUI.DrawTexture(
						indicatorRect,
						i == CurrentTab.CurrentPage ?
						pageIndicatorOn : pageIndicatorOff);
					indicatorRect.xMin += pitch;
					indicatorRect.xMax += pitch;
				}
			}

			GUI.DrawTexture(
				Master2D.Rectangle("SAFESPOT_TAB_AREA"),
				tabPages[currentTab].areaTexture);

			if (focus == Focus.Tabs)
			{
				// Draws the selection texture at its own size, centred in the current tab's text
				// area.
				GUI.DrawTexture(
					TweakRect(tabPages[currentTab].textArea.rect,
						tabPages[currentTab].selectionTexture, 0.5f),
					tabPages[currentTab].selectionTexture);
			}

			// Tabs are drawn from last to first, so lower-index tabs are painted over higher ones
			// where they overlap.
			for (int i = tabPages.Length - 1; i >= 0; --i)
			{
				if (i == currentTab)
				{
					Master2D.TextWithDropShadow(
						tabPages[i].textArea.identifier,
						translator.Translate(tabPages[i].textID),
						textStyle, Color.black);
				}
				else
				{
					// One shared style is reused for every deselected tab, so its background is
					// replaced with each tab's own image just before drawing that tab.
					deselectedTabStyle.normal.background =
						(Texture2D) tabPages[i].textArea.content.image;
					if (Master2D.DropShadowButton(
						tabPages[i].textArea.identifier,
						translator.Translate(tabPages[i].textID),
						deselectedTabStyle))
					{
						sounds.Play(InterfaceSounds.Sound.Click);
						SetTab(i, false, false);
					}
				}
			}

			CurrentTab.DrawContent();

			// textStyle is shared with the other labels, so its alignment is changed only for the
			// experience text and restored afterwards.
			TextAnchor tempAnchor = textStyle.alignment;
			textStyle.alignment = TextAnchor.MiddleRight;

			Master2D.TextWithDropShadow(
				"SAFESPOT_EXPERIENCE_POINTS",
				translator.TranslateReplace(
				"ExperiencePoints",
				new string[] {
					Mathf.FloorToInt(experiencePointsDisplay).ToString()
				}),
				textStyle, Color.black);

			textStyle.alignment = tempAnchor;
		}
		else
		{
			Master2D.TextWithDropShadow(
				"SAFESPOT_AREA",
				translator.Translate("SavedLocation"),
				textStyle, Color.black);
		}

		// Resetting the colour keeps later OnGUI drawing untinted.
		GUI.color = Color.white;
	}

	void Update()
	{
		if (!open)
		{
			return;
		}

		if (!closing)
		{

			// The display moves a quarter of the remaining gap each frame. From 100 toward 200 it
			// reads 125, then 143.75, and so on.
			experiencePointsDisplay +=
				((stats.experience + GameSettings.GetTotalExperience())
				- experiencePointsDisplay) * 0.25f;

			// The highlight must be advanced every frame for its movement and fade animations to
			// progress.
			CurrentTab.highlight.UpdateAll();

			int horiz = 0;
			int vert = 0;
			if (inputStartTimer.expired)
			{
				horiz = Interface.GetAxis(Interface.Axis.Horizontal);
				vert = Interface.GetAxis(Interface.Axis.Vertical);
			}

			// Any mouse movement hands control to the mouse: focus goes to Content and the
			// keyboard highlight fades out.
			if (Interface.GetAxis(Interface.Axis.MouseX) != 0 ||
				Interface.GetAxis(Interface.Axis.MouseY) != 0)
			{
				SetFocus(Focus.Content);
				CurrentTab.highlight.Hide(false);
			}

			if (Input.GetButtonDown("Switch"))
			{
				SetFocus(Focus.Content);
				// Holding left Shift reverses the tab cycling direction.
				SwitchTab(true, Input.GetKey(KeyCode.LeftShift) ? -1 : 1, wrapTabSwitching);
			}

			// The page gets Escape first. The menu closes only when HandleKey returns false.
			if (Input.GetButtonDown("Cancel") &&
				!CurrentTab.HandleKey(KeyCode.Escape))
			{
				StartCoroutine(Close());
				sounds.Play(InterfaceSounds.Sound.Close);
			}

			switch (focus)
			{
			case Focus.Tabs:
				if (vert < 0 ||
					Input.GetButtonDown("Jump"))
				{
					sounds.Play(InterfaceSounds.Sound.MoveFocus);
					SetFocus(Focus.Content);
				}
				else
				{
					if (horiz < 0)
					{
						SwitchTab(true, -1, wrapTabSwitching);
					}
					if (horiz > 0)
					{
						SwitchTab(true, 1, wrapTabSwitching);
					}
				}
				break;
			case Focus.Content:
				// Pages can keep vertical input to themselves by returning false from
				// AllowMoveFocusFromContent.
				if (CurrentTab.AllowMoveFocusFromContent)
				{
					if (vert > 0)
					{
						// Up or down is used inside the page while the page accepts that key.
						// Otherwise focus leaves the content: up goes to the tabs, and down goes
						// to the page buttons or the close button.
						if (CurrentTab.CanUseKey(KeyCode.UpArrow))
						{
							CurrentTab.HandleKey(KeyCode.UpArrow);
						}
						else
						{
							SetFocus(Focus.Tabs);
							sounds.Play(InterfaceSounds.Sound.MoveFocus);
						}
					}
					if (vert < 0)
					{
						if (CurrentTab.CanUseKey(KeyCode.DownArrow))
						{
							CurrentTab.HandleKey(KeyCode.DownArrow);
						}
						else
						{
							SetFocus(CurrentTab.NumPages > 1 ?
								Focus.NextPrev : Focus.Close);
							sounds.Play(InterfaceSounds.Sound.MoveFocus);
						}
					}
				}
				if (horiz < 0)
				{
					CurrentTab.HandleKey(KeyCode.LeftArrow);
				}
				else if (horiz > 0)
				{
					CurrentTab.HandleKey(KeyCode.RightArrow);
				}
				else
				{
					// KeyCode.None is passed on frames with no horizontal input, so the page
					// receives a HandleKey call every frame while content has focus.
					CurrentTab.HandleKey(KeyCode.None);
				}
				break;
			case Focus.NextPrev:
				if (vert > 0)
				{
					SetFocus(Focus.Content);
					sounds.Play(InterfaceSounds.Sound.MoveFocus);
				}
				if (vert < 0)
				{
					SetFocus(Focus.Close);
					sounds.Play(InterfaceSounds.Sound.MoveFocus);
				}
				// Left and right only move to a page button that is enabled on the current page.
				if (horiz < 0 && CurrentTab.CurrentPage > 0)
				{
					if (button != Button.Prev)
					{
						sounds.Play(InterfaceSounds.Sound.MoveFocus);
					}
					button = Button.Prev;
				}
				if (horiz > 0 &&
					CurrentTab.CurrentPage < CurrentTab.NumPages - 1)
				{
					if (button != Button.Next)
					{
						sounds.Play(InterfaceSounds.Sound.MoveFocus);
					}
					button = Button.Next;
				}
				if (Input.GetButtonDown("Jump"))
				{
					switch (button)
					{
					case Button.Prev:
						// The page decides how to change pages. The highlight is re-checked
						// afterwards because the new page may be at an end.
						CurrentTab.OnPrevious(false);
						break;
					case Button.Next:
						CurrentTab.OnNext(false);
						break;
					default:
						break;
					}
					sounds.Play(InterfaceSounds.Sound.Click);
					AdjustNextPrevHighlight();
				}
				break;
			case Focus.Close:
				if (vert > 0)
				{
					// Going up from Close skips the page buttons when there is only one page.
					SetFocus(CurrentTab.NumPages > 1 ?
						Focus.NextPrev : Focus.Content);
					sounds.Play(InterfaceSounds.Sound.MoveFocus);
				}
				else if (Input.GetButtonDown("Jump"))
				{
					StartCoroutine(Close());
					sounds.Play(InterfaceSounds.Sound.Close);
				}
				break;
			default:
				break;
			}

			// The page's own update runs after all menu input for the frame has been handled.
			CurrentTab.PerformUpdate();
		}
	}

	/// <summary>
	/// Scales a rect about its centre. A width of 100 with hScale 0.5 moves x by 25 and sets the
	/// width to 50.
	/// </summary>
	public static Rect TweakRect(Rect r, float hScale, float vScale)
	{
		r.x += r.width * (1 - hScale) * 0.5f;
		r.width *= hScale;
		r.y += r.height * (1 - vScale) * 0.5f;
		r.height *= vScale;
		return r;
	}

	/// <summary>
	/// Scales the height about the centre, then sets the width to height times ratio, centred
	/// horizontally. Height 40, vScale 0.5 and ratio 2 give a height of 20 and a width of 40.
	/// </summary>
	public static Rect TweakRectProportionalVertical(Rect r, float vScale, float ratio)
	{
		r.y += r.height * (1 - vScale) * 0.5f;
		r.height *= vScale;
		r.x += (r.width - r.height * ratio) * 0.5f;
		r.width = r.height * ratio;
		return r;
	}

	/// <summary>
	/// Resizes the rect to the texture's size. A shift factor of 0 aligns it to the left or top
	/// edge, 0.5 centres it, and 1 aligns it to the right or bottom.
	/// </summary>
	public static Rect TweakRect(Rect r, Texture2D image, float horizontalShiftFactor, float verticalShiftFactor)
	{
		r.x += (r.width - image.width) * horizontalShiftFactor;
		r.y += (r.height - image.height) * verticalShiftFactor;
		r.width = image.width;
		r.height = image.height;
		return r;
	}

	public static Rect TweakRect(Rect r, Texture2D image, float horizontalShiftFactor)
	{
		return TweakRect(r, image, horizontalShiftFactor, 0.5f);
	}
}
