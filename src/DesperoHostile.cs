/*
 * Drives an enemy through separately started coroutines: arc flights between its start position
 * and safeSpot, a shield fade that toggles immortality, facing and repeated blasts while shooting,
 * and death. Bullets reduce hp only while it is neither dead nor immortal. At zero hp, every
 * coroutine stops and Die runs, which also tells every AIObject to die. Callers get Coroutine
 * handles so they can wait on a flight or a shield fade.
 */
using UnityEngine;
using System.Collections;

public class DesperoHostile : MonoBehaviour {
	public float arcOffset = 10f;

	public float flightTime = 5f;
	public float shootTime = 20f;
	public float timeBetweenShots = 1f;

	public float maxHitpoints = 1500.0f;
	public Transform safeSpot;

	AnimationProperties props;
	public Transform target;
	Animation anim;
	float hp;

	public float hitpointPercentage {
		get {
			return hp / maxHitpoints;
		}
	}

	public string[] hits = new string[]{"hurt 1","hurt 2"};

	public int hitsPerRelocate= 3;

	Vector3 startPos;

	public Renderer shield;

	void Start() {
		maxHitpoints *= GameSettings.GetHitpointModifier();

		hp = maxHitpoints;
		target = GameObject.FindWithTag("Player").transform;

		startPos = transform.position;

		anim = GetComponentInChildren<Animation>();
		props = GetComponentInChildren<AnimationProperties>();
		SetImmortal(false);
	}

	bool immortal;

	public bool dead;

	public Coroutine SetImmortal(bool on) {
		return StartCoroutine(SetImmortalImpl(on, 1.0f));
	}

	/// <summary>
	/// Turning on enables the shield and immortality before the fade. Turning off clears them only
	/// after the alpha reaches zero, so the enemy stays immune for the whole fade.
	/// </summary>
	IEnumerator SetImmortalImpl(bool on, float duration) {
		if (on) {
			shield.enabled = true;
			immortal = true;
		}

		var from = on ? 0f : 1f;
		var to = 1f - from;
		var c = Utils.GetColor(shield.material);

		var timer = new Timer(duration);
		while(timer) {
			c.a = Mathf.Lerp(from, to, timer.progress);
			Utils.SetColor(shield.material, c);

			yield return null;
		}

		if (!on) {
			shield.enabled = false;
			immortal = false;
		}
	}

	public Coroutine FlyToSafeSpot() {
		return StartCoroutine("FlyToImpl");
	}

	IEnumerator FlyToImpl() {
		yield return SetImmortal(true);
		yield return StartCoroutine("FlyTo", safeSpot.position);
	}

	public Coroutine FlyToPlatform() {
		return StartCoroutine("FlyBackImpl");
	}

	IEnumerator FlyBackImpl () {
		yield return SetImmortal(false);
		yield return StartCoroutine("FlyTo", startPos);
	}

	public Coroutine StartShooting() {
		StartCoroutine("Focus");
		return StartCoroutine("Shoot");
	}

	public void StopShooting() {
		StopCoroutine("Shoot");
		StopCoroutine("Focus");
	}

	public void StartTelekinesis() {
		anim.CrossFade("telekinesis", props.GetFadeInTime("telekinesis"));
	}

	public void StopTelekinesis() {
		anim.Blend("telekinesis", 0f, props.GetFadeInTime("telekinesis"));
	}

	/// <summary>
	/// Subtracts the bullet damage and plays a random hurt animation. At hp zero or below, it stops
	/// all coroutines, including any flight or shooting, before starting Die.
	/// </summary>
	void HitByBullet(Bullet bullet) {
		if (dead || immortal) {
			return;
		}

		hp -= bullet.damage;

		SendMessage("OnHit");

		string h = (string)Utils.PickRandom(hits);
		anim.CrossFade(h, props.GetFadeInTime(h));

		if (hp <= 0f) {
			StopAllCoroutines();
			StartCoroutine("Die");
		}
	}

	IEnumerator Die() {
		dead = true;
		yield return Utils.PlayAnimation(anim, "death", 0.3f);
		anim.CrossFade("deathloop", 0.3f);

		foreach (AIObject ai in FindObjectsOfType(typeof(AIObject))) {
			ai.SendMessage("Die");
		}
	}

	IEnumerator Focus() {
		if (dead) {
			yield break;
		}

		// Turns toward the target on the horizontal plane each frame until dead; StopShooting ends
		// it.
		while (!dead) {
			transform.forward = Utils.FlattenY (target.position - transform.position);
			yield return null;
		}
	}

	IEnumerator Shoot() {
		if (dead) {
			yield break;
		}

		Timer timer = new Timer(shootTime);
		// The timer is only checked between shots, so the last blast and pause can run past
		// shootTime.
		while (timer && !dead) {
			yield return Utils.PlayAndFadeOutAnimation(anim, "blast",props.GetFadeInTime("blast"), props.GetFadeInTime("blast"));
			yield return new WaitForSeconds(timeBetweenShots);
		}
	}

	IEnumerator FlyTo(Vector3 pos) {
		if (dead) {
			yield break;
		}

		yield return Utils.PlayAnimation(anim, "jump prep", props.GetFadeInTime("jump prep"));
		anim.CrossFade("jump up", props.GetFadeInTime("jump up"));

		// The path splits at a peak arcOffset above the midpoint into two cubic Bezier halves,
		// each timed over half of flightTime. For example, flightTime 5 gives 2.5 seconds up and
		// 2.5 seconds down.
		Vector3 intermediate = (transform.position + pos) * 0.5f + Vector3.up * arcOffset;

		Vector3 tangentA = Vector3.up;
		Vector3 tangentB = Utils.FlattenY(pos - transform.position).normalized;
		Vector3 tangentC = -Vector3.up;

		var bezAB = new Bezier(transform.position, transform.position + tangentA, intermediate - tangentB, intermediate);
		var bezBC = new Bezier(intermediate, intermediate + tangentB, pos + tangentC, pos);

		var timer = new Timer (flightTime * 0.5f);
		while (timer && !dead) {
			transform.position = bezAB.Evaluate(timer.progress);
			yield return null;
		}

		anim.CrossFade ("fall down", props.GetFadeInTime("fall down"));

		timer = new Timer (flightTime * 0.5f);
		while (timer && !dead) {
			transform.position = bezBC.Evaluate(timer.progress);
			yield return null;
		}

		// Snaps to pos even if a loop ended early on death or the last progress fell short of 1.
		transform.position = pos;
		anim.Blend ("fall down", 0, 0.5f);
	}

}
