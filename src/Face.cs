/*
 * One edge from a to b, with a horizontal normal from dir × up and waypoints just beyond each end.
 */
using UnityEngine;

public class Face
{
	Vector3 a;
	Vector3 b;
	Vector3 dir;
	public Vector3 normal;
	
	public Face(Vector3 ptA, Vector3 ptB)
	{
		a = ptA;
		b = ptB;
		dir = (ptB - ptA).normalized;
		normal = Vector3.Cross(dir,Vector3.up).normalized;
	}
	
	public void GetWaypoints(out Vector3 waypointA, out Vector3 waypointB, float dist)
	{
		// For a = (0,0,0), b = (4,0,0) and dist 1, this gives (-1,0,0) and (5,0,0).
		waypointB = b + dir*dist;
		waypointA = a - dir*dist;
	}
}
