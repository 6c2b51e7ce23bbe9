/*
 * Each frame, picks as an auto-aim target the enemy closest to the aim axis inside a forward cone,
 * then handles weapon-swap input, the overheat HUD message and Fire1. Firing is a coroutine that
 * loops the active construct's attack animations. On each loop it calls FireProjectile, or only
 * UpCooldown for a construct with no projectile, until interrupt is set. Update sets interrupt on
 * release, overheat, death, game over or a weapon swap. running and onHold allow at most one
 * active Firing loop and one waiting. Start caches sibling components and keeps Update idle for
 * the first frame.
 */
using UnityEngine;
using System.Collections;

public class LanveTixPlanetShot : MonoBehaviour {

	public Transform shotSource;
	public float repeatRate = 0.2f;
	public GUIStyle focusStyle;

	ManagedClip shotSound;
	float lastBulletTime;
	public RingBurst burst;
	public RingShine shine;

	public float power = 100f;

	public float fieldOfView = 35f;
	public float coneCutoff = 3f;
	public float maximumRange = 5f;
	public float nearRange = 0.1f;

	public float range = 25f;

	Vector3 aimVector;

	/// <summary>
	/// Last direction reported by GetWeaponSwapInput. Because it is static, every instance shares
	/// it.
	/// </summary>
	static int scrollDir;

	Vector3 aimDirection {
		get {
			return transform.forward;
		}
	}

	/// <summary>
	/// Shots go toward the flattened direction of the locked target when there is one, and straight
	/// forward otherwise.
	/// </summary>
	Vector3 targetDirection {
		get {
			if (_target != null) {
				return aimVector;
			}
			else return aimDirection;
		}
	}

	GameObject _target;
	GameObject target {
		get {
			return _target;
		}
		set {
			if (value != _target) {
				_target = value;
			}
		}
	}

	bool skipUpdate = true;

	AnimationProperties props;
	Animation anim;
	LanveTixInventory inventory;
	LanveTixAnimation gla;
	LanveTixControllerJnD control;

	protected Translator translator;
	ManagedClip heatSound;

	IEnumerator Start() {
		props = GetComponentInChildren<AnimationProperties>();
		anim = GetComponentInChildren<Animation>();
		inventory = GetComponentInChildren<LanveTixInventory>();
		gla = GetComponentInChildren<LanveTixAnimation>();
		control = GetComponentInChildren<LanveTixControllerJnD>();
		heatSound = ManagedAudio.GetClip("constructoverheat");
		translator = Languages.GetTranslator("constructs");
		// Sine of the field of view, used as the cone's slope. For example, 35° gives about 0.574.
		coneAngle = Mathf.Sin(fieldOfView * Mathf.Deg2Rad);
		stats = GetComponentInChildren<CharacterStats>();

		// Waits one frame before Update may run.
		yield return null;
		skipUpdate = false;
	}

	/// <summary>
	/// Last canFire value shown on the HUD, so the overheat message only changes when canFire
	/// flips.
	/// </summary>
	bool msg;

	/// <summary>
	/// Waits until the attack animation reaches the construct's launch fraction. If a swap
	/// interrupted firing and the construct changed during that wait, no shot is fired and no
	/// cooldown is added.
	/// </summary>
	IEnumerator FireProjectile(AnimationDefinition def, string current) {	

		var cur = inventory.activeConstruct;
		while (anim[current].normalizedTime < def.projectileLaunchFraction) {
			yield return null;
		}
			
		if (interrupt && inventory.activeConstruct != cur) yield break;
		inventory.UpCooldown();

		burst.Burst();
		GameObject go = (GameObject)Instantiate(inventory.activeConstruct.projectilePrefab, shotSource.position, Quaternion.identity);

		if (inventory.activeConstruct.attachToHand) {
			go.transform.parent = shotSource;
		}

		var c = go.GetComponentInChildren<BulletBase>();

		if (c != null) {
			c.source = gameObject;
			c.Ignore(gameObject);
			c.damage = inventory.activeConstruct.damage;
		}

		var rigid = go.rigidbody;
		if (rigid != null && inventory.activeConstruct.addForce) {
			rigid.AddForce(targetDirection * power);
			go.transform.forward = targetDirection;
		}

		lastBulletTime = Time.time;

		// An empty soundName means a silent shot.
		if (inventory.activeConstruct.soundName != string.Empty) {
			shotSound = ManagedAudio.GetClip(inventory.activeConstruct.soundName);			
			shotSound.PlayOnce();
		}	
	}
	void CommunicateOverheat() {
		heatSound.PlayOnce();
		HUD.instance.Blink();
	}

