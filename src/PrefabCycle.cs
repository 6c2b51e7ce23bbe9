/*
 * Reuses spawned objects in a round-robin pool of up to maximum slots. SpawnPrefab fills slot
 * current, instantiating when the slot is new or its object was destroyed, and otherwise
 * reactivating and moving the stored object. Destroy only deactivates, so the slot can be reused.
 * With maximum 3, the fourth spawn wraps back to slot 0 and reuses the first object even if it is
 * still active.
 */
using System.Collections.Generic;

using UnityEngine;

class PrefabCycle {
	public GameObject prefab;
	public int maximum = 3;
	public int current;
	public bool sendRespawnMessage;
	public List<GameObject> spawns;

	public PrefabCycle(GameObject pref) {
		prefab = pref;
		spawns = new List<GameObject>(maximum);
		
		current = 0;
	}

	public void Destroy (GameObject spawn) {
		spawn.BroadcastMessage("OnDestroy");
		spawn.SetActiveRecursively(false);
	}

	public GameObject SpawnPrefab(Vector3 position, Quaternion rotation) {
		if(current >= maximum) {
			current = 0;
		}

		GameObject _next;

		if(current >= spawns.Count) {
			_next = (GameObject)Object.Instantiate(prefab, position, rotation);
			spawns.Add(_next);
		}
		else {
			if(spawns[current]) {
				_next = spawns[current];

				if(!_next.active) {
					_next.SetActiveRecursively(true);
				}

				_next.transform.position = position;
				_next.transform.rotation = rotation;

				// Lets a reused object reset itself, since Start and Awake do not run again on
				// reactivation.
				if(sendRespawnMessage) {
					_next.SendMessage("OnCyclicRespawn");
				}
			}
			else {
				_next = (GameObject)Object.Instantiate(prefab, position, rotation);
				spawns[current] = _next;
			}
		}

		current++;
		return _next;
	}
}
