/*
 * A trigger-based laser fence that damages the player while it is firing. Run alternates between
 * firingDuration seconds visible and firing and idleDuration seconds hidden, after an initial
 * startOffset. A separate DamagePlayer loop hits whoever entered the trigger every damageInterval,
 * but only while firing is set. The trigger callbacks track that player. OnActivate and
 * OnDeactivate start and stop the Run cycle.
 */
using UnityEngine;
using System.Collections;

public class DeadlyLaserFence : LaserFence
{
	bool						_firing;
	ManagedClip					damageClip;
	CharacterStats				insider;
	public GameObject			smokePrefab;
	bool						running;

	public float				startOffset = 1f;
	public float				firingDuration = 2f;
	public float				idleDuration = 3f;
	float						_damageModifier = 1f;
	public string				damageSoundId = "laserfencedamage";
	public string				playerTag = "Player";
	float						laserDamageDefault = 50f;
	public float				laserDamage = 50f;
	public float				damageInterval = 0.2f;

	bool firing
	{
		get {return _firing;}
		set
		{
			if (_firing != value)
				_firing = value;
		}
	}

	void Start()
	{
		CalculateDamage();
		collider.isTrigger = true;
		StartCoroutine("DamagePlayer");
		damageClip = ManagedAudio.GetClip(damageSoundId);
	}

	void CalculateDamage()
	{
		// Damage scales the 50 default by both modifiers. For example, a modifier of 1 and a game
		// setting of 0.5 give 25. This overwrites any inspector value in laserDamage, and setting
		// damageModifier recomputes it.
		laserDamage = _damageModifier * laserDamageDefault * GameSettings.GetDamageModifier();
	}

	public float damageModifier
	{
		get {return _damageModifier;}
		set
		{
			_damageModifier = value;
			CalculateDamage();
		}
	}

	void OnTriggerEnter(Collider c)
	{
		// The CharacterStats is searched on the collider and its parents. Only one player is
		// tracked at a time, and exit clears it.
		if (c.tag == playerTag)
			insider = Utils.GetComponentInParents<CharacterStats>(c.transform);
	}

	/// <summary>
	/// This loop ticks for the component's lifetime, independent of Run. A player inside during
	/// idle phases takes no damage.
	/// </summary>
	IEnumerator DamagePlayer()
	{
		while (true)
		{
			if (insider != null && firing)
			{
				insider.Hit(laserDamage);
				insider.SendMessage("LaserHitEffect", null, SendMessageOptions.DontRequireReceiver);
				if (damageClip != null)
					damageClip.PlayOnce(gameObject);
			}
			yield return new WaitForSeconds(damageInterval);
		}
	}

	void OnTriggerExit(Collider c)
	{
		if (c.tag == playerTag)
			insider = null;
	}

	public override void OnActivate()
	{
		StartCoroutine("Run");
	}

	public override void OnDeactivate()
	{
		StopCoroutine("Run");
		Hide();
		firing = false;
		running = false;
	}

	protected IEnumerator Run()
	{
		// The running flag keeps repeated activations from starting parallel cycles. OnDeactivate
		// clears it along with stopping the coroutine.
		if (running)
			yield break;

		running = true;
		Hide();
		firing = false;

		yield return new WaitForSeconds(startOffset);

		// An idleDuration of 0 leaves the fence permanently showing and firing. The coroutine ends
		// with running still true, so only a deactivation allows a restart.
		if (idleDuration == 0)
		{
			// always on
			firing = true;
			Show();
		}
		else
		{
			while (true)
			{
				firing = true;
				Show();
				yield return new WaitForSeconds(firingDuration);

				firing = false;
				Hide();
				yield return new WaitForSeconds(idleDuration);
			}
		}
	}
}
