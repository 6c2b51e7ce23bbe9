// Show tips in the mission info

using UnityEngine;
using System.Collections;

public class GLMissionTip : InterfaceElement 
{
	public string[] tips;
	
	public float cycleTime = 5f;
	public float transitionTime = 0.6f;

    /// <summary>
    /// Index of the tip on show, -1 until DoTips picks one; it is passed as the index to avoid on
    /// the next pick.
    /// </summary>
    protected int tip = -1;

    public override bool SelfRendering
    {
        // nothing to see here
        get
        {
            return false;
        }
    }

    // do the tips
	IEnumerator DoTips() 
	{
        // Without autoElement there is no text alpha to fade, and an empty list has nothing to
        // show, so the coroutine ends at once.
        if (autoElement == null || tips.Length == 0) yield break;

        autoElement.textAlpha = 1;

		// A single tip is shown fully opaque and never cycled.
		if (tips.Length == 1)
		{
			element.content.text = tips[tip = 0];
			yield break;
		}


		// Each cycle picks a tip other than the last, fades it in over half of transitionTime,
		// holds it for cycleTime, then fades it out over the other half.
		while(true) 
		{
			element.content.text = tips[tip = Utils.PickRandomNotSame(0, tips.Length, tip)];
			
			Timer t = new Timer(transitionTime / 2);
			while(t)
			{
				autoElement.textAlpha = 1 - Mathf.Cos(t.progress * Mathf.PI * 0.5f);
				yield return null;
			}
			autoElement.textAlpha = 1;
			
			yield return new WaitForSeconds(cycleTime);
			
			t = new Timer(transitionTime / 2);
			while(t)
			{
				autoElement.textAlpha = 1 - Mathf.Sin(t.progress * Mathf.PI * 0.5f);
				yield return null;
			}
			autoElement.textAlpha = 0;
			
		}
	}

    // load and stop loading tips
	public override void OnScreenStateChange(bool shown) 
	{
		if (shown)
		{
			StartCoroutine(DoTips());
		}
		else
		{
			// Hiding stops the loop, and showing again starts a fresh DoTips.
			StopAllCoroutines();
		}
	}
	
}
