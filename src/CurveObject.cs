/*
 * Turns an ordered array of PointHandles into a CompoundedCurve and keeps it current. Each handle
 * contributes a Bezier from its startPoint through its two controls to its endPoint, and a Line
 * bridges each handle's endPoint to the next handle's startPoint. Editing methods change the array
 * and set dirty. The curve getter then rewires the previous and next links with UpdatePointers
 * before rebuilding, since the handles derive their points from those links.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a series of points and uses Bezier curves to connect them smoothly.
/// Useful for animation-type stuff.
/// If you mess with privatePoints or privateCurve, call Validate to
/// check that their pointers are up-to-date.
/// </summary>
[ExecuteInEditMode]
public class CurveObject: MonoBehaviour {
    public bool circular = true;
    private int gizmoSegments = 100;
    
    [HideInInspector]
    public CompoundedCurve privateCurve;
	[HideInInspector]
	public bool dirty;
	
	[HideInInspector]
	public PointHandle selected;
	[HideInInspector]
    public PointHandle[] privatePoints;
	
	void Awake() {
		UpdatePointers();
	}

    public Curve curve {
        get {
            if (privateCurve == null || dirty) {
                UpdatePointers();
                ConstructCurve();   
            }
            return privateCurve;
        }
    }
    
    public PointHandle[] points {
		get {
			if (privatePoints == null) {
				privatePoints = new PointHandle[] {};
			}
			return privatePoints;
		}
    }
	
	public PointHandle first {
		get { return points.Length > 0 ? points[0] : null; }
	}
	
	public PointHandle last {
		get { return points.Length > 0 ? points[points.Length - 1] : null; }
	}

    /// <summary>
    /// Weaves the points together using their pointers.
    /// </summary>
    private void UpdatePointers() {
        for (int i = 0; i < points.Length; i++) {
            int ip = i - 1;
            int ic = i + 1;
            // When circular is set, the first point links back to the last and the last links
            // forward to the first; for three points, point 0 gets previous 2 and point 2 gets
            // next 0. Otherwise the ends get null.
            if (circular) {
                if (ip < 0) {
                    ip = points.Length - 1;
                }
                ic %= points.Length;
            }
            
            if (ip >= 0) {
                // Assigning through the properties also fills in default distances and control
                // factors on handles that have none.
                points[i].previous = points[ip];   
            } else {
                points[i].previous = null;
            }
            
            if (ic < points.Length) {
                points[i].next = points[ic];
            } else {
                points[i].next = null;   
            }
        }
    }

    public void OnAddNode() {
        Vector3 pos;
        if (selected == null) {
            pos = transform.position;
        } else {
            pos = selected.position;
        }
        
        PointHandle ph = new PointHandle(pos + Vector3.up);
        
        List<PointHandle> newPoints = new List<PointHandle>(points);
        int index = newPoints.IndexOf(selected);
        // Insert places the new handle before the selected one; with nothing selected, it is
        // appended and placed one unit above the object.
        if (selected != null && index >= 0) {
            newPoints.Insert(index, ph);
        } else {
            newPoints.Add(ph);
        }
        
        privatePoints = newPoints.ToArray();
        UpdatePointers();
        dirty = true;
    }
    
    void ConstructCurve() {
        dirty = false;
        privateCurve = new CompoundedCurve();
        
        for(int i = 0; i < points.Length; i++) {
            int next = (i + 1) % points.Length;
            Bezier b = new Bezier(points[i].startPoint, points[i].controlIn, points[i].controlOut, points[i].endPoint);
            Line l = new Line(points[i].endPoint, points[next].startPoint);
            
            privateCurve.Add(b);
            // Three points give five segments when open (Bezier, Line, Bezier, Line, Bezier) and
            // six when circular, where the last Line closes the loop.
            if (circular || i != points.Length - 1) {
				privateCurve.Add(l);
			}
        }
    }

    public void Validate() {
        UpdatePointers();
    }

    public void OnClear() {
        privatePoints = new PointHandle[] {};
        dirty = true;
    }

    public void Reverse() {
        foreach(PointHandle p in points) {
            p.Invert();
        }
        
        // Each handle first swaps its in and out data and its links, then the array order flips,
        // and the next curve access rebuilds in the opposite order.
        System.Array.Reverse(points);
        dirty = true;
    }
    
    public void OnDrawGizmos () {
        for (int i = 0; i < gizmoSegments - 1; i++) {
            // Samples 100 evenly spaced fractions from 0 to 1 inclusive (i/99) and draws the 99
            // lines between them.
            float t = (float)i/((float)gizmoSegments - 1);
            float t2 = (float)(i+1)/((float)gizmoSegments - 1);
            Gizmos.DrawLine(curve.Evaluate(t), curve.Evaluate(t2));
        }
    }
}
