/*
 * Holds a road node's neighbour links and one Hashtable per live neighbour, keyed by strings such
 * as "Node", "ConnectionPoint", "Index" and "Navigation Point". Init rebuilds the tables from the
 * neighbours array, and Expand adds back-links to neighbours. Because Init clears the tables, Init
 * must run on every node before any Expand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadNode : MonoBehaviour, GraphNode<RoadNode> {

	/*
	 * Properties
	 */	
	private List<System.Collections.Hashtable> _nd;
	
	/*
	 * Public Interface
	*/
	public RoadNode[] neighbours = new RoadNode[5];
	public float size = 10.0f, sharpness = 0.5f, spread = 9.0f, internalLaneLength = 4.0f, externalLaneLength = 12.0f, tiltIn = 0.0f, tiltOut = 0.0f;
	public int laneCount = 2, internalLaneCount = 2, segments = 7;
	
	public RoadCurveType type;
	public RoadConnectivity connectivity;
	
	/*
	 * Public Functions and Accessors
	*/
	
	public List<Hashtable> neighbourData{
		get{
			if(_nd == null){
				_nd = new List<Hashtable>();
			}
			return _nd;
		}			
	}	
	
	
	public List<RoadNode> connections{
		get{
			return GetDataList<RoadNode>("Node");
		}
	}
	
	public override string ToString (){		
		
		return name;
	}

	/// <summary>
	/// Nulls self references and later duplicates of earlier entries, then adds a table for each
	/// remaining neighbour. The Unity bool test also skips destroyed objects.
	/// </summary>
	public void Init(){
		
		neighbourData.Clear();	
		
		/*
		 * Remove self references;
		 */
		for(int i = 0; i < neighbours.Length; i++){
			if(neighbours[i] == this){
				neighbours[i] = null;
			}
			
			for(int j = i + 1; j < neighbours.Length; j++){	
				if(neighbours[j] == neighbours[i]){
					neighbours[j] = null;
				}
			}
		}
		
		foreach(RoadNode n in neighbours){
		
			if(n != null && n){
				AddNeighbour(n);
			}			
		}
	}
	
	void AddNeighbour (RoadNode n){
		Hashtable neighbourProps = new Hashtable();
		neighbourData.Add (neighbourProps);	
		neighbourProps.Add ("Node", n);
	}
	
	/// <summary>
	/// Adds this node to the table list of each neighbour that lacks an entry for it. The
	/// neighbour's array is left unchanged.
	/// </summary>
	public void Expand(){
		foreach(RoadNode n in neighbours){					
			if(n != null && n){
				if(n.DataOf(this) == null){
										
					n.AddNeighbour(this);
				}
			}
		}	
	}

	/// <summary>
	/// Each connection point lies size units from the node toward its neighbour. With size 10 and a
	/// neighbour 30 along x and 40 along z, it sits at +(6, 0, 8). Add throws if this runs twice
	/// without Init.
	/// </summary>
	public void CalculateConnects(int number){
		
		foreach(Hashtable nd in neighbourData){
			Vector3 pos = ((RoadNode)nd["Node"]).transform.position;
			Vector3 dir = (pos - transform.position).normalized;
			
			Vector3 point = transform.position + dir * size;				
			nd.Add ("ConnectionPoint", point);	
		}
		
		if(neighbourData.Count == 0){
			name = "Unconnected " + number;
		}
		if(neighbourData.Count == 1){
			name = "End Point " + number;
		}
		if(neighbourData.Count == 2){
			name = "Curve " + number;
		}
		if(neighbourData.Count > 2){
			name = "Cross-road " + number;
		}
		
	}	
	
	public Hashtable DataOf (RoadNode r){
		if(neighbourData == null) return null;
		
		foreach(Hashtable nd in neighbourData){			
			if((RoadNode)nd["Node"] == r){
				return nd;				
			}
		}
			
		return null;
	}
	
	/// <summary>
	/// Values come back in table order. A missing key unboxed to a value type such as Vector3
	/// throws.
	/// </summary>
	public List<T> GetDataList<T>(string set){
		
		List<T> r = new List<T>();
		
		for(int i = 0; i < neighbourData.Count; i++){
			r.Add((T)neighbourData[i][set]);
		}
		
		return r;
	}
	
	void OnDrawGizmosSelected (){
		
		Gizmos.DrawIcon(transform.position, "MeshFilter Icon.png");
		for(int i = 0; i < neighbours.Length; i++){
			if(neighbours[i] != null && neighbours[i]){
				Gizmos.color = Color.red * 0.5f;
				Gizmos.DrawLine(transform.position, neighbours[i].transform.position);
			}
		}
		
		if(neighbourData != null){
			foreach(Hashtable nd in neighbourData){
				Gizmos.color = Color.green;
				Gizmos.DrawLine(transform.position, (Vector3)nd["ConnectionPoint"] );
			}
		}
	}	
}
