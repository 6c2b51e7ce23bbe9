/*
 * Describes one editable path point: a position plus distances and control factors along the
 * directions to its linked neighbours. From these it derives the four points that CurveObject
 * feeds to each Bezier. CurveObject sets the links, and the link setters fill in defaults, so the
 * derived points depend on that wiring having run first.
 */
using System;
using UnityEngine;

/// <summary>
/// Represents points targeted by curve objects.
/// They include information about their positions.
/// </summary>
[Serializable]
public class PointHandle {
	public Vector3 position;
	
	public float distanceOfStartToCenter;
	public float distanceOfEndToCenter;
	
    // How fast the curve changes as it nears this
    public float ctrlIn;
    public float ctrlOut;
	
	// Reference to the other points.
	private PointHandle _previous;
	private PointHandle _next;
    
	public PointHandle(Vector3 pos) {
		position = pos;
	}
	
	public Vector3 startPoint {
		get {
			// A zero distance is treated as 1, so an unset handle still yields a start one unit
			// from position.
			float norm = (distanceOfStartToCenter == 0.0f) ? 1.0f : distanceOfStartToCenter;
			
			return position + norm*directionToPrevious;
		}
		
		set {
			distanceOfStartToCenter = (value - position).magnitude;
		}
	}
	
	public Vector3 endPoint {
		get {
			float norm = (distanceOfEndToCenter == 0.0f) ? 1.0f : distanceOfEndToCenter;
			
			return position + norm*directionToNext;
		}
		
		set {
			distanceOfEndToCenter = (value - position).magnitude;
		}
	}

    public Vector3 controlIn {
        get {
			float norm = (distanceOfStartToCenter == 0.0f) ? 1.0f : distanceOfStartToCenter;
			// The control sits (1 - ctrlIn) of the way from position to startPoint; with distance
			// 2 and ctrlIn 0.5, it lies one unit toward the previous point. A zero or NaN factor
			// puts it on position.
			float ctrl = 1.0f - ((ctrlIn == 0.0f || float.IsNaN(ctrlIn)) ? 1.0f : ctrlIn);
            return position + norm*ctrl*directionToPrevious;
        } 
        
        set {
            // This is the inverse of the getter for a control on that line: a control one unit
            // from position, with startPoint two away, gives 1/2 = 0.5.
            ctrlIn =  (value - startPoint).magnitude / (startPoint - position).magnitude ;
        }
    }
    
    public Vector3 controlOut {
        get {
			float norm = (distanceOfEndToCenter == 0.0f) ? 1.0f : distanceOfEndToCenter;
			float ctrl = 1.0f - ((ctrlOut == 0.0f || float.IsNaN(ctrlOut)) ? 1.0f : ctrlOut);
            return position + norm*ctrl*directionToNext;
        }
        
        set {
            ctrlOut = (value - endPoint).magnitude / (endPoint - position).magnitude;
        }
    }
    
    public Vector3 directionToPrevious {
        get {
			if (_previous == null) {
				
				// Fake it.
				if (_next != null) {
					// Without a previous link, the direction mirrors the next one; with no links
					// at all it falls back to -right, while directionToNext falls back to up.
					return -directionToNext;
				} else {
					return -Vector3.right;
				}
			} else {
				return (_previous.position - position).normalized;
			}
        }
    }
    
    public Vector3 directionToNext {
        get { 
			if (_next == null) {
				// Fake it.
				if (_previous != null) {
					return -directionToPrevious;
				} else {
					return Vector3.up;
				}
			} else {
				return (_next.position - position).normalized; 
			}
        }
    }
    
    #region linked list 
    public PointHandle previous {
        get { return _previous; }
		set { 
			_previous = value;
			
			// We usually assign the previous/next pointers when we're building the
			// curve network, so this is a good callback
			if (_previous != null && distanceOfStartToCenter == 0.0f) {
				// Defaults apply only to unset values: a neighbour 10 away gives a start distance
				// of 3, and the control factor becomes 0.5.
				distanceOfStartToCenter = (_previous.position - position).magnitude*0.3f;
			}
            
            if (ctrlIn == 0.0f) {
                ctrlIn = 0.5f;
            }
        }
    }
    
    public PointHandle next {
        get { return _next;  }
		set {
			_next = value;
			
			if (_next != null && distanceOfEndToCenter == 0.0f) {
				distanceOfEndToCenter = (_next.position - position).magnitude*0.3f;
			}
            
            if (ctrlOut == 0.0f) {
                ctrlOut = 0.5f;
            }
        }
    }
    #endregion
    
    public void Invert() {
        float distdummy = distanceOfStartToCenter;
        distanceOfStartToCenter = distanceOfEndToCenter;
        distanceOfEndToCenter = distdummy;

        var ctrldummy = ctrlIn;
        ctrlIn = ctrlOut;
        ctrlOut = ctrldummy;
        
        // The links are swapped directly, so the setter defaults do not run here.
        PointHandle dummy = _previous;
        _previous = _next;
        _next = dummy;
    }
}
