/*
 * Contract for flock members that expose position, desired velocity, influence range and activity,
 * and that accept queue and repulse forces.
 */
using UnityEngine;

public interface FlockMember {
    Vector3 desiredVelocity { get; }
    Vector3 position { get; }
    float influenceRange { get; }
    bool isActive { get; }

    void ApplyQueueForce(Vector3 force);
    void ApplyRepulseForce(Vector3 force);
}
