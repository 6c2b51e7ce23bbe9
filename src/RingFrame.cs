/*
 * Frame part of a ring: it passes player trigger entries to its Ring and tints the material slot
 * chosen by coloredMaterialIndex, either at once or with an animated change.
 */
using UnityEngine;
using System.Collections;

public class RingFrame : MonoBehaviour {
	public Ring ring;
	public int coloredMaterialIndex;
	
	public void OnTriggerEnter(Collider c)
	{	
		if (c.gameObject.tag == "Player") {
			ring.FrameTrigger(c);
		}
	}
	
	public void SetColor(Color c)
	{
		renderer.materials[coloredMaterialIndex].color = c;
	}
	
	/// <summary>
	/// Spends the first 20% of the time fading to black and the rest blending toward b by
	/// sin(p·8.5π). Color.Lerp clamps, so negative sine values hold the start colour and the frame
	/// flickers several times before the sine reaches 1. A time of 0.3 gives 0.06 s, then 0.24 s.
	/// </summary>
	public IEnumerator ChangeColor(Color b, float time)
	{
		float ta = time*0.2f;
		Timer t = new Timer(ta);
		Color a = renderer.materials[coloredMaterialIndex].color;
		
		while (t) {
			renderer.materials[coloredMaterialIndex].color = Color.Lerp(a, Color.black, Mathf.Sin(t.progress * Mathf.PI * 0.5f));
			yield return null;
		}
		
		a = renderer.materials[coloredMaterialIndex].color;
		t = new Timer(time-ta);
		
		while (t) {
			renderer.materials[coloredMaterialIndex].color = Color.Lerp(a, b, Mathf.Sin(t.progress * Mathf.PI *  8.5f));
			yield return null;
		}
	}
}
