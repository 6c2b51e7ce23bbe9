/*
 * Gathers every MeshFilter under objects tagged "MeshCombine", groups them by their one shared
 * material, and replaces clusters of nearby meshes with combined mesh objects. Start runs the
 * steps in order: gather the filters, group them by material, then build each material's meshes.
 * For each material, CreateMesh fills a pairwise distance table and derives a threshold from the
 * average of the shortest distances times distanceMultiplier. MergeMeshes then repeatedly takes
 * the densest cluster, builds it and removes its members until no cluster of two or more is left.
 */
using UnityEngine;
using System.Collections.Generic;
public class MeshCombiner: MonoBehaviour {
	
	/// <summary>
	/// Unique filters found under tagged objects; filled once by GatherFilters.
	/// </summary>
	List<MeshFilter> meshes;
	/// <summary>
	/// Per-material lists of items still waiting to be merged; MergeMeshes removes items from them
	/// as they are combined.
	/// </summary>
	Dictionary<Material, List<CombineItem>> combiners;
	
	/// <summary>
	/// Pairwise distances for the material being processed only; CreateMesh clears it before each
	/// material.
	/// </summary>
	private Dictionary<DPair, float> dTable = new Dictionary<DPair, float>();
	public bool debug = false;
	public float distanceMultiplier = 3.0f;
	/// <summary>
	/// Fraction of the sorted pair distances, shortest first, that is averaged to get the base
	/// distance.
	/// </summary>
	public float minDistanceAverage = 0.1f;
	
	void Start () {
		GatherFilters();
		CreateCombiners();
		CreateMeshes();
	}
	
	void GatherFilters () {
		meshes = new List<MeshFilter>();	
		GameObject[] tagged = GameObject.FindGameObjectsWithTag("MeshCombine");
		if (tagged != null) {
			foreach (GameObject go in tagged) {
				MeshFilter [] mfs = go.GetComponentsInChildren<MeshFilter>();
				foreach (MeshFilter mf in mfs) {
					// Nested tagged objects would otherwise add the same filter twice.
					if (!meshes.Contains(mf))
						meshes.Add(mf);
				}
			}
		}
	}
	
	void AddToList (CombineItem ci) {
		// Items with several materials are never grouped, so they are not combined and stay
		// rendered.
		if (ci.renderer.sharedMaterials.Length > 1) {
			Debug.LogWarning("ignoring "+ci.transform.name+" it has multiple materials...");
			return;
		}
			
		Material m = ci.renderer.sharedMaterial;
		
		if (!combiners.ContainsKey(m)) {
			combiners.Add(m, new List<CombineItem>());
		}
		
		combiners[m].Add(ci);
	}	
	
	void CreateCombiners () {
		combiners = new Dictionary<Material, List<CombineItem>>();
	
		int index = 0;
		foreach (MeshFilter mf in meshes) {
			AddToList(new CombineItem(mf, index++));
		}
	}
	
	void BuildMesh (Transform parent, Material mat, List<CombineItem> ci) {
		GameObject go = new GameObject ("CombinedMesh");
		go.transform.parent = parent;
		go.transform.position = Vector3.zero;
		go.transform.rotation = Quaternion.identity;
		
		MeshFilter meshfilter = go.AddComponent<MeshFilter>();
		MeshRenderer renderer  = go.AddComponent<MeshRenderer>();
		
		renderer.sharedMaterial = mat;
		
		Mesh targetMesh = new Mesh();
		
		CombineInstance [] cis = new CombineInstance[ci.Count];
		for (int i = 0; i < cis.Length; i++) {
			cis[i] = ci[i].ToInstance();
			// Source renderers are hidden so the geometry is not drawn twice; with debug on they
			// stay visible next to the combined copy.
			ci[i].renderer.enabled = debug;
		}
		
		targetMesh.CombineMeshes(cis);
		meshfilter.sharedMesh = targetMesh;	
	}
	
	/// <summary>
	/// Counts for each item how many others lie under the threshold, picks the item with the
	/// highest count (the first one on ties, since the test is strict) and returns it plus those
	/// neighbours. Example: A-B 1, A-C 5, B-C 2 and threshold 3 give counts A 1, B 2, C 1, so B, A
	/// and C are returned.
	/// </summary>
	List<CombineItem> FindBestFit (List<CombineItem> ci, float threshold) {
		List<CombineItem> result = new List<CombineItem>(0);

		int val;
		int ind = -1;
		int max = -1;
		for (int i = 0; i < ci.Count; i++) {			
			val = 0;
			for (int j = 0; j < ci.Count; j++) {
				if (j != i && dTable[new DPair(ci[i], ci[j])] < threshold)
					val++;
			}
			if (val > max) {
				max = val;
				ind = i;
			}
		}
		
		result.Add(ci[ind]);
		for (int i = 0; i < ci.Count; i++) {
			if (i != ind && dTable[new DPair(ci[ind], ci[i])] < threshold) {
				result.Add(ci[i]);
			}
		}
						
		return result;
	}
	
	/// <summary>
	/// Returns true only after a cluster of at least two was built and removed from the list, so
	/// the caller's loop ends once nothing more can be merged.
	/// </summary>
	bool MergeMeshes (Material m, List<CombineItem> ci, float avg) {
		if (ci.Count < 2)
			return false;
		
		List<CombineItem> toCombine = FindBestFit(ci, avg * distanceMultiplier);
		if (toCombine.Count > 1) {
			GameObject go = new GameObject("CombinedMesh - "+m.name);
			go.transform.parent = this.transform;
			BuildMesh(go.transform, m, toCombine);
			foreach (CombineItem cur in toCombine)
				ci.Remove(cur);
			return true;
		}
		return false;
	}
	
	void CreateMesh (Material mat, List<CombineItem> ci) {
		dTable.Clear();
		
		if (ci.Count < 2)
			return;
		
		// compute distance table
		List<float> distances = new List<float>();
		for (int i = 0; i < ci.Count-1; i++) {
			for (int j = i+1; j < ci.Count; j++) {
				float distance = Vector3.Distance(ci[i].transform.position, ci[j].transform.position);
				dTable.Add(new DPair(ci[i],ci[j]), distance);
				distances.Add(distance);
			}
		}
		distances.Sort();
		
		// Example: 10 items give 45 pairs, and 0.1 times 45 truncates to 4, so the 4 shortest
		// distances are averaged; the clamp keeps at least one.
		int top = (int)(minDistanceAverage * distances.Count);
		top = Mathf.Clamp(top, 1, distances.Count);
		
		float average = 0.0f;
		for (int i = 0; i < top; i++) {
			average += distances[i];
		}
		average /= top;
		
		// The body is empty because each successful MergeMeshes shrinks the list itself.
		while (MergeMeshes(mat, ci, average)) {
		}
	}
	
	void CreateMeshes () {
		foreach (KeyValuePair<Material, List<CombineItem>> k in combiners) {
			CreateMesh(k.Key, k.Value);			
		}
	}
	
}
