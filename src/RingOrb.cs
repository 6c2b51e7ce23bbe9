/*
 * A collectible that, when the player hits it, awards its experience type and plays its pickup
 * sound through a newly created managed clip.
 */
using UnityEngine;

public class RingOrb : MonoBehaviour
{
	public AudioClip pickupSound;
	public CharacterStats.ExperienceType experience = CharacterStats.ExperienceType.CollectMapCoordinate;

    public void HitByPlayer(GameObject player)
	{
		CharacterStats.AddExperience(experience);
        
		var player_sound = ManagedClip.CreateClip(pickupSound, 1f, 1f);
		player_sound.PlayOnce();
	}
}
