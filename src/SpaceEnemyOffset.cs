/*
 * Base for enemy offsets: Awake caches Radius and EnemySpots, and subclasses return the offset.
 */
using UnityEngine;

public abstract class SpaceEnemyOffset : MonoBehaviour {
	protected EnemySpots spots;
	protected Radius radius;
	
	void Awake() {
		radius = GetComponentInChildren<Radius>();
		spots = (EnemySpots)FindObjectOfType(typeof(EnemySpots));		
	}

	public abstract Vector3 Offset();
}
