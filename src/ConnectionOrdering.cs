/*
 * Orders points by compass heading around a fixed control point, clockwise from +Z on the
 * horizontal plane, with Compare ranking each point by CalculateAngle of its offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionOrdering : IComparer<Vector3>
{
    Vector3 control;

    public ConnectionOrdering(Vector3 control)
    {
        this.control = control;
    }

    public static float CalculateAngle(Vector3 vector)
    {
        vector.y = 0;
        var v = vector.normalized;
        float a = Vector3.Angle(v, Vector3.forward);
        float d = Vector3.Dot(v, Vector3.right);
        // Angle alone spans 0 to 180, so offsets on the negative x side are mirrored: (-1,0,0)
        // gives a=90, d=-1, returns 270.
        if (d < 0) return 360 - a;
        else return a;
    }

    public int Compare(Vector3 lhs, Vector3 rhs)
    {
        return CalculateAngle(lhs - control).CompareTo(CalculateAngle(rhs - control));
    }
}
