/*
 * Integer-backed laser kinds; none is 0, so an unset value means no laser.
 */
using UnityEngine;
public enum LaserType : int
{
    none, deadly, blocking
};
