/*
 * Keeps the player's constructs, each with its own cooldown meter, and runs timed pickup effects
 * (speed boost, shield, flight) as coroutines. Pickup passes an item to SwitchItem, which first
 * runs StopCurrent to end the active effect through the shared running and interrupt flags, and
 * then starts the matching effect. Each effect coroutine sets currentTimer, and the HUD properties
 * read that timer. Each shot raises the active meter through UpCooldown. UpdateCooldowns lowers
 * every meter on a 0.1 s repeat that Start sets up. Start also caches the stats and the sound, so
 * it has to run before Pickup or SwapWeapon is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LanveTixInventory : MonoBehaviour {

	public float speedUpBonus = 0.3f;
	public float speedUpDuration = 30f;
	public float shieldDuration = 30f;
	public float flightDuration = 15f;

	public float shieldHitFresnelPower = 0.03f;
	public float shieldFadeTime = 0.5f;
	public float shieldFlashDuration = 0.15f;

	public float cooldownDrain = 0.1f;
	public List<LanveTixConstruct> constructs;
	/// <summary>
	/// Index into constructs of the active construct. SwapWeapon changes it and activeConstruct
	/// reads it.
	/// </summary>
	int current;

	public Texture2D bootsIcon;
	public Texture2D flightIcon;
	public Texture2D bounceIcon;
	public Texture2D shieldStandard;
	public Texture2D shieldPower;
	public Texture2D shieldMega;

	public Renderer shieldGraphic;
	public Renderer standardShield;
	public Renderer powerShield;
	public Renderer megaShield;

	Color shieldColor;
	float fresnelPower;

	/// <summary>
	/// Every construct in the list needs an entry here, because UpdateCooldowns and the properties
	/// index this dictionary directly. AddConstruct creates the entry.
	/// </summary>
	Dictionary<LanveTixConstruct, Cooldown> cooldowns = new Dictionary<LanveTixConstruct, Cooldown>();

	public Vector3 startScale = Vector3.one * 0.1f;
	public Color shieldHitColor = Color.white;

	/// <summary>
	/// Lets OnHit flash the shield. ShieldBoost sets it true when its fade-in finishes and false
	/// when the timed phase ends.
	/// </summary>
	bool shieldActive = true;

	void Start () {

		// The untouched material values are cached here so that ShieldBoost and ShieldFlash can
		// restore them after animating the material.
		shieldColor = shieldGraphic.material.color;
		fresnelPower = shieldGraphic.material.GetFloat("_FresnelPower");

		// The first call comes after 0.1 s and repeats every 0.1 s after that, so each construct's
		// cooldownDrop is applied ten times a second.
		InvokeRepeating("UpdateCooldowns", 0.1f, 0.1f);
		standardShield.enabled = false;
		powerShield.enabled = false;
		megaShield.enabled = false;
		shieldGraphic.enabled = false;
		stats = GetComponent<CharacterStats>();
		snd_switchWeapon = ManagedAudio.GetClip("switchweapon");

		// The list is handed to AvailableConstructs to fill before it is sorted, so
		// activeConstruct index 0 follows the sorter's order.
		AvailableConstructs availableConstructs = Hierarchy.GetComponentWithTag<AvailableConstructs>();
		availableConstructs.GetConstructs(this);
		SortConstructs();
	}

	void SortConstructs() {
		ConstructSorter sorter = new ConstructSorter();
		constructs.Sort(sorter);
	}

	public void AddConstruct(LanveTixConstruct c) {

		constructs.Add(c);
		// The ContainsKey check skips a duplicate key, but the list still receives a second entry
		// for the same construct.
		if (!cooldowns.ContainsKey(c)) {
			cooldowns.Add(c, new Cooldown());
		}

		SortConstructs();
	}

	void UpdateCooldowns() {

		foreach (LanveTixConstruct construct in constructs) {

			// Example: cdValue 5, cooldownDrop 0.5, cooldownSize 10 gives 4.5. The clamp stops the
			// meter from dropping below 0.
			float progress = Mathf.Clamp(cooldowns[construct].cdValue - construct.cooldownDrop, 0f, construct.cooldownSize);

			// While the block timer is running the construct is overheated, so the meter is
			// frozen. Entries are replaced whole rather than edited.
			if (!cooldowns[construct].blockTimer) {
				cooldowns[construct] = new Cooldown(cooldowns[construct].blockTimer, progress);
			}
		}
	}

	public void UpCooldown() {

		// Adds cooldownGain, clamps it to cooldownSize and clears any block timer.
		float progress = Mathf.Clamp(cooldowns[activeConstruct].cdValue + activeConstruct.cooldownGain, 0f, activeConstruct.cooldownSize);
		cooldowns[activeConstruct] = new Cooldown(default(Timer), progress);

		// The percentage divides by 90% of the size, so overheat trips early. Example: size 10,
		// cdValue 7, gain 2 gives 9, and 9/9 = 1. The construct is then blocked for
		// cooldownDuration with the meter reset to 0.
		if (constructCooldownPercentage >= 1f) {
			cooldowns[activeConstruct] = new Cooldown(new Timer(activeConstruct.cooldownDuration), 0f);
		}
	}

	public ItemType currentItem;
	CharacterStats stats;

	/// <summary>
	/// A map pickup adds an orb and an experience pickup does nothing here. Every other type
	/// replaces the current timed effect.
	/// </summary>
	public void Pickup(ItemType type) {
		if (type == ItemType.map) {
			stats.AddOrb();
			return;
		}
		else if (type == ItemType.experience) {
			return;
		}

		StartCoroutine(SwitchItem(type));
	}

	public Texture2D currentItemIcon {
		get {
			// Item types with no case here, such as none, give a null icon.
			Texture2D icon = null;
			switch (currentItem) {
				case ItemType.speed:
					icon = bootsIcon;
					break;
				case ItemType.shieldStandard:
					icon = shieldStandard;
					break;
				case ItemType.shieldPower:
					icon = shieldPower;
					break;
				case ItemType.shieldMega:					
					icon = shieldMega;
					break;
				case ItemType.flight:
					icon = flightIcon;
					break;
				case ItemType.bounce:
					icon = bounceIcon;
					break;
			}
			return icon;
		}
	}

	public float currentItemRemaining {
		get {
			return Mathf.Clamp01(1f - currentTimer.progress);
		}
	}
	public LanveTixConstruct activeConstruct {
		get {
			return constructs[current];
		}
	}

	public float constructCooldownPercentage {
		get {
			// A cooldownSize of 0 marks a construct with no cooldown. The early return avoids
			// dividing by zero.
			if (activeConstruct.cooldownSize == 0f) return 0f;
			return Mathf.Clamp01(cooldowns[activeConstruct].cdValue / (activeConstruct.cooldownSize * 0.9f));
		}
	}

	public float constructCooldownWaitPercentage {
		get {
			if (activeConstruct.cooldownSize == 0f) return 0f;

			// Gives the fraction of the overheat block timer still left: 1 just after overheating,
			// 0 once the timer ends.
			float maxValue = 1f;
			var cd = cooldowns[activeConstruct];
			return Mathf.Clamp01(maxValue - cd.blockTimer.progress);
		}
	}

	public bool canFire {
		get {
			if (activeConstruct.cooldownSize == 0f) return true;
			return !cooldowns[activeConstruct].blockTimer;
		}
	}

	/// <summary>
	/// running is true while an effect coroutine is active. interrupt asks that effect, and any
	/// shield flash, to finish. flashing stops flashes from overlapping.
	/// </summary>
	bool running;
	bool interrupt;
	bool flashing;

	/// <summary>
	/// A second pickup waits while an earlier switch is still stopping the old effect. Types
	/// without a branch below, such as bounce, only become currentItem.
	/// </summary>
	IEnumerator SwitchItem(ItemType type) {

		while (interrupt) yield return null;

		//turn off the timer!
		yield return StartCoroutine(StopCurrent());

		currentItem = type;

		if (type == ItemType.speed) {		
			StartCoroutine(SpeedBoost());
		}

		else if (type == ItemType.shieldStandard || type == ItemType.shieldPower || type == ItemType.shieldMega) {
			StartCoroutine(ShieldBoost(type));
		}

		else if (type == ItemType.flight) {
			StartCoroutine(Flight());
		}
	}

	IEnumerator Flight() {		
		running = true;
		currentTimer = new Timer(flightDuration);		
		GetComponent<LanveTixAnimation>().SetFlight(true);

		while (currentTimer && !interrupt) {					
			yield return null;
		}

		GetComponent<LanveTixAnimation>().SetFlight(false);

		currentItem = ItemType.none;
		running = false;
	}

	/// <summary>
	/// Raising interrupt makes the active effect's loop exit. Waiting on running lets that effect's
	/// cleanup (resetting speed, damage or flight) finish before the next effect starts. Clearing
	/// interrupt afterwards lets the new effect run.
	/// </summary>
	IEnumerator StopCurrent() {

		interrupt = true;
		while (running) yield return null;
		currentTimer = new Timer(0f);
		interrupt = false;
	}

	protected ManagedClip snd_switchWeapon;

	/// <summary>
	/// The speedup is applied once. Whether the timer ends or the effect is interrupted, the bonus
	/// is removed with ResetMovementSpeedup.
	/// </summary>
	IEnumerator SpeedBoost() {

		running = true;
		stats.AddMovementSpeedup(speedUpBonus);

		currentTimer = new Timer(speedUpDuration);

		while (currentTimer && !interrupt) {			
			yield return null;
		}

		currentItem = ItemType.none;
		stats.ResetMovementSpeedup();
		running = false;
	}

	void OnHit() {
		if (shieldActive && !flashing) StartCoroutine(ShieldFlash());
	}


	/// <summary>
	/// The flash has three equal phases, each shieldFlashDuration/3 (0.05 s with 0.15): ramp to the
	/// hit color and fresnel, hold, then ramp back. The fresnel returns to the value cached in
	/// Start, and the color returns to the one captured here.
	/// </summary>
	IEnumerator ShieldFlash() {

		flashing = true;

		Color srcC = shieldGraphic.material.color;
		float srcF = shieldGraphic.material.GetFloat("_FresnelPower");

		//into flash
		Timer t = new Timer(shieldFlashDuration / 3f);
		while (t && !interrupt) {

			shieldGraphic.material.color = Color.Lerp(srcC, shieldHitColor, t.progress);
			shieldGraphic.material.SetFloat("_FresnelPower", Mathf.Lerp(srcF, shieldHitFresnelPower, t.progress));
			yield return null;
		}

		shieldGraphic.material.color = shieldHitColor;
		shieldGraphic.material.SetFloat("_FresnelPower", shieldHitFresnelPower);

		//stay at flash
		t = new Timer(shieldFlashDuration / 3f);
		while (t && !interrupt) {
			yield return null;
		}

		//out of flash
		t = new Timer(shieldFlashDuration / 3f);
		while (t && !interrupt) {

			shieldGraphic.material.color = Color.Lerp(shieldHitColor, srcC, t.progress);
			shieldGraphic.material.SetFloat("_FresnelPower", Mathf.Lerp(shieldHitFresnelPower, fresnelPower, t.progress));
			yield return null;
		}

		shieldGraphic.material.SetFloat("_FresnelPower", fresnelPower);
		shieldGraphic.material.color = srcC;

		flashing = false;
	}

	/// <summary>
	/// Ends the current effect and returns every cooldown to its default, so no construct stays
	/// overheated after respawning.
	/// </summary>
	void Respawn() {
		StartCoroutine("StopCurrent");
		foreach (LanveTixConstruct construct in constructs) {
			cooldowns[construct] = default(Cooldown);
		}
	}

	void SetFresnelDirection() {
		
		// A fixed local direction is turned into world space, so the fresnel highlight turns with
		// the character. ShieldBoost calls this every frame.
		Vector3 dir = transform.TransformDirection(new Vector3(1,2.25f, 0.25f));
		shieldGraphic.material.SetVector("_FresnelDirection", dir);		
	}

	/// <summary>
	/// Damage modifiers by tier: standard 0.5, power 0.75, mega 0. The shield fades in over
	/// shieldFadeTime while scaling from startScale to one. The shieldDuration timer only starts
	/// after that fade-in.
	/// </summary>
	IEnumerator ShieldBoost(ItemType type) {

		Renderer activeShield = null;

		switch (type) {
			case ItemType.shieldStandard:
				stats.SetDamageModifier(0.5f);
				activeShield = standardShield;
				break;
			case ItemType.shieldPower:
				stats.SetDamageModifier(0.75f);
				activeShield = powerShield;
				break;
			case ItemType.shieldMega:
				stats.SetDamageModifier(0f);
				activeShield = megaShield;
				break;
		}

		activeShield.enabled = true;
		running = true;
		shieldGraphic.enabled = true;
		shieldGraphic.material.color = Color.clear;
		shieldGraphic.material.SetFloat("_FresnelPower", fresnelPower);
		activeShield.transform.localScale = startScale;
		Timer timer = new Timer(shieldFadeTime);
		while (timer && !interrupt) {
			activeShield.transform.localScale = Vector3.Lerp(startScale, Vector3.one, timer.progress);
			shieldGraphic.material.color = Color.Lerp(Color.clear, shieldColor, timer.progress);
			SetFresnelDirection();
			yield return null;
		}

		activeShield.transform.localScale = Vector3.one;
		shieldGraphic.material.color = shieldColor;

		shieldActive = true;
		currentTimer = new Timer(shieldDuration);
		while (currentTimer && !interrupt) {
			SetFresnelDirection();
			yield return null;
		}
		// Cleared before the fade-out, so hits during the fade-out do not flash.
		shieldActive = false;

		timer = new Timer(shieldFadeTime);
		Color src = shieldGraphic.material.color;
		// This fade-out loop does not check interrupt, so it always plays in full. running stays
		// true until it ends, which makes StopCurrent wait for it.
		while (timer) {
			activeShield.transform.localScale = Vector3.Lerp(Vector3.one, startScale, timer.progress);
			SetFresnelDirection();
			shieldGraphic.material.color = Color.Lerp(src, Color.clear, timer.progress);
			yield return null;
		}

		shieldGraphic.enabled = false;

		running = false;
		currentItem = ItemType.none;
		stats.ResetDamageModifier();
		activeShield.enabled = false;
	}

	/// <summary>
	/// Timer of the active effect. Each effect replaces it, and StopCurrent replaces it with a
	/// zero-length timer.
	/// </summary>
	Timer currentTimer;

	public float currentTimerProgress {
		get {
			return currentTimer.progress;
		}
	}

	public void SwapWeapon(bool up) {
		// An empty list returns early. Otherwise step is +1 for up and -1 otherwise, and the
		// switch sound plays on every swap.
		if (constructs.Count < 1) return;

		int step = -1;
		if (up) step = 1;
	
		current = Utils.CyclicAdd(current, step, constructs.Count);
		snd_switchWeapon.PlayOnce();
	}
}
