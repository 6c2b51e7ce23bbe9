/*
 * Gives the bounds of a perspective view: top and right are half the height and width of the view
 * at the near distance. Bottom and left are their negatives.
 */
using UnityEngine;
//Class that defines a frustum. All sides are defined in clipspace such that a frustum that has top = 1 and right = 1 would be a frustum where the upper right corner is defined by (1, 1, near/far). 

public struct Frustum {
    public float top;
    public float bottom;
    public float left;
    public float right;
    public float near;
    public float far;

    public Frustum(float fov, float aspect, float nr, float fr) {
        near = nr;
        far = fr;

        // fov is the full vertical angle in degrees, and fov·π/360 is half of it in radians. With
        // fov 90 and near 1, top is tan 45° = 1, and with aspect 16/9, right is about 1.78.
        top = near * Mathf.Tan(fov * (Mathf.PI / 360.0f));
        bottom = -top;

        left = bottom * aspect;
        right = top * aspect;
    }
}
