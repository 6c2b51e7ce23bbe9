/*
 * At Start, builds a flock from either its active direct children or the inspector list, and
 * registers it with the scene's FlockManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlockCreator : MonoBehaviour {
	public List<GameObject> flockMembers;
	public Flock flock;
	
	public bool flockChildren = true;
	
	void Start() {
		if(flockChildren) {
			flockMembers = new List<GameObject>();
			foreach(Transform t in this.transform) {
				if(t.gameObject.active) {
					flockMembers.Add(t.gameObject);
				}
			}
		}
		// If the scene has no FlockManager, man is null and the next line throws.
		FlockManager man = FindObjectOfType(typeof(FlockManager)) as FlockManager;
		flock = man.AddFlock(flockMembers);
	}
}
