/*
 * Runs a paged shop of constructs bought with experience, with a Yes/No confirmation before each
 * purchase. SetupConstructs flattens the available constructs into pages. SetPage picks a page and
 * rebuilds the keyboard highlight to that page's row count, and DrawContent draws either the
 * current page or the confirmation dialog. Mouse clicks and keyboard input set confirmPurchase to
 * a row index; confirming calls MakePurchase, which passes the construct to
 * constructs.BuyConstruct and deducts its cost. A row is locked when the current level is below
 * the construct's level, and disabled when its price is more than the available experience.
 */
using UnityEngine;

public class ConstructMenu : SafespotPage
{
	public enum Button
	{
		Yes,
		No
	}
	
	protected Translator translator;
	public AvailableConstructs constructs;
	public Texture2D unavailableIcon;
	public Texture2D ownedIcon;

	/// <summary>
	/// Index on the current page of the construct awaiting confirmation, or -1 when no dialog is
	/// open; an open dialog replaces the list in DrawContent and blocks moving focus away.
	/// </summary>
	protected int confirmPurchase;

	protected Vector3 mousePos;
	/// <summary>
	/// The dialog answer the keyboard currently points at.
	/// </summary>
	protected Button button;
	protected LanveTixConstruct[][] constructData;
	protected int itemsPerPage = 3, currentLevel;

    public Texture2D highlightNormalTex;

	public override void Open(bool openedWithKeyboard, bool firstTime)
    {
        // Any pending dialog is dropped each time the page opens.
        confirmPurchase = -1;
        if (firstTime)
        {
            // Pages and the highlight are built only on the first opening; SetPage creates the
            // highlight that SetSelection needs.
            SetupConstructs();
			SetPage(0, true);
			highlight.SetSelection(0, true);
        }

		if (openedWithKeyboard && SafespotMenu.Instance.focus == SafespotMenu.Focus.Content)
			highlight.Show();
		else
			highlight.Hide();

        // ConstructUnavailable compares this level against each construct's level.
        currentLevel = SafespotMenu.LevelNumberFromName();
    }

	#region Purchasing Constructs
	/// <summary>
	/// Performs no checks itself; callers first test CanBuyConstruct or the row's for-sale state.
	/// </summary>
	private void MakePurchase(int constructIndex)
	{
		constructs.BuyConstruct(constructData[currentPage][constructIndex]);
		GameSettings.DeductExperience(SafespotMenu.stats, constructData[currentPage][constructIndex].experienceCost);
		SafespotMenu.Instance.PlayPurchaseSound();
	}
	#endregion

	#region Navigation
    public override void SetPage(int page, bool viaKeyboard)
	{
        // Clamping keeps OnNext and OnPrevious in range: page -1 becomes 0, and a page past the
        // end becomes the last page.
        page = Mathf.Clamp(page, 0, numPages - 1);
        currentPage = page;

        // Visibility is read before the rebuild; when no highlight exists yet, the keyboard flag
        // is used instead.
        bool oldVisible = highlight == null ? viaKeyboard : highlight.Visible;

		// A full rebuild is needed because the last page can hold fewer rows than the others.
		SetupHighlights(true);

		if (!oldVisible)
			highlight.Hide();

		if (viaKeyboard)
			highlight.Show(false);
		else
			highlight.Hide(false);

		confirmPurchase = -1;
	}

	public override void PerformUpdate()
	{
		if (highlight.RectZeroChanged(Master2D.RectangleRow("CONSTRUCTS_TABLE", 0)))
			SetupHighlights(false);
	}
	#endregion

	#region Highlight
	private void SetupHighlights(bool forceFullRefresh)
	{
		if (highlight == null || forceFullRefresh)
		{
			// One rectangle for each row that fits the table and holds a construct, so a last page
			// holding one construct in a 3-row table gets 1.
			Rect[] rects = new Rect[Mathf.Min(Master2D.GetElement2D("CONSTRUCTS_TABLE").tableSettings.rows, constructData[currentPage].Length)];
			for (int i = 0; i < rects.Length; i++)
				rects[i] = SafespotMenu.TweakRect(Master2D.RectangleRow("CONSTRUCTS_TABLE", i), highlightNormalTex, 0.5f);
			
			highlight = new SmoothSelectionRect(rects, true);
		}
		else
		{
			// Without a forced rebuild, only the positions of the existing rectangles are
			// refreshed.
			Rect[] rects = highlight.Rects;
			for (int i = 0; i < rects.Length; i++)
				rects[i] = SafespotMenu.TweakRect(Master2D.RectangleRow("CONSTRUCTS_TABLE", i), highlightNormalTex, 0.5f);
		}
	}
	#endregion

