/*
 * A laser fence that is visible and solid while active, and hidden with a pass-through trigger
 * collider while inactive.
 */
using UnityEngine;

public class BlockingLaserFence : LaserFence
{
	public override void OnActivate()
	{
		Show();
		collider.isTrigger = false;
	}

	public override void OnDeactivate()
	{
		collider.isTrigger = true;
		Hide();
	}
}
