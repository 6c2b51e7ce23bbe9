/*
 * Melee hit volume toggled by isDeadly. While harmless, enemy-tagged colliders entering the
 * trigger are queued in insiders. Setting it deadly plays the swing sound, hits the queued
 * colliders and turns the trail on. Switching back clears visited, so the next swing can hit the
 * same characters again. Appear and Disappear scale the object in or out over appearTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LanveTixMeleeWeapon : BulletBase {
	private ManagedClip hitSound;
	private ManagedClip swooshSound;

	private TrailRenderer trail;

	public bool _isDeadly;
	/// <summary>
	/// Characters already hit during the current deadly period, so each is hit once per swing.
	/// </summary>
	private List<CharacterStatus> visited = new List<CharacterStatus>();
    /// <summary>
    /// Enemy colliders inside the trigger while harmless; removed again when they exit.
    /// </summary>
    private List<Collider> insiders = new List<Collider>();

	public float appearTime = 0.3f;
	public float startScale = 0.1f;

	public bool isDeadly {
		get { return _isDeadly; }
		set {
			_isDeadly = value;
			if (_isDeadly) {
				swooshSound.PlayOnce();
                foreach (Collider l in insiders)
                {
                    Hit(l);
                }
                insiders.Clear();
			}
			else {
				visited.Clear();
			}
			if(trail != null)
				trail.enabled = _isDeadly;
		}
	}

	// Use this for initialization
	void Start () {
		hitSound = ManagedAudio.GetClip("punch");
		swooshSound = ManagedAudio.GetClip("swing");

		trail = GetComponentInChildren<TrailRenderer>();
	}

	void Hit(Collider c) {
		// The hit sound plays before any checks, so it also sounds for skipped or already visited
		// targets.
		hitSound.PlayOnce();
		
		if(c) {
			CharacterStatus cs = c.transform.GetComponentInParents<CharacterStatus>();

			// Only a CharacterStatus is remembered, so colliders without one are each hit.
			if(cs == null || !visited.Contains(cs)) {
				if(cs != null)
					visited.Add(cs);

				if(cs != null)
					cs.SendMessage("HitByBullet", this, SendMessageOptions.DontRequireReceiver);
				else
					c.SendMessage("HitByBullet", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Public so WhipTrigger can forward entries from child colliders.
	/// </summary>
	public void OnTriggerEnter(Collider c)
    {
		if (c.gameObject.tag == "Enemy")
        {
            if (isDeadly) Hit(c);
            else insiders.Add(c);
		}
	}

    private void OnTriggerExit(Collider c)
    {
        if (c.gameObject.tag  == "Enemy")
        {
            insiders.Remove(c);
        }
    }

	public Coroutine Appear() {
		// With the default startScale 0.1 this grows from 0.1 to 1 over appearTime.
		return StartCoroutine(AppearImpl(Vector3.one*startScale, Vector3.one));
	}

	public Coroutine Disappear() {
		return StartCoroutine(AppearImpl(Vector3.one, Vector3.one*startScale));
	}

	IEnumerator AppearImpl(Vector3 src, Vector3 dst) {
		Timer timer = new Timer(appearTime);

		transform.localScale = src;
		while(timer) {
			transform.localScale = Vector3.Lerp(src, dst, timer.progress);
			yield return null;
		} transform.localScale = dst;

	}
	IEnumerator DisappearImpl() {
		Timer timer = new Timer(appearTime);

		while(timer) {
			yield return null;
		}
	}
}
