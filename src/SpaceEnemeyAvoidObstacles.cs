/*
 * Computes a steering force that pushes an enemy sideways, away from active Radius obstacles in
 * its current and next path segments. Each obstacle within its radius plus avoidDistance adds a
 * push. The push points away from the obstacle, with the travel-direction part removed. Its
 * strength falls to zero at the edge of that range. The total is multiplied by avoidMultiplier and
 * clamped to maxForce.
 */
using UnityEngine;

public class SpaceEnemeyAvoidObstacles : MonoBehaviour
{
    public float avoidDistance = 15f;
    public float avoidMultiplier = 1f;
    public float maxForce = 1f;
    public int avoidExponent = 2;
    
    private Radius _radius;
    private Radius radius
    {
        get
        {
            if(_radius == null)
            {
                _radius = GetComponentInChildren<Radius>();
            }
            return _radius;
        }
    }

    private Vector3 GetForceImpl(PathSegment segment, Vector3 dir)
    {
        var force = Vector3.zero;
        foreach(var r in segment.contains)
        {
            // Skips inactive obstacles and the enemy's own Radius, which is a child of this
            // transform.
            if(!r.activated || r.transform.IsChildOf(transform))
            {
                continue;
            }
            var delta = r.transform.position - transform.position;
            var dist = delta.magnitude;
            
            // Removing the component along dir keeps the push perpendicular to travel. For an
            // obstacle straight ahead the remainder is zero, so up is used instead.
            delta -= Vector3.Project(delta, dir);
            if(delta == Vector3.zero)
            {
                delta = Vector3.up;
            }
            else
            {
                delta = delta.normalized;
            }
                if(dist < r.radius + avoidDistance)
                {
                    // With r.radius 2, avoidDistance 15 and dist 8.5, the factor is (1 - 8.5 /
                    // 17)² = 0.25. Divided by 8.5, that gives a push of about 0.029.
                    var dF = delta / dist * Mathf.Pow(1f - dist / (r.radius + avoidDistance), avoidExponent);
                    force -= dF;
                }
        }
        return force;
    }

    public Vector3 GetForce(Vector3 dir)
    {
        // Both segments contribute, so obstacles just past the segment boundary are avoided too.
        var force = (GetForceImpl(radius.currentSegment, dir) + GetForceImpl(radius.nextSegment, dir)) * avoidMultiplier;
        return Utils.ClampVector(force, maxForce);
    }
}