	float coneAngle;

	protected CharacterStats stats;

	bool interrupt;
	bool running;
	bool onHold;

	IEnumerator Firing() {

		// If a call is already waiting, this one ends at once. Otherwise it waits for the running
		// loop to finish before taking over.
		if (onHold) yield break;
		onHold = true;
		while (running) yield return null;
		running = true;
		onHold = false;
		interrupt = false;

		// Constructs with blockMovement turn off the controls for the whole firing run, and they
		// are turned back on at the end.
		bool revertControls = inventory.activeConstruct.blockMovement;
		if (revertControls) {
			control.SetControls(false);
		}

		// Example: last shot 0.05 s ago with repeatRate 0.2 gives a wait of 0.15 s before the
		// first attack.
		float transpired = Time.time - lastBulletTime;

		if (transpired < repeatRate) {
			yield return new WaitForSeconds(repeatRate - transpired);				
		}

		string current = string.Empty;
		bool first = true;

		while (!interrupt) {

			var def = (AnimationDefinition)Utils.PickRandom(inventory.activeConstruct.animationDefinitions);

			// Uses the partial clip when not standing and the definition has one, and the full
			// clip otherwise.
			current = gla.mode != AMode.stand && def.partialVersion != string.Empty? def.partialVersion : def.name;

			float factor = 1f + GameSettings.GetConstructSpeed();

			// Only the first cycle starts at startOfFirstAnim and sets the speed from the
			// construct speed factor. Later cycles rewind to time 0.
			if (first) {
				anim[current].normalizedTime = def.startOfFirstAnim;
				anim[current].speed = props.GetBaseSpeed(current) * factor;
			}
			else {
				anim[current].time = 0;
			}

			anim.CrossFade(current, props.GetFadeInTime(current));

			if (inventory.activeConstruct.playStrikeAnimation) {
				Animation striker = shotSource.GetComponentInChildren<Animation>();
				AnimationProperties strikerProps = striker.GetComponentInChildren<AnimationProperties>();
				striker["strike"].speed = strikerProps.GetBaseSpeed("strike")*factor;
				striker.Rewind();
				striker.CrossFade("strike", strikerProps.GetFadeInTime("strike"));
			}

			if (inventory.activeConstruct.projectilePrefab != null) {
				yield return StartCoroutine(FireProjectile(def, current));
			}
			else {
				inventory.UpCooldown();
			}

			// Waits for one full play of the clip, then wraps normalizedTime back into 0–1.
			while (anim[current].normalizedTime < 1f) {
				yield return null;
			}
			anim[current].normalizedTime %= 1;

			if (!Input.GetButton("Fire1")) {
				interrupt = true;
			}

			// If firing stops during the first cycle, first stays true and the overheat feedback
			// below is skipped.
			if (!interrupt) 
				first = false;
		}

		if (!first && interrupt && !inventory.canFire) CommunicateOverheat();

		// Freezes the clip and fades its weight to 0 over 0.1 s. The speed is then restored before
		// Stop, so the next play runs at its normal speed.
		if (current != string.Empty) {
			float speed = anim[current].speed;
			anim[current].speed = 0f;

			anim.Blend(current, 0f, 0.1f);
			yield return new WaitForSeconds(0.1f);

			anim[current].speed = speed;

			anim.Stop(current);
		}
		
		if (revertControls) {
			control.SetControls(true);
		}
		
		running = false;
	}

	GameObject weapon;

	/// <summary>
	/// The old weapon's Disappear result is yielded before the weapon is destroyed. A positive
	/// scrollSign swaps up.
	/// </summary>
	IEnumerator CreateWeapon(float scrollSign) {

		if (weapon != null) {
			yield return weapon.GetComponent<LanveTixMeleeWeapon>().Disappear();
			Utils.SafeDestroy(weapon);
		}

		inventory.SwapWeapon(scrollSign > 0);

		if (inventory.activeConstruct.weaponPrefab != null) {
			weapon = (GameObject)Instantiate(inventory.activeConstruct.weaponPrefab, Vector3.zero, Quaternion.identity);
			weapon.transform.parent = shotSource.transform;
			weapon.transform.localPosition = Vector3.zero;
			weapon.transform.localRotation = Quaternion.identity;

			LanveTixMeleeWeapon mwp = weapon.GetComponent<LanveTixMeleeWeapon>();
			mwp.Ignore(gameObject);
			mwp.damage = inventory.activeConstruct.damage;
			mwp.source = gameObject;
			mwp.Appear();

			if (inventory.canFire) {
				HUD.instance.RemoveMessage();
			}
			else {
				HUD.instance.CooldownWarning(translator.Translate("Overheated"));	
			}
		}
	}

