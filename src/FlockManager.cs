/*
 * Holds every registered flock and runs each one's repulsion pass once per frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlockManager : MonoBehaviour {
	List<Flock> impl;
	
	void Awake() {
		impl = new List<Flock>();
	}
	
	public Flock AddFlock(List<GameObject> obs) {
		Flock f = new Flock();
		impl.Add(f);
		foreach(GameObject g in obs)  {
			// Each object contributes the first FlockMember found on itself or its children.
			FlockMember m = g.GetComponentInChildren(typeof(FlockMember)) as FlockMember;
			f.AddMember(m);
		}
		return f;
	}
	
	public void AddFlock(Flock f) {
		impl.Add(f);
	}
	
	void Update() {
		foreach(Flock f in impl) {
			f.DoUpdate();
		}
	}
}
