/*
 * A cubic Bezier from a start point through two control points to an end point, the curved pieces
 * that CompoundedCurve joins with Lines. Evaluate and Derivative take the raw parameter, which is not
 * linear in distance, so Reparameterize turns a fraction of the arc length into that parameter.
 */
using UnityEngine;

/// <summary>
/// A cubic bezier curve between two points with two control points.
/// </summary>
public class Bezier: Curve {
    public Vector3 start;
    public Vector3 controlIn;
    public Vector3 controlOut;
    public Vector3 end;
    float len;

    const int lengthSamples = 32;

    public Bezier(Vector3 s, Vector3 cIn, Vector3 cOut, Vector3 e) {
        start = s;
        controlIn = cIn;
        controlOut = cOut;
        end = e;
        len = ArcLength(1.0f);
    }

    public float length { get { return len; } }

    public Vector3 Evaluate(float time) {
        float u = 1.0f - time;
        return start * (u * u * u) + controlIn * (3.0f * u * u * time) + controlOut * (3.0f * u * time * time) + end * (time * time * time);
    }

    public Vector3 Derivative(float time) {
        float u = 1.0f - time;
        return (controlIn - start) * (3.0f * u * u) + (controlOut - controlIn) * (6.0f * u * time) + (end - controlOut) * (3.0f * time * time);
    }

    // Length of the curve from 0 to the given parameter, by Simpson's rule over the speed.
    float ArcLength(float time) {
        float h = time / lengthSamples;
        float sum = Derivative(0.0f).magnitude + Derivative(time).magnitude;
        for (int i = 1; i < lengthSamples; i++) {
            sum += Derivative(i * h).magnitude * (i % 2 == 1 ? 4.0f : 2.0f);
        }
        return sum * h / 3.0f;
    }

    /// <summary>
    /// Turns a fraction s of the arc length into the curve parameter, by Newton steps from s.
    /// </summary>
    public float Reparameterize(float s, int iterations) {
        if (len <= 0.0f) {
            return s;
        }
        float target = Mathf.Clamp01(s) * len;
        float t = Mathf.Clamp01(s);
        for (int i = 0; i < iterations; i++) {
            float speed = Derivative(t).magnitude;
            if (speed < 0.0001f) {
                break;
            }
            t = Mathf.Clamp01(t - (ArcLength(t) - target) / speed);
        }
        return t;
    }

    public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float distance, out float time) {
        // Coarse search first, then Newton steps on the derivative of the squared distance.
        time = 0.0f;
        float best = float.PositiveInfinity;
        for (int i = 0; i <= lengthSamples; i++) {
            float t = i / (float)lengthSamples;
            float d = (Evaluate(t) - v).sqrMagnitude;
            if (d < best) {
                best = d;
                time = t;
            }
        }
        for (int i = 0; i < iterations; i++) {
            Vector3 offset = Evaluate(time) - v;
            Vector3 d1 = Derivative(time);
            float u = 1.0f - time;
            Vector3 d2 = (controlOut - 2.0f * controlIn + start) * (6.0f * u) + (end - 2.0f * controlOut + controlIn) * (6.0f * time);
            float denominator = Vector3.Dot(d1, d1) + Vector3.Dot(offset, d2);
            if (Mathf.Abs(denominator) < 0.000001f) {
                break;
            }
            time = Mathf.Clamp01(time - Vector3.Dot(offset, d1) / denominator);
        }
        Vector3 where = Evaluate(time);
        distance = (v - where).magnitude;
        return where;
    }
}
