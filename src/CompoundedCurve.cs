/*
 * Joins curves end to end into one path evaluated by a global fraction from 0 to 1. Each added
 * curve records the total length so far as its start. A query scales the clamped fraction by the
 * total length, FindCurve picks the segment covering that distance, and InnerTime turns it into
 * the segment's own parameter.
 */
using System.Collections.Generic;
using UnityEngine;

class CurveSegment {
    public Curve curve;
    public float startTime;
    public CurveSegment(Curve c, float d) {
        curve = c; startTime = d;
    }
    
    // The outer world is a curve made up of lots of curves, so times between a curve's start
	// and end times are defined by those curves' length, not by 0->1.
    public float InnerTime(float t) {
        // Example: a segment starting at 2 with length 3 maps outer distance 3.5 to (3.5 - 2)/3 =
        // 0.5; OuterTime is the inverse of this.
        return (t - startTime)/curve.length;
    }
    
    public float OuterTime(float t) {
        return startTime + t*curve.length;
    }
}

/// <summary>
/// A curve that is composed of a series of other curves.
/// </summary>
public class CompoundedCurve: Curve {
    List<CurveSegment> curves;
    float len;
    
    public CompoundedCurve() {
        curves = new List<CurveSegment>();
        len = 0.0f;
    }

    public float length { get { return len; } }
    public void Add(Curve c) {
        curves.Add(new CurveSegment(c, len));
        len += c.length;
    }

    private CurveSegment FindCurve(float time) {
        for(int i = 0; i < curves.Count - 1; i++) {
            // The i == 0 clause sends distances before the first start to the first segment;
            // distances past the last start fall through to the last segment.
            if (time >= curves[i].startTime || i == 0) {
                if (time < curves[i + 1].startTime) {
                    return curves[i];
                }
            }
        }
        
        return curves[curves.Count - 1];
    }
    
    public Vector3 Evaluate(float time) {
        time = Mathf.Clamp01(time)*length;
        CurveSegment cs = FindCurve(time);
        return cs.curve.Evaluate(cs.InnerTime(time));
    }
    
    public Vector3 Derivative(float time) {
        time = Mathf.Clamp01(time)*length;
        CurveSegment cs = FindCurve(time);
        return cs.curve.Derivative(cs.InnerTime(time));
    }

    public float Reparameterize(float time, int iterations) {
        time = Mathf.Clamp01(time)*length;
        CurveSegment cs = FindCurve(time);
        // Careful about what your function is referring to!
        float rp = cs.curve.Reparameterize(cs.InnerTime(time), iterations);
        
        // Maps the segment's result back to a fraction of the whole path, the same way OuterTime
        // does.
        return (cs.startTime + rp*cs.curve.length) / length;
    }
	
	public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float distance, out float time) {
		Vector3 best = Vector3.zero;	// Dummy
		float bestDS = float.PositiveInfinity;
		time = 0.0f;
		foreach(CurveSegment cs in curves) {
			float dCur;
			float tCur;
			Vector3 p = cs.curve.ClosestPointOnCurve(v, iterations, out dCur, out tCur);
			// The strict comparison keeps the earlier segment on ties.
			if (dCur < bestDS) {
				bestDS = dCur;
				best = p;
				time = cs.OuterTime(tCur)/(float)length;
			}
		}
		
		distance = bestDS;
		return best;
	}
}
