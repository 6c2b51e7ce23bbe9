/*
 * A collectible that reacts to any object carrying a LanveTixInventory. On contact it adds its
 * item type to that inventory, notifies an optional gatherer, deactivates itself, plays an
 * optional sound and grants experience.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour
{
	public ItemType type;
	public string pickupSound;
	protected ManagedClip snd_pickup = null;
	public CharacterStats.ExperienceType experience;
	public MissionStateGatherAllPickups pickupGatherer;
	public bool respawnOnDeath = true;

	public void SetPickupGatherer (MissionStateGatherAllPickups gatherer)
	{
		pickupGatherer = gatherer;
	}

	void Start ()
	{
		// An empty pickupSound leaves snd_pickup null, so no sound plays.
		if (pickupSound.Length > 0)
		{
			snd_pickup = ManagedAudio.GetClip (pickupSound);
		}
	}

	void OnTriggerEnter (Collider other)
	{
		LanveTixInventory gli = other.GetComponent<LanveTixInventory> ();

		if (gli != null)
		{
			gli.Pickup (type);

			if (pickupGatherer != null)
			{
				pickupGatherer.OnPickedUp (this);
			}

			// The object is deactivated rather than destroyed, which lets PickupRespawner turn it
			// back on.
			gameObject.SetActiveRecursively (false);

			if (snd_pickup != null)
			{
				snd_pickup.PlayOnce ();
			}

			CharacterStats.AddExperience (experience);
		}
	}
}
