/*
 * Runs a two-item shop page where experience buys either ring energy, up to the stats' energy cap,
 * or construct speed, up to 1. PerformUpdate recomputes each purchase's amount and price on every
 * call, trims them with Adjustment so they never pass the cap, and stores the results and the
 * canBuy flags. The purchase methods and DrawContent read those stored values. Displayed numbers
 * ease toward the stored values instead of jumping.
 */
using UnityEngine;

public class ChargeRing : SafespotPage
{
	private void CreateRingEnergy()
	{
		// canBuyEnergy, _energyCost and _energyIncrease come from the last PerformUpdate, so a
		// purchase buys the amount already trimmed to the cap at its scaled price.
		if (canBuyEnergy)
		{
			PlaySound(InterfaceSounds.Sound.Click);
			GameSettings.DeductExperience(SafespotMenu.stats, _energyCost);
			SafespotMenu.stats.AddEnergy(_energyIncrease);
			SafespotMenu.Instance.PlayPurchaseSound();
		}
	}
	
	private void SpeedupConstructs()
	{
		if (canBuySpeedup)
		{
			PlaySound(InterfaceSounds.Sound.Click);
			GameSettings.DeductExperience(SafespotMenu.stats, _speedupCost);
			GameSettings.AddConstructSpeed(_speedupIncrease);
			SafespotMenu.Instance.PlayPurchaseSound();
		}
	}
	
	/// <summary>
	/// The price grows by constructSpeedupCostIncrementFactor for each
	/// constructSpeedupPercentageIncrease of speed already owned, then is rounded and cut down to a
	/// multiple of 5. With the defaults and speed 0.6: 0.6 / 0.2 = 3 steps, 1.5^3 = 3.375, 250 ×
	/// 3.375 = 843.75, which rounds to 844, and 844 - 4 gives 840.
	/// </summary>
	public float GetSpeedupCost()
	{
		float i = GameSettings.GetConstructSpeed();
		
		float stepsync = i / constructSpeedupPercentageIncrease;
		
		// Start/Cost
		float multiply = (1 * Mathf.Pow(constructSpeedupCostIncrementFactor, stepsync));
		float c = Mathf.Round(constructSpeedupCost * multiply);
		float lastDigit = c % 5;
		c -= lastDigit;
		
		return c;
	}
	
	protected Translator translator;
    public Texture2D ringEnergyTexture;
    public Texture2D constructSpeedupTexture;
	public Texture2D selection;

	/// <summary>
	/// Values shown on screen; each PerformUpdate moves them part of the way toward the real
	/// values, so changes animate.
	/// </summary>
	protected float displaySpeedupAmount, displayEnergyAmount, displayEnergyCost, displayEnergyIncrease, displaySpeedupCost, displaySpeedupIncrease;
	protected bool canBuyEnergy, canBuySpeedup;
	/// <summary>
	/// Amount and price of each purchase after trimming by Adjustment; refreshed by every
	/// PerformUpdate.
	/// </summary>
	protected float _energyCost, _energyIncrease, _speedupCost, _speedupIncrease;

    public float ringEnergyCost = 100f, ringEnergyIncrease = 120f;
    public float constructSpeedupCost = 250f, constructSpeedupCostIncrementFactor = 1.5f;
	public float constructSpeedupPercentageIncrease = 0.2f;

	public override void Open(bool openedWithKeyboard, bool firstTime)
    {
		if (firstTime) highlight.SetSelection(0, true);

		if (openedWithKeyboard && SafespotMenu.Instance.focus == SafespotMenu.Focus.Content)
			highlight.Show();
		else
			highlight.Hide();

        // Display values are set straight to their targets here, so the page does not open by
        // easing from stale numbers.
        displaySpeedupAmount = GameSettings.GetConstructSpeed();
        displayEnergyAmount = SafespotMenu.stats.energy;
		displaySpeedupCost = GetSpeedupCost();
		displaySpeedupIncrease = constructSpeedupPercentageIncrease;
        displayEnergyCost = ringEnergyCost;
        displayEnergyIncrease = ringEnergyIncrease;
		Adjustment(SafespotMenu.stats.energy, SafespotMenu.stats.maxEnergy, ref displayEnergyIncrease, ref displayEnergyCost);
		Adjustment(GameSettings.GetConstructSpeed(), 1f, ref displaySpeedupIncrease, ref displaySpeedupCost);
    }

