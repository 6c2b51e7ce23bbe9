/*
 * Pulses the alpha of each listed renderer's material color on a sine wave, and can blend the RGB
 * toward a target color while the alpha keeps pulsing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimateAlpha : MonoBehaviour
{
	public bool findRenderersInChildren;
	public List<Renderer> renderers;
	public float speed = 4.0f;
	public float offset = 0.2f;
	
	void Start()
	{
		if(findRenderersInChildren)
		{
			// Child renderers are added to any already assigned in the inspector, so the list can
			// hold both, and this includes a renderer on this object itself.
			renderers.AddRange(GetComponentsInChildren<Renderer>());
		}
		StartCoroutine("Run");
	}
	
	IEnumerator Run()
	{
		for(;;)
		{
			foreach(var r in renderers)
			{
				var c = r.material.color;
				// Alpha swings between offset and 1 + offset, refreshed every 0.05 seconds; with
				// offset 0.2 it runs from 0.2 up to 1.2.
				c.a = ((Mathf.Sin(Time.time*speed) + 1) / 2.0f)+offset;
				r.material.color = c;
			}
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	public void LerpToColor(Color c, float time)
	{
		// Coroutines cannot start on an inactive object, so the color is set at once instead of
		// blended.
		if(!gameObject.active)
		{
			for(int i = 0; i < renderers.Count; i++)
			{
				renderers[i].material.color = c;
			}
		}
		else
		{
			StartCoroutine(LerpToColorImpl(c,time));
		}
	}
	
	IEnumerator LerpToColorImpl(Color target, float time)
	{
		yield return null;
		var startTime = Time.time;
		var startCols = new Color[renderers.Count];
		for(int i = 0; i < renderers.Count; i++)
			startCols[i] = renderers[i].material.color;
		while(Time.time - startTime < time)
		{
			for(int i = 0; i < renderers.Count; i++)
			{
				var c = Color.Lerp(startCols[i],target,(Time.time-startTime)/time);
				// Keeps the alpha the Run pulse set, so the blend changes only RGB.
				c.a = renderers[i].material.color.a;
				renderers[i].material.color = c;
			}
			yield return null;
		}
	}
	
	void SetActive(bool to)
	{
		StopCoroutine("Run");
		if(to)
			StartCoroutine("Run");
	}
}