	#region Construct Setup
	/// <summary>
	/// Copies the nested construct lists, in order, into pages of itemsPerPage. With 7 constructs
	/// and 3 per page, numPages = ceil(7 / 3) = 3; pages 0 and 1 hold 3 each and the last holds 7 -
	/// 2 × 3 = 1.
	/// </summary>
	private void SetupConstructs()
	{
		int numConstructs = 0, i;
		
		for (i = constructs.constructs.Count - 1; i >= 0; i--)
			numConstructs += constructs.constructs[i].Count;

		numPages = Mathf.CeilToInt((float) numConstructs / itemsPerPage);
		constructData = new LanveTixConstruct[numPages][];
		for (i = numPages - 2; i >= 0; i--)
			constructData[i] = new LanveTixConstruct[itemsPerPage];
		constructData[numPages - 1] = new LanveTixConstruct[numConstructs - (numPages - 1) * itemsPerPage];
		
		int cMajorI = 0, cMinorI = 0;
		int pI = 0, pSubI = 0;
		for (i = 0; i < numConstructs; i++)
		{
			constructData[pI][pSubI] = constructs.constructs[cMajorI][cMinorI];
			
			// Moves to the next inner list once the current one is used up.
			if (++cMinorI >= constructs.constructs[cMajorI].Count)
			{
				cMinorI = 0;
				cMajorI++;
			}
			
			// Starts a new page once the current one is full.
			if (++pSubI >= itemsPerPage)
			{
				pSubI = 0;
				pI++;
			}
		}
	}
	#endregion

	#region Unity
	void Start()
	{
		translator = Languages.GetTranslator("constructs");
	}
	#endregion

	private bool ConstructIsOwned(LanveTixConstruct c)
	{
		return SafespotMenu.inventory.constructs.Contains(c);
	}

	private bool ConstructIsOwned(int index)
	{
		// Out-of-range indices count as not owned.
		if (index >= 0 && index < constructData[currentPage].Length)
			return ConstructIsOwned(constructData[currentPage][index]);
		else
			return false;
	}

	public override bool AllowMoveFocusFromContent
	{
		get
		{
			return confirmPurchase < 0;
		}
	}

	/// <summary>
	/// Up and Down are claimed only when they can act: either the highlight is hidden and can be
	/// shown, or the selection is not already at the top or bottom. With 3 rows and row 2 selected,
	/// Down is refused.
	/// </summary>
	public override bool CanUseKey(KeyCode key)
	{
		switch (key)
		{
			case KeyCode.UpArrow:
				return !highlight.Visible || highlight.Selection > 0;
			case KeyCode.DownArrow:
				return !highlight.Visible || highlight.Selection < highlight.Count - 1;
		}

		return false;
	}

