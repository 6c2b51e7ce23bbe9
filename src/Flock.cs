/*
 * Applies pairwise repulsion between the active members of a group. DoUpdate visits each unordered
 * pair once, and each member pushes the other away when the other lies within its own influence
 * range. Push strength falls quadratically from 1 at zero distance to 0 at the range edge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Flock {
	const float conflictAngle = -0.8f; // This is actually the cosine of the angle
	public List<FlockMember> members;
	
	public Flock() {
		members = new List<FlockMember>();
	}
	
	public void AddMember(FlockMember f) {
		members.Add(f);
	}
	
	void Compare(FlockMember a, FlockMember b) {
		Vector3 deltaPos = b.position - a.position;
		float dist = deltaPos.magnitude;
		// Coincident members get an arbitrary forward direction, avoiding a division by zero.
		Vector3 dir = dist == 0 ? Vector3.forward : deltaPos / dist;
		bool inA = dist < a.influenceRange;
		bool inB = dist < b.influenceRange;
		if(inA) {
			// With range 4 and distance 1, power is (1 - 0.25)² = 0.5625.
			float power = Mathf.Pow(1 - dist / a.influenceRange, 2);
			b.ApplyRepulseForce(dir * power);
		}
		if(inB) {
			float power = Mathf.Pow(1 - dist / b.influenceRange, 2);
			a.ApplyRepulseForce(-dir * power);
		}
	}
	
	public void DoUpdate() {
		for(int i = 0; i < members.Count; i++) {
			if(!members[i].isActive) continue;
			for(int j = i+1; j < members.Count; j++) {
				if(!members[j].isActive) continue;
				Compare(
					members[i],
					members[j]
				);
			}
		}
	}
}
