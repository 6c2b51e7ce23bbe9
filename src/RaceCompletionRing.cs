/*
 * Finish ring: activating it tints the membrane and frame in the completion colour and scales the
 * ring in, and a player touching the membrane gets a Victory message.
 */
using UnityEngine;

public class RaceCompletionRing : Ring
{
	public override void MembraneTrigger (Collider c)
	{
		GameObject.FindWithTag("Player").SendMessage("Victory");
	}
	
	public override void Activate ()
	{
		activated = true;
		
		membrane.SetColor(RingRace.GetColor(RingRace.ColorType.CompletionRing));
		frame.SetColor(RingRace.GetColor(RingRace.ColorType.CompletionRing));
		
		StartCoroutine("Appear");
	}
	
	/// <summary>
	/// Empty, so leaving the activation range does not hide this ring once it has appeared.
	/// </summary>
	public override void Deactivate ()
	{
		
	}
}
