/*
 * Shows a solid bridge only while the player's current item is flight. Update polls the inventory.
 * Switching on makes the collider solid and fades the renderers in. Switching off fades them out,
 * then makes the collider a trigger again and hides the renderers. The activated flag is set at
 * the start of each switch, so each change of item starts only one coroutine.
 */
using UnityEngine;
using System.Collections;

public class PlasmaBridge : MonoBehaviour
{
	bool activated = false;
	LanveTixInventory inventory;
	Renderer[] rens;

	void Start ()
	{
		collider.isTrigger = true;
		rens = GetComponentsInChildren<Renderer> ();
		inventory = GameObject.FindWithTag ("Player").GetComponent <LanveTixInventory> ();

		foreach (var ren in rens)
		{
			ren.enabled = false;
		}
	}

	IEnumerator SwitchOn ()
	{
		activated = true;
		collider.isTrigger = false;

		foreach (var r in rens)
		{
			r.enabled = true;
		}

		yield return StartCoroutine (FadeTo (0, 1, 1.0f));
	}

	IEnumerator SwitchOff ()
	{
		activated = false;

		yield return StartCoroutine (FadeTo (1, 0, 1.0f));

		// The collider stops blocking only after the fade-out ends, whereas switching on makes it
		// block before the fade-in.
		collider.isTrigger = true;
		
		foreach (var r in rens)
		{
			r.enabled = false;
		}
	}

	IEnumerator FadeTo (float src, float tgt, float duration)
	{
		var timer = new Timer (duration);

		while (timer)
		{
			foreach (var r in rens)
			{
				var col = Utils.GetColor (r.material);
				// Alpha follows the timer's progress. For example, fading from 0 to 1 at progress
				// 0.25 gives alpha 0.25.
				col.a = Mathf.Lerp (src, tgt, timer.progress);
				Utils.SetColor (r.material, col);
			}

			yield return null;
		}

		// Sets the exact target alpha after the loop, because the last frame's progress may stop
		// short of 1.
		foreach (var r in rens)
		{
			var col = Utils.GetColor (r.material);
			col.a = tgt;
			Utils.SetColor (r.material, col);
		}
	}

	void Update ()
	{
		if (!activated)
		{
			if (inventory.currentItem == ItemType.flight)
			{
				StartCoroutine ("SwitchOn");
			}
		} else if (inventory.currentItem != ItemType.flight)
		{
			StartCoroutine ("SwitchOff");
		}
	}
}
