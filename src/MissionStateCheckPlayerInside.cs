using UnityEngine;

/// <summary>
/// Checks if the the player is inside a specific <see cref="TriggerPlayerInside"/>,
/// then registers as a failure if it's not.
/// </summary>
public class MissionStateCheckPlayerInside : MissionState
{

	/// <summary>
	/// The player.
	/// </summary>
	public GameObject player;

	/// <summary>
	/// The trigger object that has a <see cref="TriggerPlayerInside"/> script attached.
	/// </summary>
	public GameObject trigger;
	private TriggerPlayerInside tpi;
	
	public override void Initialize ()
	{
		
		tpi = trigger.GetComponent<TriggerPlayerInside>();
		
	}
	
	public override void OnActivate ()
	{

		if (tpi.playerInside)
		{

			completed = true;

		}
		else
		{

			player.SendMessage("Die", null, SendMessageOptions.DontRequireReceiver);

		}

	}
	
}
