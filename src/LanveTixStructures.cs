/*
 * Holds a comparer that orders LanveTixConstruct objects by hudIndex, and a struct pairing a
 * cooldown value with its Timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class ConstructSorter : IComparer<LanveTixConstruct>
{
    public int Compare(LanveTixConstruct x, LanveTixConstruct y)
    {
        // A null on either side compares equal, so nulls get no defined place in a sort.
        if (x != null && y != null)
        {
            float fx = x.hudIndex;
            float fy = y.hudIndex;
            return fx.CompareTo(fy);
        }
        return 0;
    }
}

public struct Cooldown
{
    public float cdValue;
    public Timer blockTimer;

    public Cooldown(Timer t, float val)
    {
        cdValue = val;
        blockTimer = t;
    }
}
