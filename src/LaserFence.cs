/*
 * Fades the material alpha of a list of beam renderers in or out over fadeTime. Renderers are
 * enabled before a fade-in and disabled after a fade-out, and Initialize must supply the list
 * before Show or Hide runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserFence : MonoBehaviour
{
	protected List<Renderer> beamRenderers;
	public float fadeTime = 0.3f;
	private bool fading = false;

	public void Initialize(List<Renderer> ren)
	{
		beamRenderers = ren;
	}

	protected void Show()
	{
		StartCoroutine(FadeImpl(1.0f));
	}

	protected void Hide()
	{
		StartCoroutine(FadeImpl(0.0f));
	}

	IEnumerator FadeImpl(float to)
	{
		// If a fade is already running, this waits for it to finish, so Show and Hide calls queue
		// in order instead of fighting over the alpha.
		while (fading)
		{
			yield return null;
		}

		fading = true;

		if (to == 1.0f)
		{
			foreach (Renderer r in beamRenderers)
			{
				r.enabled = true;
			}
		}

		Timer t = new Timer(fadeTime);
		while (t)
		{
			foreach (Renderer r in beamRenderers)
			{
				Color c = Utils.GetColor(r.material);
				// A fade-in (to 1) lerps alpha from 0 to 1, and a fade-out (to 0) lerps it from 1
				// to 0.
				c.a = Mathf.Lerp(1.0f - to, to, t.progress);
				Utils.SetColor(r.material, c);
			}

			yield return null;
		}

		if (to == 0.0f)
		{
			foreach (Renderer r in beamRenderers)
			{
				r.enabled = false;
			}
		}

		fading = false;
	}

	public virtual void OnActivate()
	{
		// The coroutine is started by name, which lets the matching StopCoroutine("Run") in
		// OnDeactivate stop it.
		StartCoroutine("Run");
	}

	public virtual void OnDeactivate()
	{
		StopCoroutine("Run");
	}
}
