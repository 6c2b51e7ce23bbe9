/*
 * Integer-backed road connection modes; fullConnect is 0 and so is the default.
 */
using UnityEngine;

public enum RoadConnectivity : int {
    fullConnect, oneWay
}