    /// <summary>
    /// When the full step would pass max, the step shrinks to the remaining gap and the price
    /// shrinks in proportion, rounded up. Example: energy 50 of 100, with step 120 and price 100,
    /// gives price ceil(100 × 50 / 120) = 42 and step 50. At the cap, the step and price both
    /// become 0 and false is returned, so the purchase is disabled.
    /// </summary>
    private bool Adjustment(float current, float max, ref float delta, ref float cost)
    {
        if (current + delta > max)
        {
			cost = Mathf.Ceil(cost * (max - current) / delta);
			delta = max - current;
        }

		return (delta > 0);
    }

    public override void PerformUpdate()
    {
        _energyCost = ringEnergyCost;
        _energyIncrease = ringEnergyIncrease;
        _speedupCost = GetSpeedupCost();
        _speedupIncrease = constructSpeedupPercentageIncrease;

		canBuyEnergy = Adjustment(SafespotMenu.stats.energy, SafespotMenu.stats.maxEnergy, ref _energyIncrease, ref _energyCost);
		canBuySpeedup = Adjustment(GameSettings.GetConstructSpeed(), 1f, ref _speedupIncrease, ref _speedupCost);

        // Available experience is the stats' own experience plus GameSettings' total.
        canBuyEnergy = canBuyEnergy && (_energyCost <= SafespotMenu.stats.experience + GameSettings.GetTotalExperience());
		canBuySpeedup = canBuySpeedup && (_speedupCost <= SafespotMenu.stats.experience + GameSettings.GetTotalExperience());

        // Each call closes 25% of the remaining gap: going from 0 toward 100 shows 25, then 43.75,
        // then about 57.8.
        displaySpeedupAmount += (GameSettings.GetConstructSpeed() - displaySpeedupAmount) * .25f;
        displayEnergyAmount += (SafespotMenu.stats.energy - displayEnergyAmount) * .25f;
        displayEnergyCost += (_energyCost - displayEnergyCost) * .25f;
        displayEnergyIncrease += (_energyIncrease - displayEnergyIncrease) * .25f;
		displaySpeedupCost += (_speedupCost - displaySpeedupCost) * .25f;
		displaySpeedupIncrease += (_speedupIncrease - displaySpeedupIncrease) * .25f;

		// When RectZeroChanged reports a difference from the first entry's layout rectangle, both
		// highlight rectangles are read from the layout again.
		if (highlight.RectZeroChanged(Master2D.Rectangle("RING_CREATE_HIGHLIGHT")))
			SetupHighlights();
    }

    void Start()
    {
		translator = Languages.GetTranslator("constructs");
		SetupHighlights();
    }

	private void SetupHighlights()
	{
		// The first call builds the highlight over the two entries, index 0 for energy and index 1
		// for speedup, with WrapSelection off.
		if (highlight == null)
		{
			highlight = new SmoothSelectionRect(new Rect[]
			{
				Master2D.Rectangle("RING_CREATE_HIGHLIGHT"),
				Master2D.Rectangle("RING_SPEEDUP_HIGHLIGHT")
			}, true);
			highlight.WrapSelection = false;
		}
		else
		{
			// Later calls write the new rectangles into the existing highlight's array instead of
			// constructing a new highlight.
			Rect[] rects = highlight.Rects;
			rects[0] = Master2D.Rectangle("RING_CREATE_HIGHLIGHT");
			rects[1] = Master2D.Rectangle("RING_SPEEDUP_HIGHLIGHT");
		}
	}

	public override bool HandleKey(KeyCode key)
	{
		// A key of 0 polls the Jump button and always reports the input as handled.
		if (key == 0)
		{
			if (Input.GetButtonDown("Jump"))
			{
				// The first press only shows a hidden highlight; the next press buys the selected
				// entry, energy for 0 and speedup for anything else.
				if (highlight.Visible)
				{
					if (highlight.Selection == 0)
						CreateRingEnergy();
					else
						SpeedupConstructs();
				}
				else
					highlight.Show(false);
			}
			return true;
		}

		switch (key)
		{
			case KeyCode.LeftArrow:
				PlaySound(InterfaceSounds.Sound.MoveFocus);
				highlight.Show(false);
				highlight.MoveSelection(-1, false);
				return true;
			case KeyCode.RightArrow:
				PlaySound(InterfaceSounds.Sound.MoveFocus);
				highlight.Show(false);
				highlight.MoveSelection(1, false);
				return true;
		}

		return false;
	}

	/// <summary>
	/// A button is drawn highlighted only when it is the selected entry, the highlight is visible
	/// and menu focus is on the content.
	/// </summary>
	private GUIStyle ButtonStyle(bool current)
	{
		return (current && highlight.Visible && SafespotMenu.Instance.focus == SafespotMenu.Focus.Content) ?
			   SafespotMenu.Instance.genericButtonStyleHighlighted : SafespotMenu.Instance.genericButtonStyle;
	}

