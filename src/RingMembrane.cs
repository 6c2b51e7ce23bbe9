/*
 * Membrane part of a ring: it passes player trigger entries to its Ring, shrinks away after a
 * scored entry, and animates colour changes while publishing their progress. RingNormal samples
 * that progress at the moment of a hit, so it can score touches made mid-transition. Reset undoes
 * Vanish when the ring's cycle restarts.
 */
using UnityEngine;
using System.Collections;

public class RingMembrane : MonoBehaviour
{
	public Ring ring;
	protected Vector3 normalScale;
	
	/// <summary>
	/// A value of 1 means no colour change is running; ChangeColor drives it from 0 to 1.
	/// </summary>
	protected float colorChangeProgress = 1.0F;
	
	public float ColorChangeProgress { 
		get { return colorChangeProgress; }
	}
	
	private void Awake()
	{
		normalScale = Utils.CopyVector3(gameObject.transform.localScale);
	}
	
	public void Reset()
	{
		gameObject.transform.localScale = normalScale;
		gameObject.renderer.enabled = true;
	}
	
	public void OnTriggerEnter(Collider c)
	{
		if (c.gameObject.tag == "Player") {
			ring.MembraneTrigger(c);
		}
	}
	
	/// <summary>
	/// Shrinks linearly to near zero over the given time, then hides the renderer; Reset restores
	/// both.
	/// </summary>
	public IEnumerator Vanish(float time)
	{	
		Timer t = new Timer(time);
		Vector3 zero = new Vector3(0.001f,0.001f,0.001f);
		
		while (t) {
			gameObject.transform.localScale = Vector3.Lerp(normalScale, zero, t.progress);
			yield return null;
		}
		
		gameObject.transform.localScale = zero;
		gameObject.renderer.enabled = false;
	}
	
	public void SetColor(Color c)
	{
		Utils.SetColor(renderer.material, c);
	}
	
	/// <summary>
	/// Ease-out blend from the current colour to b that exposes the timer's progress while it runs.
	/// At the end it sets the final colour and a progress of 1.
	/// </summary>
	public IEnumerator ChangeColor(Color b, float time)
	{
		Color a = Utils.GetColor(renderer.material);
		Timer t = new Timer(time);
		
		colorChangeProgress = 0.0F;
		
		while (t) {
			colorChangeProgress = t.progress;
			Utils.SetColor(renderer.material, Color.Lerp(a, b, Mathf.Sin(t.progress * Mathf.PI * 0.5f)));
			yield return null;
		}
		
		Utils.SetColor(renderer.material, b);
		colorChangeProgress = 1.0F;
	}
}
