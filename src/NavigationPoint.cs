/*
 * A navigation point placed at a road node: one of the Initialize methods sets its node, lane
 * count and lane spread, and its neighbour connections draw gizmos when selected.
 */
using UnityEngine;

public class NavigationPoint : MonoBehaviour {
	public NavigationConnection[] neighbours;
	public Vector3 bezierControlPoint;

	public RoadNode sourceNode;
	public int laneCount = 2;

	public float spread = 9f;

	Transform _loc;

	/// <summary>
	/// Vector toward the source node, scaled by 0.75 on straight nodes, otherwise by the node's
	/// sharpness.
	/// </summary>
	public Vector3 controlVector {
		get {
			return (sourceNode.transform.position - transform.position) * (sourceNode.type == RoadCurveType.straight ? 0.75f : sourceNode.sharpness);
		}
	}

	public bool isMainEntry {
		get {
			return sourceNode.laneCount == sourceNode.internalLaneCount || this.laneCount == (sourceNode).internalLaneCount;
		}
	}

	public Transform location {
		get {
			// Caches the transform on first access.
			if (_loc == null) {
				_loc = transform;
			}
			return _loc;
		}
	}

	public void Initialize (RoadNode source) {
		neighbours = new NavigationConnection[0];
		sourceNode = source;
		laneCount = source.laneCount;
		// Spread is twice the mesh width per lane, e.g. width 9 over 2 lanes gives 9.
		spread = 2f * RoadMesh.GetRoadMeshForNode (source).meshWidth / laneCount;

		// offset external
		if (!isMainEntry) {
			// Pushes the point away from the node by the external lane length.
			transform.position -= (sourceNode.transform.position - transform.position).normalized * source.externalLaneLength;
		}

	}

	public void InitializeInternal (RoadNode source) {
		neighbours = new NavigationConnection[0];
		sourceNode = source;
		laneCount = source.internalLaneCount;
		spread = 2f * RoadMesh.GetRoadMeshForNode (source).meshWidth / laneCount;
	}

	public void InitializeExternal (RoadNode source) {
		neighbours = new NavigationConnection[0];
		sourceNode = source;
		laneCount = source.laneCount;
		spread = 2f * RoadMesh.GetRoadMeshForNode (source).meshWidth / laneCount;
	}

	void OnDrawGizmosSelected () {
		Gizmos.DrawIcon (location.position, "Pseudo Scale.tiff");

		foreach (var y in neighbours) {
			y.DrawGizmos ();
		}
	}

}
