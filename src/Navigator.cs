/*
 * Contract for an agent on navigation meshes that extends AStarTraveller with a settable position,
 * current polygon, current and owner meshes, and activity and reachability flags, plus its linked
 * Unity objects.
 */
using UnityEngine;

public interface Navigator : AStarTraveller {
    string objectName { get; }

    NavigationPolygon currentPolygon { get; set; }
    NavigationMesh currentMesh { get; set; }
    NavigationMesh ownerMesh { get; set; }

    Vector3 position { get; set; }
    bool isActive { get; set; }
    bool isReachable { get; set; }
    bool forceOnMesh { get; }
    
    GameObject connectedGameObject { get; }
    Transform connectedTransform { get; }
}
