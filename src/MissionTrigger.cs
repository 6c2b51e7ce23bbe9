/*
 * Completes when a Player-tagged collider enters the trigger, but only while the state is active.
 */
using UnityEngine;

public class MissionTrigger : MissionState
{
	
	private bool isOn;
	
	public override void OnActivate()
	{
		
		isOn = true;
		
	}
	public override void OnDeactivate()
	{
		
		isOn = false;
		
	}
	
	private void OnTriggerEnter(Collider c)
	{
		
		if (!isOn || c.tag != "Player")
		{
			
			return;
			
		}
		
		completed = true;
		
	}
	
}