    public override void DrawContent()
    {
		#region Drain (Selection)
		if (highlight.Visible || highlight.Fading)
		{
			SafespotMenu.Instance.SetGUITint(highlight.GUIColor);
			GUI.DrawTexture(highlight.Rectangle, selection);
			GUI.color = Color.white;
		}
		#endregion

        // These styles belong to SafespotMenu and are shared objects, so font changes made here
        // persist; each section switches to contentFont and restores titleAndTabFont afterwards.
        GUIStyle style = canBuyEnergy ? SafespotMenu.Instance.textStyle : SafespotMenu.Instance.textStyleDisabled;
        GUI.Label(Master2D.Rectangle("RING_CREATE_CAPTION"), translator.Translate("RingEnergy"), style);
		style.font = SafespotMenu.Instance.contentFont;
        GUI.Label(Master2D.Rectangle("RING_CREATE_STATUS"), translator.TranslateReplace("RingEnergyStatus", Mathf.CeilToInt(displayEnergyAmount).ToString(), SafespotMenu.stats.maxEnergy.ToString()), style);

        if (canBuyEnergy)
        {
			GUI.Label(Master2D.Rectangle("RING_CREATE_DESCRIPTION"), translator.TranslateReplace("RingEnergyDescription", displayEnergyIncrease.ToString("f0"), displayEnergyCost.ToString("f0")), style);

			if (Master2D.DropShadowButton("RING_CREATE_BUTTON", translator.Translate("Create"), ButtonStyle(highlight.Selection == 0), false))
                CreateRingEnergy();
        }
        else
        {
			GUI.Label(Master2D.Rectangle("RING_CREATE_DESCRIPTION"), translator.TranslateReplace("RingEnergyUnavailable", displayEnergyCost.ToString("f0")), style);
			// The disabled button is still drawn, and its result is ignored.
			Master2D.DropShadowButton("RING_CREATE_BUTTON", translator.Translate("Create"), SafespotMenu.Instance.genericButtonStyleDisabled, true);
        }

        ProgressBar("RING_CREATE_BAR", 0f, SafespotMenu.stats.maxEnergy, displayEnergyAmount, ringEnergyTexture);

		style.font = SafespotMenu.Instance.titleAndTabFont;
        style = canBuySpeedup ? SafespotMenu.Instance.textStyle : SafespotMenu.Instance.textStyleDisabled;
        GUI.Label(Master2D.Rectangle("RING_SPEEDUP_CAPTION"), translator.Translate("Constructs"), style);
		style.font = SafespotMenu.Instance.contentFont;
        // Speed is a 0 to 1 fraction shown as a percentage, so 0.5 shows as 50.
        GUI.Label(Master2D.Rectangle("RING_SPEEDUP_STATUS"), translator.TranslateReplace("ConstructSpeedStatus", Mathf.CeilToInt(displaySpeedupAmount * 100).ToString()), style);
        
        if (canBuySpeedup)
        {
			GUI.Label(Master2D.Rectangle("RING_SPEEDUP_DESCRIPTION"), translator.TranslateReplace("ConstructSpeedupDescription", (displaySpeedupIncrease * 100).ToString("f0"), displaySpeedupCost.ToString("f0")), style);

			if (Master2D.DropShadowButton("RING_SPEEDUP_BUTTON", translator.Translate("Speedup"), ButtonStyle(highlight.Selection == 1), false))
				SpeedupConstructs();
        }
        else
        {
			GUI.Label(Master2D.Rectangle("RING_SPEEDUP_DESCRIPTION"), translator.TranslateReplace("ConstructSpeedupUnavailable", displaySpeedupCost.ToString("f0")), style);
			Master2D.DropShadowButton("RING_SPEEDUP_BUTTON", translator.Translate("Speedup"), SafespotMenu.Instance.genericButtonStyleDisabled, true);
        }

        ProgressBar("RING_SPEEDUP_BAR", 0f, 1f, displaySpeedupAmount, constructSpeedupTexture);
		style.font = SafespotMenu.Instance.titleAndTabFont;

        Master2D.Image("RING_IMAGE");
    }

    /// <summary>
    /// Draws the bar frame, then fills it by the fraction of the range reached: 30 energy out of
    /// 100 fills 0.3.
    /// </summary>
    private void ProgressBar(string identifier, float min, float max, float current, Texture2D texture)
    {
        Master2D.Image(identifier);
        float s = (current - min) / (max - min);
        Utils.SimpleStatBar(Master2D.Rectangle(identifier), texture, s, DrainDirection.left);
    }
}
