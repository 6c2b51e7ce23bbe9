/*
 * Implements a view-cone sensor placed at its transform plus a raycast offset, with a range and a
 * viewing angle stored as a cosine. Its reported layer mask adds the value from Utils.GetLayer for
 * its own object's layer to the ignore layers. The view hooks are empty virtuals for subclasses to
 * override, and a gizmo draws the cone when the object is selected.
 */
using UnityEngine;

public class EyesBase : MonoBehaviour, Eyes {
    public float viewingRange;
    public float viewingAngle;
    public LayerMask ignoreLayers;
    public GameObject rootObject;
    public Vector3 raycastOffset = Vector3.up;

    private bool _active;
    private bool _seeThrough;

    /// <summary>
    /// The Transform is looked up once, on first use, and then reused.
    /// </summary>
    private Transform _cached;

    protected Transform cachedTransform
    {
        get
        {
            if (_cached == null)
            {
                _cached = transform;
            }
            return _cached;
        }
    }

    public Vector3 position
    {
        get { return cachedTransform.position + raycastOffset; }
    }

    public Vector3 forward
    {
        get { return cachedTransform.forward; }
    }

    public float viewRange
    {
        get { return viewingRange; }
    }

    public float viewAngle
    {
        get { return viewingAngle; }
    }

    public LayerMask layerMask
    {
        get { return ignoreLayers.value | Utils.GetLayer(gameObject.layer); }
    }

    public bool isActive
    {
        get { return _active; }
        set { _active = value; }
    }

    public bool seeThroughWalls
    {
        get { return _seeThrough; }
        set { _seeThrough = value; }
    }

    public GameObject objectRoot
    {
        // Falls back to this component's own GameObject when no root is assigned.
        get { return rootObject == null ? gameObject : rootObject; }
        set { rootObject = value; }
    }

    /// <summary>
    /// Copies only range, angle and offset; the layers, root and the active and see-through flags
    /// keep their current values.
    /// </summary>
    public void CopyFrom(EyesBase b) {
        viewingRange = b.viewingRange;
        viewingAngle = b.viewingAngle;
        raycastOffset = b.raycastOffset;
    }

    public virtual void OnEnterView(Eyes other) { }

    public virtual void OnExitView(Eyes other) { }

    void OnDrawGizmosSelected() {
        // Acos turns the stored cosine back into the half angle, and rotating forward by plus and
        // minus that angle gives the two cone edges; for example, 0.5 gives edges 60 degrees to
        // either side.
        Vector3 from = Quaternion.Euler(0, Mathf.Acos(viewingAngle) * Mathf.Rad2Deg, 0) * forward;
        Vector3 to = Quaternion.Euler(0, -Mathf.Acos(viewingAngle) * Mathf.Rad2Deg, 0) * forward;

        Gizmos.DrawLine(position, position + from * viewRange);
        Gizmos.DrawLine(position, position + to * viewRange);

        Vector3 last = position + from * viewRange;
        // Approximates the far arc with 20 segments, slerping between the two edge vectors.
        for (int i = 1, c = 20; i <= c; ++i) {
            Vector3 next = position + Vector3.Slerp(from * viewRange, to * viewRange, (float)i / c);
            Gizmos.DrawLine(last, next);
            last = next;
        }
    }
}
