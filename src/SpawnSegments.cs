/*
 * Lays path segments and enemy groups along a curve, then marks some segments to carry an orb.
 * Each SpawnPrefab call creates a segment, measures its share of the curve length and advances
 * along the curve until the stretch ahead is straight enough, then places the segment there with a
 * random up direction. The segments list keeps spawn order, which GetNext and GetPrev walk
 * cyclically. EnemySpawn entries give the curve range and maximum count for each enemy group.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemySpawn {
	public float from;
	public float to = 1;
	public int maxCount = 5;
}

public class SpawnSegments : MonoBehaviour {
	public GameObject[] segmentPrefabs;
	public GameObject[] enemyPrefabs;	
	public EnemySpawn[] spawnSites;
	
	public float startDistance = 10;
	public float orbFrequency = 0.1f;
	public float minDotAngle = 0.9f;
	
	Curve curve;
	List<PathSegment> _segments;
	
	/// <summary>
	/// Created lazily, so other components can read it before Start runs.
	/// </summary>
	public List<PathSegment> segments {
		get {
			if (_segments == null) {
				_segments = new List<PathSegment>();
			}
			return _segments;
		}
	}
		
	/// <summary>
	/// The four arcs between a, b, -a and -b together cover a full circle in the plane those
	/// vectors span.
	/// </summary>
	Vector3 GetRandomUp(Vector3 fwd) {
		Vector3 a, b;
		Utils.ComputeOrthonormalBasis(fwd, out a, out b);
		
		float i = Random.value;
		if (i < 0.25f) {
			return Vector3.Slerp(a, b, Random.value);
		} else if (i < 0.5f) {
			return Vector3.Slerp(b, -a, Random.value);
		} else if (i < 0.75f) {
			return Vector3.Slerp(-a, -b, Random.value);
		} else {
			return Vector3.Slerp(-b, a, Random.value);
		}
	}
	
	void EvaluateCurve(float where, out Vector3 pos, out Vector3 fwd) {
		float t = curve.Reparameterize(where, 25);
		pos = curve.Evaluate(t);
		fwd = curve.Derivative(t).normalized;
	}

	public PathSegment GetNext(PathSegment current) {
		if (segments.Count == 0) {
			return null;
		}
		int i = segments.IndexOf(current);
		i = Utils.CyclicAdd(i, 1, segments.Count);
		return segments[i];
	}
	
	public PathSegment GetPrev(PathSegment current) {
		if (segments.Count == 0) {
			return null;
		}
		int i = segments.IndexOf(current);
		i = Utils.CyclicAdd(i, -1, segments.Count);
		return segments[i];
	}

	public PathSegment FindClosestSegment(Vector3 pos) {
		PathSegment best = null;
		float bestDist = float.PositiveInfinity;
		
		foreach (PathSegment p in segments) {
			float d = Vector3.Distance(pos, p.transform.position);
			if (d < bestDist) {
				bestDist = d;
				best = p;
			}
		}
		return best;
	}
	
	float SpawnPrefab(float current, GameObject[] prefabs) {
		Vector3 from, fwd, to, toFwd, atpos, atFwd, atUp;
		bool passed;
		
		GameObject prefab = (GameObject)Utils.PickRandom(prefabs);
		
		GameObject go = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		PathSegment seg = go.GetComponentInChildren<PathSegment>();
		segments.Add(seg);
		
		// A segment of length 20 on a curve of length 200 takes 0.1 of the curve.
		float value = seg.length / curve.length;
	
		// Each pass moves forward one full segment share, placing the segment at its midpoint;
		// from 0.05 with a share of 0.1 it sits at 0.1 and the next call starts at 0.15.
		do {
			EvaluateCurve(current - value, out from, out fwd);
			current += value * 0.5f;
			EvaluateCurve(current, out atpos, out atFwd);
			current += value * 0.5f;
			EvaluateCurve(current + value, out to, out toFwd);
			
			// Running off the end discards the segment and returns a value at or past 1, which
			// ends the caller's loop.
			if (current >= 1) {
				segments.Remove(seg);
				Destroy(go);
				return current;
			}
			
			// Both the middle and a point beyond the segment must stay within minDotAngle of the
			// starting direction, so segments land on gentle stretches.
			passed = Vector3.Dot(fwd, atFwd) > minDotAngle && Vector3.Dot(fwd, toFwd) > minDotAngle;
		} while (!passed);
		
		atUp = GetRandomUp(atFwd);
		go.transform.position = atpos;
		go.transform.rotation = Quaternion.LookRotation(atFwd, atUp);
		
		return current;
		
	}
	
	void Start() {
		curve = GetComponent<CurveObject>().curve;
		
		float where;
		
		where = startDistance / curve.length;
		while (where < 1) {
			where = SpawnPrefab(where, segmentPrefabs);
		}
		
		foreach (EnemySpawn i in spawnSites) {
			where = i.from;
			// Each group stops at its count or when it passes its end point.
			for (int j = 0; where < i.to && j < i.maxCount; j++) {
				where = SpawnPrefab(where, enemyPrefabs);
			}
		}

		int current = 0;
		// With orbFrequency 0.25 and a modifier of 1, distance is 5, so every fifth segment gets
		// an orb.
		int distance = 1 + (int)(1 / (orbFrequency * GameSettings.GetSpaceMissionOrbFrequencyModifier()));
		
		// Enemy segments were added to the same list, so they also count toward orb placement.
		foreach (PathSegment p in segments) {
			current++;
			if (current % distance == 0) {
				p.hasOrb = true;
			}
		}
	}
}
