/*
 * Marks a place where a ring orb may appear. Spawn instantiates the prefab at this transform and
 * remembers the instance. Cleanup destroys that instance if there is one.
 */
using UnityEngine;

public class PossibleRingOrb : MonoBehaviour
{
	public GameObject ringOrbPrefab;
	private GameObject instance;

	public void Spawn()
	{
		instance = (GameObject)Instantiate(ringOrbPrefab, transform.position, transform.rotation);
	}

	public void Cleanup()
	{
		if(instance != null)
		{
			Utils.SafeDestroy(instance);
		}
	}

	void OnDrawGizmosSelected()
	{
        Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, 1f);
	}
}
