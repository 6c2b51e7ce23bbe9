/*
 * A straight segment that CompoundedCurve uses to bridge Bezier pieces. Its parameter is linear in
 * distance, so the derivative is constant and reparameterizing returns the input unchanged.
 */
using UnityEngine;

/// <summary>
/// A line connects two other points with a straight path.
/// </summary>
public class Line: Curve {
    public Vector3 origin;
    public Vector3 destination;
    float len;

    public Line(Vector3 org, Vector3 dest) {
        origin = org;
        destination = dest;
        len = (dest - org).magnitude;
    }

    public float length { get { return len; } }

    public Vector3 Evaluate(float time) {
        return origin + ((destination - origin) * time);
    }
    
    public Vector3 Derivative (float time) {
		return (destination - origin);
	}

    public float Reparameterize (float s, int iterations) {
		return s;	// We were already reparameterized!
	}

    public Vector3 ClosestPointOnCurve (Vector3 v, int iterations, out float distance, out float time) {
		// offset of v from origin
		// line defined over [origin,destination]
		time = -Vector3.Dot(origin - v, destination - origin) / (length * length);
		
		// Projects v onto the line: for origin (0,0,0), destination (4,0,0) and v (1,2,0), time is
		// 4/16 = 0.25, the point is (1,0,0) and the distance is 2.
		Vector3 where;
		if (time < 0) {
			where = origin; 
		} else if (time > 1) {
			where = destination;
		} else {
			where = origin + (destination - origin) * time;
		}
		
		distance = (v - where).magnitude;
		return where;
	}
}
