/*
 * Links waypoints into a directed graph through next and alternative references. It walks that
 * graph depth-first to renumber, orient or collect every reachable node, using a visited list so
 * that loops end. The direction toward next is computed on first read and cached, and the
 * selection gizmo draws the next link in green and the alternative link in blue.
 */
using UnityEngine;
using System.Collections;

public class Waypoint : MonoBehaviour {
    private Transform _loc;

    public int number;

    public Waypoint next, alternative;

    public bool taggedForCircle;

    public Texture curvePointer;

    /// <summary>
    /// A zero vector means the direction has not been computed yet.
    /// </summary>
    private Vector3 _dir = Vector3.zero;

    public Vector3 tangent;

    public float size = 14.0f;
    public float dropSpeed = 1.0f,
        tightness = 1.0f;

    public bool rubberBanding = true,
        isRespawn = true;

    public Transform location {
        get {
            if (_loc == null)
                _loc = transform;
            return _loc;
        }
    }

    public Vector3 direction {
        get {
            if (_dir == Vector3.zero) {
                if (next != null) {
                    _dir = (next.location.position - location.position).normalized;
                    // Coincident waypoints give a zero vector, so the direction is borrowed from
                    // the next waypoint, recursing along the chain.
                    if (_dir == Vector3.zero)
                        _dir = next.direction;
                } else {
                    // With no next waypoint, forward is returned but not cached.
                    return Vector3.forward;
                }
            }
            return _dir;
        }
    }

    /// <summary>
    /// Each waypoint keeps the first number it is reached with. For example, if A (0) has next B
    /// and alternative C, and B's next is C, then C gets 2 through B, and the later alternative
    /// visit stops at C.
    /// </summary>
    private void Renumber(int num, ArrayList stop) {
        if (stop.Contains(this))
            return;
        stop.Add(this);
        number = num;
        name = "Waypoint " + number;
        if (next)
            next.Renumber(num + 1, stop);
        if (alternative)
            alternative.Renumber(num + 1, stop);
    }

    public void Renumber() {
        Renumber(0, new ArrayList());
    }


    private void Orient(ArrayList stop) {
        if (stop.Contains(this))
            return;
        stop.Add(this);
        Vector3 sd = direction;
        // Dropping y turns the waypoint only about the vertical axis.
        sd.y = 0;
        transform.rotation = Quaternion.LookRotation(sd);
        if (next)
            next.Orient(stop);
        if (alternative)
            alternative.Orient(stop);
    }

    public void Orient() {
        Orient(new ArrayList());
    }

    private void Obtain(ArrayList ar) {
        if (ar.Contains(this))
            return;
        ar.Add(this);
        if (next)
            next.Obtain(ar);
        if (alternative)
            alternative.Obtain(ar);
    }

    public Waypoint[] ObtainAllNodes() {
        ArrayList ar = new ArrayList();
        Obtain(ar);
        // The array is in depth-first order: this waypoint first, and each node's next branch
        // before its alternative.
        return (Waypoint[])ar.ToArray(typeof(Waypoint));
    }

    void OnTriggerEnter(Collider other) {
    }

    //colors and draws icon
    void OnDrawGizmosSelected() {
        Gizmos.DrawIcon(location.position, "Pseudo Scale.tiff");
        if (next != null) {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(location.position, next.location.position);
        }
        if (alternative != null) {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(location.position, alternative.location.position);
        }
    }
}
