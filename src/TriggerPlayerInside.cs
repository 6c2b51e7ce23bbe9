/*
 * Exposes whether an object tagged Player is inside this trigger: set on entry and cleared on
 * exit. If several colliders are tagged Player, the first one to exit clears it.
 */
using UnityEngine;

public class TriggerPlayerInside : MonoBehaviour
{
	bool _playerInside = false;
	public bool playerInside
	{
		get { return _playerInside; }
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			_playerInside = true;
		}
	}

	void OnTriggerExit (Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			_playerInside = false;
		}
	}
}
