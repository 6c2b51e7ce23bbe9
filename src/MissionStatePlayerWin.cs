/*
 * On activation sends Victory to the assigned player, falling back to the Player-tagged object
 * when none is set.
 */
using UnityEngine;

public class MissionStatePlayerWin : MissionState
{

	public GameObject player;
	
	public override void OnActivate ()
	{
		
		if (player == null)
		{
			
			player = GameObject.FindWithTag("Player");
			
		}
		
		player.SendMessage("Victory", null, SendMessageOptions.DontRequireReceiver);
		
	}

}
