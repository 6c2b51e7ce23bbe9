/*
 * Pairs a spawn group with the prefabs it spawns for one wave. WaveSpawnGroup sets finished once
 * the spawned objects are gone.
 */
using UnityEngine;

[System.Serializable]
public class SpawnSet
{
	public WaveSpawnGroup target;
	public GameObject[] prefabsToSpawn;

	public int killed;

	[HideInInspector]
	public bool finished = false;
}
