/*
 * Routes spawning and destroying of prefab instances through one PrefabCycle per prefab. GetCycle
 * creates each cycle on first use, so respawn and maximum settings can be made before any spawn.
 * Each spawned object is remembered with its cycle so Destroy hands it back to the same one. A
 * static accessor finds or creates the single component in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class CyclicPrefabSpawner : MonoBehaviour {
	private Dictionary<GameObject, PrefabCycle> prefabCycles = new Dictionary<GameObject, PrefabCycle>();
	private Dictionary<GameObject, PrefabCycle> objectToCycles = new Dictionary<GameObject, PrefabCycle>();
	private static CyclicPrefabSpawner instance = null;
	
	/// <summary>
	/// Clearing the cached instance makes the next GetCyclicPrefabSpawner search the scene or
	/// create a new one.
	/// </summary>
	void OnDisable() {
		instance = null;
	}
	
	PrefabCycle GetCycle(GameObject prefab) {
		if(!prefabCycles.ContainsKey(prefab)) {
			prefabCycles.Add(prefab, new PrefabCycle(prefab));
		}
		return prefabCycles[prefab];
	}
	
	public void SetRespawnMessage(GameObject prefab, bool to) {
		PrefabCycle c = GetCycle(prefab);
		c.sendRespawnMessage = to;
	}
	public void SetMaximum(GameObject prefab, int max) {
		PrefabCycle c = GetCycle(prefab);
		c.maximum = max;
	}
	
	public void Destroy(GameObject spawn) {
		// Throws KeyNotFoundException for an object that was not returned by SpawnPrefab here.
		objectToCycles[spawn].Destroy(spawn);
	}
	
	public GameObject SpawnPrefab(GameObject prefab, Vector3 position, Quaternion rotation) {
		PrefabCycle cycle = GetCycle(prefab);
		GameObject spawn = cycle.SpawnPrefab(position, rotation);
		
		// A cycle may return an object it handed out before, so the check avoids a duplicate-key
		// exception.
		if(!objectToCycles.ContainsKey(spawn)) {
			objectToCycles.Add(spawn, cycle);
		}
		return spawn;
	}
	
	public static CyclicPrefabSpawner GetCyclicPrefabSpawner() {
		if(instance == null) {
			// This should probably never happen
			instance = FindObjectOfType(typeof(CyclicPrefabSpawner)) as CyclicPrefabSpawner;
			if(instance == null) {
				GameObject container = new GameObject("PrefabSpawner");
				instance = container.AddComponent<CyclicPrefabSpawner>();
			}
		}
		return instance;
	}
}
