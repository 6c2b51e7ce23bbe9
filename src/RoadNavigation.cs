/*
 * Builds a navigation graph over the road network and turns closed paths of navigation points into
 * chains of trigger waypoints. CreateNavigationPoints makes one NavigationPoint per exit of every
 * RoadNode in the scene, under a root child. It stores each point in that exit's neighbourData
 * table, links points inside each node according to the node's kind, and then links the facing
 * points of neighbouring nodes. Nodes must already hold "Node" and "ConnectionPoint" entries, and
 * neighbours must hold entries for each other.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class RoadNavigation : MonoBehaviour {	
	
	/*
	 * Initialization 
	*/	
	
	const string  waypointRootName = "Waypoints";
	/// <summary>
	/// Used both to create the generated roots and to find them again in Clean.
	/// </summary>
	const string navpointRootName = "Navigation Points";
	public Vector3 boxSize = new Vector3(50.0f, 100.0f, 10.0f);	
	public int minimumPathLength = 9;
	/// <summary>
	/// TryAddPath uses this both as the largest point-count gap and as the largest number of
	/// differing points at which two paths still count as near duplicates.
	/// </summary>
	public int minimumPathDifference = 3;
	
	void Initialize(){}
	
	/// <summary>
	/// Adds the distance from each point to the next, including the step from the last point back
	/// to the first, so the result is a closed loop's perimeter. Points (0,0,0), (3,0,0) and
	/// (3,4,0) give 3 + 4 + 5 = 12. An empty or one-point path gives 0.
	/// </summary>
	float LengthOf(List<NavigationPoint> path){
		
		float length = 0.0f;
		
		for(int j = 0; j < path.Count; j++){		

				int next = (j + 1) % path.Count;

				length += (path[j].transform.position - path[next].transform.position).magnitude;					
		}		

		return length;
	}
		
	
	/// <summary>
	/// Keeps the shorter loop, by LengthOf, among near duplicates. Example with
	/// minimumPathDifference 3: counts 10 and 11 pass the count test, and 2 points of the larger
	/// missing from the smaller make them near duplicates. Marked paths are removed after the loop,
	/// because removing from a List inside foreach throws. An early return discards any marks,
	/// leaving the list unchanged.
	/// </summary>
	void TryAddPath(List<NavigationPoint> path, List<List<NavigationPoint>> existingPaths){
				
		List<List<NavigationPoint>> toRemove = new List<List<NavigationPoint>>();
		
		foreach(List<NavigationPoint> pth in existingPaths){
			
			if(Mathf.Abs(pth.Count - path.Count) < minimumPathDifference){
			
				int differences = 0;
				
				List<NavigationPoint> bigger = (pth.Count > path.Count) ? pth : path;
				List<NavigationPoint> smaller = (pth.Count > path.Count) ? path : pth;			
				
				foreach(NavigationPoint p in bigger){
					if(smaller.Contains(p) == false){
						differences ++;
					}
					
				}
				
				if(differences < minimumPathDifference){
					
					/*
					 * If the exsiting path is shorter than the old path, lets just
					 * forget about it.
					*/	
					float length1 = LengthOf(pth);					
					float length2 = LengthOf(path);
					
					if(length2 < length1){
						toRemove.Add (pth);
					}else{
						return;
					}
				}
			}
		}
		
		foreach(List<NavigationPoint> pth in toRemove){
			existingPaths.Remove(pth);	
		}
		
		existingPaths.Add(path);
	}
	
	void Traverse(NavigationPoint current, NavigationPoint start, List<NavigationPoint> visited, List<List<NavigationPoint>> paths){
	}
	
	/// <summary>
	/// Gathers the matching direct children first, so the transform's child list isn't changed
	/// while it is being enumerated. DestroyImmediate removes them at once, in edit mode too.
	/// </summary>
	public void Clean () {
		
		List<Transform> waypointToRemove = new List<Transform>();
		
		foreach(Transform tx in transform){
			if(tx.name == waypointRootName ){
				waypointToRemove.Add(tx);
			}			
		}
		
		foreach(Transform tx in waypointToRemove){
			GameObject.DestroyImmediate(tx.gameObject);
		}
		
		
		List<Transform> navpointToRemove = new List<Transform>();
		
		foreach(Transform tx in transform){
			if(tx.name == navpointRootName ){
				navpointToRemove.Add(tx);
			}			
		}
		
		foreach(Transform tx in navpointToRemove){
			GameObject.DestroyImmediate(tx.gameObject);
		}
	}
	
	NavigationPoint CreateNavigationPoint(RoadNode rn, Transform root, Vector3 pos, int number){
		
		string name = rn.name + " (Nav " + number + ")";
		
		NavigationPoint a = CreateCustomNavigationPoint(name, root, pos);	
		a.Initialize(rn);

		return a;
	}	
	
	NavigationPoint CreateCustomNavigationPoint(string name, Transform root, Vector3 pos){			
		
		GameObject navpoint = new GameObject(name);
		
		navpoint.transform.parent = root;
		navpoint.transform.position = pos;
	
		return (NavigationPoint)navpoint.AddComponent(typeof(NavigationPoint));
	}
	
	void ConnectRoundabout(NavigationPoint a, NavigationPoint b, RoadNode n, Transform root){	
		AddHalfLaneConnection(a, b, 1.0f);
	}

	/// <summary>
	/// Reuses a point in internals with the same name, so every split lane heading for one exit
	/// ends at a single merge point. A new point gets one connection, from its lane 0 to connect's
	/// last lane.
	/// </summary>
	NavigationPoint GetMergePoint(string name, Transform root, Vector3 pos, RoadNode rn, NavigationPoint connect, List<NavigationPoint> internals){
		foreach(NavigationPoint i in internals){
			if((i.name == name)){
				return i;
			}
		}	
		
		NavigationPoint a = CreateCustomNavigationPoint(name, root, pos);	
		a.InitializeExternal(rn);
				
		a.neighbours = new NavigationConnection[1];
		a.neighbours[0] = new NavigationConnection(a, connect, -a.controlVector,connect.controlVector, 0, connect.laneCount - 1);
		
		internals.Add(a);		
		
		return a;
	}

	/// <summary>
	/// Places a split point along the exit's control vector at externalLaneLength +
	/// internalLaneLength, which is 16 with the defaults. Each of the exit's first laneCount / 2
	/// lanes joins every upper-half lane of the split point; for example 2 lanes into 4 links lane
	/// 0 to lanes 3 and 2. The split point then gets one connection to a merge point in front of
	/// every other exit.
	/// </summary>
	void CreateInternalLanes(NavigationPoint point, List<NavigationPoint> targets, RoadNode rn, Transform root, List<NavigationPoint> internals){
		
		Vector3 externalEnd = point.controlVector.normalized * rn.externalLaneLength;
		Vector3 internalEnd = point.controlVector.normalized * rn.internalLaneLength;
		
		Vector3 internalSplit = point.transform.position + externalEnd + internalEnd;
		
		NavigationPoint internalPoint = CreateCustomNavigationPoint(point.name + "- internal lane split - ", root, internalSplit);	
		
		internalPoint.InitializeInternal(rn);
		
		/*
	 	* Add External Lane Connections
	 	*/
		List<NavigationConnection> cxs = new List<NavigationConnection>(point.neighbours);

		
		for(int i = 0; i < point.laneCount / 2; i++){
			for(int j = internalPoint.laneCount - 1; j >= internalPoint.laneCount / 2; j--){				
				cxs.Add(new NavigationConnection(point, internalPoint, externalEnd * 0.2f, -externalEnd * 0.7f, i, j));	
			}

		}
		
		point.neighbours = cxs.ToArray();
		
		cxs = 
			new List<NavigationConnection>(internalPoint.neighbours);
		
		/*
		 * Add internal lane connections
		*/		
		int index = 0;
		for(int j = 0; j < targets.Count; j++){
			if(point == targets[j]){
				index = j;		
			}
		}


		for(int j = 0; j < targets.Count; j++){
			if((index != j)){
				
				internalSplit = targets[j].transform.position + (targets[j].controlVector.normalized * (rn.externalLaneLength + rn.internalLaneLength));
				
				NavigationPoint newLane = GetMergePoint(targets[j].name + "- internal lane merge - ", root, internalSplit, rn, targets[j], internals);
				
				// Uses how many steps target j lies after the source in sorted order, minus one,
				// clamped to the split lanes. With 4 targets and index 1, j = 2 gives (2 + 4 - 1)
				// % 4 - 1 = 0, j = 3 gives 1, and j = 0 gives 2.
				int offset = Mathf.Clamp(((j + targets.Count) - index) % (targets.Count) - 1, 0, internalPoint.laneCount - 1);	
				

				cxs.Add(new NavigationConnection(internalPoint, newLane, internalPoint.controlVector, newLane.controlVector, offset, newLane.laneCount - 1));	
			}
		}
		
		internalPoint.neighbours = cxs.ToArray();
	}	
	
	/// <summary>
	/// Appends laneCount / 2 connections with mirrored lanes: lane i goes to target lane laneCount
	/// - i - 1. With 4 lanes that is 0 to 3 and 1 to 2, and a one-lane point gets none. The loop
	/// count comes from point and the lane index from target. A controlModifier of -1 reverses both
	/// control vectors.
	/// </summary>
	void AddHalfLaneConnection(NavigationPoint point, NavigationPoint target, float controlModifier){
		
		List<NavigationConnection> cxs = new List<NavigationConnection>(point.neighbours);
		
		Vector3 ctrl1 = point.controlVector * controlModifier;
		Vector3 ctrl2 = target.controlVector * controlModifier;
		
		for(int i = 0; i < point.laneCount / 2; i++){				
			cxs.Add(new NavigationConnection(point, target, ctrl1, ctrl2, i, target.laneCount - i - 1));	
		}

		point.neighbours = cxs.ToArray();
	}

	void CreateNavigationPoints(){
	
		GameObject navpointRoot = new GameObject(navpointRootName);
		Transform navpointRootTransform = navpointRoot.transform;		
		navpointRootTransform.parent = transform;
		
		foreach(RoadNode rn in FindObjectsOfType(typeof(RoadNode))){
		
			/*
			 * Create new navigation point at each exit
			 */
			int number = 0;
			// Hashtable.Add throws if "Navigation Point" is already present, so the tables must be
			// rebuilt before another run.
			foreach(Hashtable nd in rn.neighbourData) {			
				Vector3 newPos = (Vector3)nd["ConnectionPoint"];
		
				NavigationPoint newNavPoint = CreateNavigationPoint(
					rn, navpointRootTransform, newPos, number);
				
				nd.Add("Navigation Point", newNavPoint);
				
				number++;
			
			}
			
			/*
			 * Interlink navigation points.
			 */
			bool isAtIntersection = rn.neighbourData.Count > 2 || rn.type == RoadCurveType.roundabout;
			// Intersections are nodes with more than two exits, or roundabouts. Points are sorted
			// with NavigationOrdering, then reversed, and each one pairs with the next, wrapping
			// from the last back to the first.
			if(isAtIntersection){				
				
				List<NavigationPoint> internalLanes = new List<NavigationPoint>();				

				
				List<NavigationPoint> osorted = rn.GetDataList<NavigationPoint>("Navigation Point");
				osorted.Sort (new NavigationOrdering(rn));	
				osorted.Reverse();
				
				for(int i = 0; i < osorted.Count; i++){
					int next = (i + 1) % osorted.Count;
					
					if(rn.type == RoadCurveType.roundabout){
						ConnectRoundabout(osorted[i], osorted[next], rn, navpointRootTransform);
					}
					else if(rn.connectivity == RoadConnectivity.oneWay){					
						AddHalfLaneConnection(osorted[i], osorted[next], 1.0f);
					}else if(rn.internalLaneCount != rn.laneCount){
						/*
						 * Code to generate extra internal lanes.
						*/						
						
						CreateInternalLanes(osorted[i], osorted, rn, navpointRootTransform, internalLanes);

						
					}else{
						/*
						 * Connect neighbours to one another if no internal lanes.
						 */
						for(int j = 0; j < osorted.Count; j++){
							
							if(j != i){																
								AddHalfLaneConnection(osorted[i], osorted[j], 1.0f);
							}
							
						}	
					}
					
				}
				
				
				
			}else if(rn.connections.Count == 2) {
				/*
				* Special case for linear road.
				*/		
				NavigationPoint pointA = (NavigationPoint)(rn.neighbourData[0]["Navigation Point"]);
				NavigationPoint pointB = (NavigationPoint)(rn.neighbourData[1]["Navigation Point"]);
				
				AddHalfLaneConnection(pointA, pointB, 1.0f);
				AddHalfLaneConnection(pointB, pointA, 1.0f);
				
				
			}		
			
		}
		
		/*
		 * Link road connections;
		*/
		foreach(RoadNode rn in FindObjectsOfType(typeof(RoadNode))){
			// Runs as a second pass because all points must exist before facing ones can be
			// joined. DataOf needs the neighbour to hold an entry for this node.
			foreach(Hashtable nd in rn.neighbourData){
				RoadNode other = (RoadNode)nd["Node"];
				
				Hashtable otherData = other.DataOf(rn);

				// Add link between nav nodes
				AddHalfLaneConnection(
					(NavigationPoint)nd["Navigation Point"],
					(NavigationPoint)otherData["Navigation Point"],
					-1.0f);
				
			}		
		}

		
	}
	
	
	Waypoint CreateWaypoint(string name, Transform root, Vector3 pos){		

		GameObject waypoint = new GameObject(name);	
		waypoint.transform.parent = root;
		waypoint.transform.position = pos;
		
		BoxCollider collider = (BoxCollider)waypoint.AddComponent(typeof(BoxCollider));
		collider.size = boxSize;
		collider.isTrigger = true;			
		return (Waypoint)waypoint.AddComponent(typeof(Waypoint));		
	}

	
	/// <summary>
	/// Each closed path from Traverse becomes a "Path n" object of waypoints placed at the points'
	/// positions. The last waypoint's next is the first, and Renumber and Orient start from
	/// waypoint 0, so a path needs at least one point.
	/// </summary>
	void FindAllCircuits(RoadNode rn){
	
		List<List<NavigationPoint>> paths = new List<List<NavigationPoint>>();
		
		Traverse((NavigationPoint)rn.neighbourData[0]["Navigation Point"],
			(NavigationPoint)rn.neighbourData[0]["Navigation Point"],
			new List<NavigationPoint>(), paths);
		
		
		GameObject waypointRoot = new GameObject(waypointRootName);
		Transform waypointRootTransform = waypointRoot.transform;		
		waypointRootTransform.parent = transform;
		
		int number = 0;
		
		foreach(List<NavigationPoint> path in paths){
			
			GameObject newPath = new GameObject("Path " + number);
			
			Transform newPathTransform = newPath.transform;			
			
			newPathTransform.parent = waypointRootTransform;			
			
			List<Waypoint> wpPath = new List<Waypoint>();
			
			/*
			 * Create Waypoints
			*/			
			for(int j = 0; j < path.Count; j++){
				wpPath.Add (CreateWaypoint("Waypoint: " + j, newPathTransform ,path[j].transform.position));	
			}
			
			/*
			 * Link Waypoints
			*/
			
			for(int j = 0; j < wpPath.Count; j++){
				
				int next = (j + 1) % wpPath.Count;

				wpPath[j].next = wpPath[next];
			}
			
			wpPath[0].Renumber();
			wpPath[0].Orient();
			
			number ++;
		}	
			
	}
	
	public void GenerateNavigation(RoadNode selected){
		Initialize();		
		CreateNavigationPoints();		
	}
}
