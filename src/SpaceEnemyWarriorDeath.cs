/*
 * On Die, deactivates the SpaceEnemy on the same object.
 */
using UnityEngine;

public class SpaceEnemyWarriorDeath : MonoBehaviour {
	void Die() {
		GetComponent<SpaceEnemy>().Deactivate();
	}
}
