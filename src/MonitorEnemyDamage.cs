/*
 * Test setup for measuring enemy damage. It spawns an enemy at start and again on each button
 * press, and adds a damage recorder to each copy. At start it also sets the player's
 * CharacterStats to immortal.
 */
using UnityEngine;

public class MonitorEnemyDamage : MonoBehaviour
{
	public GameObject prefabToSpawn = null;
	public Transform spawnLocation = null;

	void Start ()
	{
		Spawn ();
		GameObject.FindWithTag ("Player").GetComponent<CharacterStats> ().immortal = true;
	}

	void Spawn ()
	{
		GameObject t = (GameObject)Instantiate (prefabToSpawn, spawnLocation.position, spawnLocation.rotation);
		t.AddComponent<RegisterEnemyDamage> ();
	}

	void OnGUI ()
	{
		if (GUI.Button (new Rect (20, 80, 200, 30), "Spawn Enemy"))
		{
			Spawn ();
		}
	}
}
