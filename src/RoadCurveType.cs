/*
 * Integer-backed road curve shapes; curved is 0 and so is the default.
 */
using UnityEngine;

public enum RoadCurveType : int {
    curved, straight, roundabout
}
