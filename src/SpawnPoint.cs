/*
 * Marks a spawn position with a translucent red sphere in the editor. WaveSpawnGroup collects
 * these from its children.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (0.8f, 0, 0, 0.6f);
		Gizmos.DrawSphere (transform.position, 1);
	}
}
