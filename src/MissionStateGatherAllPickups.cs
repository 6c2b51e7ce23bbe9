/*
 * Counts every PickupItem under objectRoots on activation and registers itself with each one; when
 * the count reaches zero, it completes and sends Victory to the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionStateGatherAllPickups : MissionState
{

	public List<GameObject> objectRoots;
	private List<PickupItem> pickups;

	public int pickupsRemaining;
	
	public GameObject player;

	public override void OnActivate ()
	{

		if (player == null)
		{

			player = GameObject.FindWithTag("Player");

		}

		pickups = new List<PickupItem>();

		foreach (GameObject objectRoot in objectRoots)
		{

			PickupItem[] children = objectRoot.GetComponentsInChildren<PickupItem>();

			pickups.AddRange(children);
		}

		pickupsRemaining = pickups.Count;

		foreach (PickupItem p in pickups)
		{

			p.SetPickupGatherer(this);

		}

	}

	public void OnPickedUp(PickupItem pickup)
	{

		pickupsRemaining--;

		// With no pickups the count starts at 0 and this check is never reached, so the state
		// never completes.
		if (pickupsRemaining == 0)
		{

			completed = true;

			player.SendMessage("Victory", null, SendMessageOptions.DontRequireReceiver);

		}

	}


}