	public override bool HandleKey(KeyCode key)
	{
		if (key == 0)
		{
			// With a dialog open, Jump confirms or cancels it. Otherwise Jump opens the dialog for
			// the selected construct when that construct is unlocked, affordable and not owned, or
			// it only reveals a hidden highlight.
			if (Input.GetButtonDown("Jump"))
			{
				if (confirmPurchase >= 0)
				{
					switch (button)
					{
						case Button.Yes:
							MakePurchase(confirmPurchase);
							confirmPurchase = -1;
							break;
						case Button.No:
							PlaySound(InterfaceSounds.Sound.Click);
							confirmPurchase = -1;
							break;
					}
				}
				else if (highlight.Visible)
				{
					if (CanBuyConstruct(constructData[currentPage][highlight.Selection], true))
					{
						if (confirmPurchase >= 0)
						{
							MakePurchase(confirmPurchase);
							confirmPurchase = -1;
						}
						else
						{
							PlaySound(InterfaceSounds.Sound.Click);
							ConfirmPurchase(highlight.Selection);
						}
					}
				}
				else
					highlight.Show(false);
			}

			return true;
		}

		switch (key)
		{
			// Escape is consumed only when it closes the dialog; otherwise it falls through and
			// false is returned.
			case KeyCode.Escape:
				if (confirmPurchase >= 0)
				{
					PlaySound(InterfaceSounds.Sound.Back);
					confirmPurchase = -1;
					return true;
				}
				break;
			case KeyCode.UpArrow:
				if (highlight.Visible)
				{
					highlight.MoveSelection(-1, false);
					PlaySound(InterfaceSounds.Sound.MoveFocus);
				}
				else
					highlight.Show(false);
				return true;
			case KeyCode.DownArrow:
				if (highlight.Visible)
				{
					highlight.MoveSelection(1, false);
					PlaySound(InterfaceSounds.Sound.MoveFocus);
				}
				else
					highlight.Show(false);
				return true;
			case KeyCode.LeftArrow:
                // In the dialog, left and right choose Yes or No, with a sound only on a change.
                // Outside the dialog, they turn pages when the horizontal axis points the same way
                // and the page exists.
                if (confirmPurchase >= 0)
                {
                    if (button != Button.Yes)
                        PlaySound(InterfaceSounds.Sound.MoveFocus);
					button = Button.Yes;
                }
                else if (Input.GetAxis("Horizontal") < 0f && currentPage > 0)
				{
					SetPage(currentPage - 1, true);
					PlaySound(InterfaceSounds.Sound.Click);
				}
				break;
			case KeyCode.RightArrow:
                if (confirmPurchase >= 0)
                {
                    if (button != Button.No)
                        PlaySound(InterfaceSounds.Sound.MoveFocus);
					button = Button.No;
                }
                else if (Input.GetAxis("Horizontal") > 0f && currentPage < numPages - 1)
				{
					SetPage(currentPage + 1, true);
					PlaySound(InterfaceSounds.Sound.Click);
				}
				break;
		}

		return false;
	}

	public override void OnNext(bool viaKeyboard)
	{
		SetPage(currentPage + 1, viaKeyboard);
	}

	public override void OnPrevious(bool viaKeyboard)
	{
		SetPage(currentPage - 1, viaKeyboard);
	}

	private void ConfirmPurchase(int i)
	{
		confirmPurchase = i;

        // The icon is set on the shared layout element, and the answer defaults to Yes.
        Master2D.GetElement2D("CONSTRUCTS_CONFIRM_ICON").content.image = constructData[currentPage][confirmPurchase].icon;
		button = Button.Yes;
	}

	private GUIStyle ButtonStyle(bool current)
	{
		return current ? SafespotMenu.Instance.genericButtonStyleHighlighted : SafespotMenu.Instance.genericButtonStyle;
	}
	
	private bool CanBuyConstruct(LanveTixConstruct c, bool testPwnage)
	{
		// Affordable means the price is at most the stats' experience plus GameSettings' total
		// experience; passing false for testPwnage lets owned constructs pass.
		return !ConstructUnavailable(c) && (!testPwnage || !ConstructIsOwned(c)) && (c.experienceCost <= SafespotMenu.stats.experience + GameSettings.GetTotalExperience());
	}

	private bool ConstructUnavailable(LanveTixConstruct c)
	{
		return currentLevel < c.level;
	}

