/*
 * On Die, splits an enemy into two spawned copies, then deactivates the original.
 */
using UnityEngine;

public class SpaceEnemyEelDeath : MonoBehaviour {
	public GameObject spawnPrefab;
	public string splitSound = "eeldivide";

	void Die() {
		// Without a spawn prefab no copies appear, but the enemy is still deactivated.
		if (spawnPrefab != null) {
			ManagedAudio.GetClip(splitSound).PlayOnce(transform.position);
			
            GameObject go;
            go = (GameObject)Instantiate(spawnPrefab, transform.position, transform.rotation);
            // Both copies are parented to the current segment of the child Radius, so they move
            // with that segment.
            go.transform.parent = GetComponentInChildren<Radius>().currentSegment.transform;
            
            // The second copy starts two units higher and gets its flyIn scaled.
            go = (GameObject)Instantiate(spawnPrefab, transform.position + Vector3.up * 2, transform.rotation);
            go.transform.parent = GetComponentInChildren<Radius>().currentSegment.transform;

            SpaceEnemyCircleOffset circleOffset = go.GetComponentInChildren<SpaceEnemyCircleOffset>();
            circleOffset.flyIn *= 1.43113f;
		}
		
		GetComponent<SpaceEnemy>().Deactivate();
	}
}
