/*
 * At start, collects the child pickups marked respawnOnDeath. Respawn reactivates all of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupRespawner : MonoBehaviour
{
	List<PickupItem> respawnGroup;
	
	void Start ()
	{
		respawnGroup = new List<PickupItem> ();

		// GetComponentsInChildren skips inactive objects by default, so pickups that are already
		// inactive at Start are left out.
		foreach (var child in GetComponentsInChildren<PickupItem> ())
		{
			if (child.respawnOnDeath)
			{
				respawnGroup.Add (child);
			}
		}
	}
	
	public void Respawn ()
	{
		foreach (var child in respawnGroup)
		{
			child.gameObject.SetActiveRecursively (true);
		}
	}
}