	/// <summary>
	/// Combines the inverted scroll wheel with the WeaponSwap axis into -1, 0 or 1. A value is
	/// returned only when it differs from the last call, so a held input swaps once. Example: 1, 1,
	/// 0 across three frames returns 1, 0, 0.
	/// </summary>
	public static int GetWeaponSwapInput() {

		int l = 0;
		float f = -Input.GetAxisRaw("Mouse ScrollWheel") - Input.GetAxis("WeaponSwap");

		if (f < 0) {
			l = -1;
		}
		else if (f > 0) {
			l = 1;
		}

		if (l != scrollDir) {
			scrollDir = l;
			return l;
		}

		return 0;
	}

	void Update() {

		if (skipUpdate) return;

		GameObject[] ens = GameObject.FindGameObjectsWithTag("Enemy");
		Vector3 x = shotSource.position;

		var normalPlane = new Plane(transform.up, x);
		var rightPlane = new Plane(transform.right, x);
		var forwardPlane = new Plane(transform.forward, x);

		float minAngle = float.PositiveInfinity;
		GameObject most = null;

		foreach (GameObject other in ens) {

			Vector3 pos = other.transform.position;

			// Enemies behind the plane through the shot source are skipped.
			if (!forwardPlane.GetSide(pos)) continue;

			// The distances to the up-facing plane and the right-facing plane give the offset from
			// the forward axis. orthogonalComponent is the length of that offset.
			var componentVector = new Vector2(normalPlane.GetDistanceToPoint(pos), rightPlane.GetDistanceToPoint(pos));

			float forwardComponent = (x - pos).magnitude;
			float orthogonalComponent = componentVector.magnitude;

			//this is just trig
			bool withinRange = forwardComponent < range;
			bool beyondNearRange = forwardComponent > nearRange;
			// The cone widens with distance and is capped at maximumRange. Example: distance 10,
			// coneCutoff 3, slope 0.574 gives 7.46, which is capped to 5.
			bool insideCone = orthogonalComponent < Mathf.Min(maximumRange, (forwardComponent + coneCutoff)*coneAngle);

			if (beyondNearRange && insideCone && withinRange) {
				// minAngle holds the smallest off-axis distance so far, not an angle. The enemy
				// closest to the axis wins.
				if (orthogonalComponent < minAngle) {
					minAngle = orthogonalComponent;
					most = other;
				}
			}

		}

		if (most != null) {
			_target = most.gameObject;
			// The aim is flattened by Utils.FlattenY before being normalized.
			aimVector = Utils.FlattenY(_target.transform.position - shotSource.position).normalized;
		}
		else _target = null;

		if (!ControlHandler.IngameControl) return;

		if (GameSettings.gameOver) {
			interrupt = true;
			return;
		}

		int step = GetWeaponSwapInput();

		// A swap interrupts any firing run before the new weapon is built. Update passes -step to
		// CreateWeapon.
		if (step != 0) {
			interrupt = true;
			StartCoroutine(CreateWeapon(-step));
		}

		if (msg != inventory.canFire) {
			msg = inventory.canFire;

			if (inventory.canFire) {
				HUD.instance.RemoveMessage();
			}
			else {
				HUD.instance.CooldownWarning(translator.Translate("Overheated"));	
			}
		}

		if (!stats.alive) {
			interrupt = true;
			return;
		}

		if (Input.GetButtonDown("Fire1") && inventory.canFire) {
			StartCoroutine("Firing");
		}
		else if (Input.GetButtonDown("Fire1")) {
			CommunicateOverheat();
		}

		// Releasing Fire1, or overheating mid-run, ends the Firing loop after its current cycle.
		if (Input.GetButtonUp("Fire1") || !inventory.canFire) {
			interrupt = true;
		}
	}
}
