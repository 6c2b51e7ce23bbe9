/*
 * Fills an enlarged box around the path with asteroids. Start samples random points, rejecting any
 * closer than minDistanceToPath to the curve. Points within maxHighResDistance become separate
 * high-res objects that spin; farther ones are sorted into a grid of cells by AddToSplit, and
 * CombineSplit merges each cell into one mesh under the same root.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnMeteors : MonoBehaviour {
	public float increase = 1.3f;
	public float minScale = 0.1f;
	public float maxScale = 3;
	public int number;
	public int xDevisions;
	public int yDevisions;
	public int zDevisions;
	public float minDistanceToPath;
	public float maxHighResDistance;

	Bounds box;
	Curve curve;
	List<CombineInstance>[,,] splitHi;
	List<CombineInstance>[,,] splitLo;
	
	Vector3 PointInBox(Bounds b) {
		Vector3 v;
		v.x = Random.Range(b.min.x, b.max.x);
		v.y = Random.Range(b.min.y, b.max.y);
		v.z = Random.Range(b.min.z, b.max.z);
		return v;
	}
	
	void AddToSplit(List<CombineInstance>[,,] split, Vector3 pos, Vector3 scale, Quaternion q, Mesh m) {
		Vector3 coord = Utils.TransformToBoundsSpace(pos, box);
		// A bounds-space coordinate of 0.55 with 4 divisions falls in cell 2; a coordinate of 1.0
		// gives 4 and is clamped to 3.
		int x = (int)Mathf.Clamp(coord.x * xDevisions, 0, xDevisions - 1);
		int y = (int)Mathf.Clamp(coord.y * yDevisions, 0, yDevisions - 1);
		int z = (int)Mathf.Clamp(coord.z * zDevisions, 0, zDevisions - 1);
	
		CombineInstance ci;
		ci = new CombineInstance();
		ci.mesh = m;
		ci.transform = Matrix4x4.TRS(pos, q, scale);
		split[x, y, z].Add(ci);
	}
	
	/// <summary>
	/// One object is made for every cell, including cells with no instances.
	/// </summary>
	void CombineSplit(List<CombineInstance>[,,] split, Material mat, Transform root) {
		for (int x = 0; x < split.GetLength(0); x++) {
			for (int y = 0; y < split.GetLength(1); y++) {
				for (int z = 0; z < split.GetLength(2); z++) {
					List<CombineInstance> l = split[x, y, z];
					GameObject go = new GameObject("Astroid Combine", 
						typeof(MeshFilter), typeof(MeshRenderer)
					);
					go.transform.parent = root;
					
					MeshFilter mf = go.GetComponent<MeshFilter>();
					mf.sharedMesh = new Mesh();
					mf.sharedMesh.CombineMeshes(l.ToArray());
					mf.sharedMesh.RecalculateBounds();
					// Every combined cell shares the one material passed in.
					go.renderer.material = mat;
				}
			}
		}
	}
	
	void Start() {		
		box = GetComponent<PathBox>().bbx;
		// Scaling the size keeps the same center, so the box grows evenly on all sides.
		box.size *= increase;
		
		curve = GetComponent<CurveObject>().curve;
		
		splitHi = new List<CombineInstance>[xDevisions, yDevisions, zDevisions];
		splitLo = new List<CombineInstance>[xDevisions, yDevisions, zDevisions];
		for (int xs = 0; xs < xDevisions; xs++) {
			for (int ys = 0; ys < yDevisions; ys++) {
				for (int zs = 0; zs < zDevisions; zs++) {
					splitHi[xs, ys, zs] = new List<CombineInstance>();
					splitLo[xs, ys, zs] = new List<CombineInstance>();
				}
			}
		}
		
		GameObject root = new GameObject("Astroid Field");
		Material commonHi = null;
		Material commonLo = null;
		
		for (int i = 0; i < number; i++) {
			Vector3 pos;
			float time, dist;
			
			// Rejection sampling repeats until the point is far enough from the path, so a minimum
			// distance larger than the box allows would never end.
			do {
				pos = PointInBox(box);
				curve.ClosestPointOnCurve(pos, 10, out dist, out time);
			} while (dist < minDistanceToPath);
			
			if (dist < maxHighResDistance) {
				GameObject go = new GameObject("High Res Astroid",
					typeof(MeshRenderer), typeof(MeshFilter)
				);
				Mesh m;
				Vector3 scale;
				
				AstroidFactory.GetRandomHighRes(out m, out commonHi, out scale);
				
				go.GetComponent<MeshFilter>().sharedMesh = m;
				go.renderer.material = commonHi;
				go.transform.parent = root.transform;
				go.transform.localScale = scale;
				go.transform.localRotation = Random.rotation;
				go.transform.localPosition = pos;
				Rotate r = go.AddComponent<Rotate>();
				r.axis = Random.onUnitSphere;
				// The float upper bound makes this pick any speed from 2 to 30.
				r.speed = Random.Range(2, 30f);
			} else {
				Mesh m;
				Vector3 scale;
				// commonLo keeps the material from the last low-res pick, and that one is used for
				// all combined cells.
				AstroidFactory.GetRandomLowRes(out m, out commonLo, out scale);
				
				AddToSplit(splitLo, pos, scale, Random.rotation, m);
			}
		}
		CombineSplit(splitLo, commonLo, root.transform);
	}
}
