/*
 * When the player enters this trigger, sets running on the MissionStateActivateObjects component
 * on this object.
 */
using UnityEngine;

public class TriggerEndPlatform : MonoBehaviour
{
	public GameObject endPlatform;
	
	MissionStateActivateObjects activator;

	void Start ()
	{
		activator = gameObject.GetComponent<MissionStateActivateObjects> ();
	}
	
	void OnTriggerEnter (Collider c)
	{
		if (c.gameObject.tag == "Player")
		{
			activator.running = true;
		}
	}
}
