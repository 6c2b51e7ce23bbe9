/*
 * Contract for objects with a position and range that are told when another RangeEntity enters or
 * leaves.
 */
using UnityEngine;

public interface RangeEntity {
    Vector3 position { get; }
    float range { get; }
    void OnEnterRange(RangeEntity other);
    void OnExitRange(RangeEntity other);
}
