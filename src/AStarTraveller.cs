/*
 * Marks an A* search participant that carries a settable integer of travel layers.
 */
using UnityEngine;

public interface AStarTraveller {
    int travelLayers { get; set; }
}
