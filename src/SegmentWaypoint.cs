/*
 * An editor marker that draws a small translucent green sphere at its position.
 */
using UnityEngine;

public class SegmentWaypoint : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.3f, 0.5f, 0.2f, 0.5f);
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
