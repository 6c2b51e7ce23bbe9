/*
 * Zone-based visibility: each group owns renderers, lights and a box in its local space, and only
 * the group holding the player plus its neighbours stay enabled. Every instance registers in a
 * static list in Awake. The first entry, in Start, makes neighbour links two-way, finds the player
 * and checks every two seconds. ForceOcclusion runs the same check at once through that first
 * group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class OcclusionGroup : MonoBehaviour{
	/// <summary>
	/// Static, so it is shared by all instances and outlives scene loads; CleanGroups drops
	/// destroyed entries before each new one is added.
	/// </summary>
	static List<OcclusionGroup> groups = new List<OcclusionGroup>();
	
	public List<OcclusionGroup> neighbours;
	public List<Renderer> affectedRenderers;
	public List<Light> affectedLights;
	
	private Transform player;
	OcclusionGroup current;
	
	public void Switch (bool on) {
		foreach (Renderer r in affectedRenderers)
			if (r != null)
				r.enabled = on;
		
		foreach (Light l in affectedLights)
			if (l != null)
				l.enabled = on;
		
	}
	
	void SwitchTo (OcclusionGroup o) {
		current = o;
		foreach (OcclusionGroup g in groups) {
			// Example: if group A lists B as a neighbour, switching to A enables A and B and
			// disables every other group.
			g.Switch (g == current || current.neighbours.Contains(g));
		}
	}
	
	public static void ForceOcclusion () {
		if (groups.Count > 0) {
			// When the first entry has been destroyed, the whole list is cleared and no check
			// runs.
			if (groups[0]==null) {
				groups.Clear();
				return;
			} else
				groups[0].DoOcclusion();
		}
	}
	
	void DoOcclusion () {
		foreach (OcclusionGroup g in groups) {
			// The player is taken into the group's local space because center and size are local,
			// as the gizmo's localToWorldMatrix shows.
			Vector3 pos = g.cachedTransform.InverseTransformPoint(player.position);
			// The first group that holds the player wins; when that is the current group nothing is
			// switched, so a player where two groups overlap stays in one.
			if (g.bounds.Contains(pos))
			{
				if (current != g)
					SwitchTo(g);
				break;								
			}
		}
	}
	
	IEnumerator ManageOcclusion () {
		while (true) {
			DoOcclusion();
			yield return new WaitForSeconds(2.0f);
		}
	}
	
	public Vector3 center = Vector3.zero;
	public Vector3 size = new Vector3(100, 50, 100);
	
	public Bounds bounds {
		get { return new Bounds(center, size); }
	} 
	
	void CleanGroups () {
		List<OcclusionGroup> remove = new List<OcclusionGroup>();
		foreach (OcclusionGroup g in groups) {
			// Uses Unity's overloaded bool test, which is false for destroyed objects.
			if (!g) {
				remove.Add(g);
			}
		}
		
		foreach (OcclusionGroup g in remove)
			groups.Remove (g);
	}
	
	Transform cachedTransform;
	void Awake () {
		cachedTransform = transform;
		CleanGroups();
		groups.Add(this);
	}
	
	void Start () {
		// Only the first registered group does the setup and polling, so the check runs once per
		// cycle.
		if (groups.IndexOf(this) == 0) {
			foreach (OcclusionGroup g in groups) {
				foreach (OcclusionGroup o in g.neighbours) {
					if (!o.neighbours.Contains(g))
						o.neighbours.Add(g);
				}
			}
			
			player = GameObject.FindWithTag("Player").transform;
			StartCoroutine("ManageOcclusion");
		}
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.blue  * 0.4f;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(center, size);
	}
} 
