/*
 * Defines a graph node for A* search: its neighbours, passability per traveller, a step cost that
 * can depend on the previous node, and a goal heuristic.
 */
using System.Collections.Generic;
using UnityEngine;

public interface AStarNode {
    List<AStarNode> neighbours { get; }

    bool CanMoveTo(AStarNode neighbour, AStarTraveller traveller);
    float DistanceTo(AStarNode neighbour, AStarNode comingFrom, AStarTraveller traveller);
    float EstimatedDistanceTo(AStarNode goal);
}
