/*
 * A lane-to-lane link between two NavigationPoints: the lane index at each end and the control
 * vectors of the Bezier that carries the lane from one point to the other. The lanes of a point sit
 * its spread apart across the road, centred on the point.
 */
using UnityEngine;

[System.Serializable]
public class NavigationConnection {
	public NavigationPoint from;
	public NavigationPoint to;
	public Vector3 fromControl;
	public Vector3 toControl;
	public int fromLane;
	public int toLane;

	public NavigationConnection(NavigationPoint from, NavigationPoint to, Vector3 fromControl, Vector3 toControl, int fromLane, int toLane) {
		this.from = from;
		this.to = to;
		this.fromControl = fromControl;
		this.toControl = toControl;
		this.fromLane = fromLane;
		this.toLane = toLane;
	}

	static Vector3 LanePosition(NavigationPoint point, int lane) {
		Vector3 across = Vector3.Cross(Vector3.up, point.controlVector).normalized;
		return point.location.position + across * ((lane - (point.laneCount - 1) * 0.5f) * point.spread);
	}

	public Bezier curve {
		get {
			Vector3 start = LanePosition(from, fromLane);
			Vector3 end = LanePosition(to, toLane);
			return new Bezier(start, start + fromControl, end + toControl, end);
		}
	}

	public void DrawGizmos() {
		Bezier b = curve;
		for (int i = 0; i < 20; i++) {
			Gizmos.DrawLine(b.Evaluate(i / 20.0f), b.Evaluate((i + 1) / 20.0f));
		}
	}
}
