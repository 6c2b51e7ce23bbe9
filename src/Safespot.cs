/*
 * A checkpoint. When the player enters, it plays a sound, stores this spot in the player's spawnAt
 * and opens the safespot menu. If isRespawning is set, that one entry only clears the flag.
 */
using UnityEngine;

public class Safespot : MonoBehaviour
{
	public bool isRespawning = false;

	void OnTriggerEnter (Collider c)
	{
		if (c.tag == "Player")
		{
			if (isRespawning)
			{
				isRespawning = false;
			}
			else
			{
				ManagedAudio.GetClip ("entersafespot").PlayOnce ();
				c.gameObject.GetComponent<CharacterStats> ().spawnAt = this;
				SafespotMenu.Instance.Open ();
			}
		}
	}
}
