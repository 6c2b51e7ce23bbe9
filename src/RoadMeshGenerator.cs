/*
 * Contract for generators that build a RoadNode's mesh and expose Bezier data for debugging.
 */
using UnityEngine;

public interface RoadMeshGenerator {
    Bezier[] debugData { get; }
    void GenerateNodeMesh(RoadNode node);
}
