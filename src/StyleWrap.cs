/*
 * Integer-backed wrap modes, with clamp as 0 and repeat as 1.
 */
using UnityEngine;

public enum StyleWrap : int
{
    clamp,repeat
}
