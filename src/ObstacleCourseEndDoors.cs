/*
 * The first time the player enters this trigger, it calls ForceDoors(false) on the inner door and
 * activates the outer door. The triggered flag blocks any later entries.
 */
using UnityEngine;

public class ObstacleCourseEndDoors : MonoBehaviour
{
	public GameObject innerDoor;
	public GameObject outerDoor;
	ElectronicDoorObject innerDoorOb;
	ElectronicDoorObject outerDoorOb;

	public bool triggered = false;

	void Awake ()
	{
		innerDoorOb = innerDoor.GetComponent<ElectronicDoorObject> ();
		outerDoorOb = outerDoor.GetComponent<ElectronicDoorObject> ();
	}

	void OnTriggerEnter (Collider other)
	{
		if (triggered)
		{
			return;
		}

		if (other.gameObject.tag == "Player")
		{
			innerDoorOb.ForceDoors (false);
			outerDoorOb.Activate ();

			triggered = true;
		}
	}
}