	public override void DrawContent()
	{
		GUIStyle textStyle = SafespotMenu.Instance.textStyle;
		GUIStyle textStyleHover = SafespotMenu.Instance.textStyleHover;
		GUIStyle textStyleDisabled = SafespotMenu.Instance.textStyleDisabled;

        // While a purchase awaits confirmation, only the dialog is drawn.
        if(confirmPurchase >= 0)
        {
			textStyle.font = SafespotMenu.Instance.contentFont;
			GUI.Label(Master2D.Rectangle("CONSTRUCTS_CONFIRM_CONTENT"), translator.TranslateReplace("ConfirmConstructCreateContent", translator.Translate(constructData[currentPage][confirmPurchase].constructNameKey), ((int)constructData[currentPage][confirmPurchase].experienceCost).ToString()), textStyle);
			textStyle.font = SafespotMenu.Instance.titleAndTabFont;
			Master2D.Image("CONSTRUCTS_CONFIRM_ICON");
			
			if (Master2D.DropShadowButton("CONSTRUCTS_CONFIRM_YES", translator.Translate("Yes"), ButtonStyle(button == Button.Yes && highlight.Visible), false))
            {
				PlaySound(InterfaceSounds.Sound.Click);
                MakePurchase(confirmPurchase);
                confirmPurchase = -1;
            }
			if (Master2D.DropShadowButton("CONSTRUCTS_CONFIRM_NO", translator.Translate("No"), ButtonStyle(button == Button.No && highlight.Visible), false))
            {
				PlaySound(InterfaceSounds.Sound.Back);
                confirmPurchase = -1;
            }
        }
        else
        {
			#region Drain (Selection)
			if (highlight.Visible || highlight.Fading)
			{
				SafespotMenu.Instance.SetGUITint(highlight.GUIColor);
				GUI.DrawTexture(highlight.Rectangle, highlightNormalTex);
				GUI.color = Color.white;
			}
			#endregion

			Element2D element = Master2D.GetElement2D("CONSTRUCTS_TABLE");
			bool forSale, hover;
			Rect rect;
			LanveTixConstruct construct;
			GUIStyle style;

			SafespotMenu.Instance.SetGUITint();
			// The drawn rows match the highlight's rectangle count from SetupHighlights.
			for (int i = 0; i < Mathf.Min(element.tableSettings.rows, constructData[currentPage].Length); i++)
			{
				construct = constructData[currentPage][i];

				// Owned constructs are still drawn as for sale, showing the owned icon instead of
				// a price.
				forSale = CanBuyConstruct(construct, false) || ConstructIsOwned(construct);

				rect = Master2D.RectangleRow("CONSTRUCTS_TABLE", i);
				hover = rect.Contains(Event.current.mousePosition);
				// The hover style marks the keyboard selection, or the row under the mouse while
				// the highlight is hidden, but never an owned row.
				style = forSale ? (((highlight.Visible && highlight.Selection == i) || (!highlight.Visible && hover)) && !ConstructIsOwned(i) ? textStyleHover : textStyle) : textStyleDisabled;
				// The shared style's alignment and font are changed for the name column, then set
				// to centered title font for the price column.
				style.alignment = TextAnchor.MiddleLeft;
				style.font = SafespotMenu.Instance.contentFont;
				GUI.Label(Master2D.Rectangle("CONSTRUCTS_TABLE", 1, i), translator.Translate(construct.constructNameKey), style);
				style.alignment = TextAnchor.MiddleCenter;
				style.font = SafespotMenu.Instance.titleAndTabFont;

				if(forSale)
				{
					if (ConstructIsOwned(i))
					{
						if (ownedIcon != null)
							DrawIconInRect(Master2D.Rectangle("CONSTRUCTS_TABLE", 2, i), ownedIcon, 0.9f);
					}
					else
						GUI.Label(Master2D.Rectangle("CONSTRUCTS_TABLE", 2, i), translator.TranslateReplace("ObtainFor", ((int)construct.experienceCost).ToString()), style);

					if (construct.icon)
						DrawIconInRect(Master2D.Rectangle("CONSTRUCTS_TABLE", 0, i), construct.icon, 0.8f);
					
					// An invisible button over the whole row catches clicks, and owned rows ignore
					// them.
					if (GUI.Button(Master2D.RectangleRow("CONSTRUCTS_TABLE", i), string.Empty, GUIStyle.none))
                    {
						if (!ConstructIsOwned(i))
						{
							PlaySound(InterfaceSounds.Sound.Click);
							ConfirmPurchase(i);
						}
                    }
				}
				else
				{
					// A row not for sale shows its icon at half tint and an unavailable stamp. Its
					// label sits in the stamp's bottom 24 pixels and right 44%, and shows the
					// locked text or the price.
					SafespotMenu.Instance.SetGUITint(Color.white * .5f);
					if (construct.icon)
						DrawIconInRect(Master2D.Rectangle("CONSTRUCTS_TABLE", 0, i), construct.icon, 0.8f);
					GUI.color = Color.white;
					Rect bottomStamp = Master2D.Rectangle("CONSTRUCTS_TABLE", 2, i);
					DrawIconInRect(bottomStamp, unavailableIcon, 0.9f);
					bottomStamp.yMin = bottomStamp.yMax - 24;
					bottomStamp.xMin = bottomStamp.xMax - bottomStamp.width * .44f;
					Master2D.TextWithDropShadow(bottomStamp, ConstructUnavailable(construct) ? translator.Translate("ConstructUnavailablePrice") : construct.experienceCost.ToString("f0"), style, Color.black, new Vector2(1, 1));
				}
            }
        }
	}

	private void DrawIconInRect(Rect r, Texture2D icon, float vScale)
	{
		// The icon's width-to-height ratio is passed along, for example 2 for a 128 by 64 texture.
		GUI.DrawTexture(SafespotMenu.TweakRectProportionalVertical(r, vScale, (float) icon.width / icon.height), icon);
	}
}
