/*
 * Integer-backed pivot modes; none is 0 and so is the default.
 */
using UnityEngine;

public enum PivotType : int {
    none, fixedAlign, freeAlign
}
