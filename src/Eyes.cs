/*
 * Describes a sensor used by the visibility system: origin, facing, range, view cone, raycast
 * layers, an active flag, and callbacks for when others enter or leave its view.
 */
using UnityEngine;

public interface Eyes {
    Vector3 position { get; }
    Vector3 forward { get; }
    float viewRange { get; }
    float viewAngle { get; } // cos(half angle)

    LayerMask layerMask { get; }
    bool isActive { get; set; }
    GameObject objectRoot { get; }


    void OnEnterView(Eyes other);
    void OnExitView(Eyes other);
}
