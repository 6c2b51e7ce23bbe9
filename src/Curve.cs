/*
 * Describes a parametric curve: its length, its point and derivative at a parameter, iterative
 * reparameterization, and a closest-point search.
 */
using UnityEngine;

public interface Curve {
    float length { get; }
    Vector3 Evaluate(float time);
    Vector3 Derivative(float time);
    float Reparameterize(float time, int iterations);
    Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float distance, out float time);
}
