/*
 * Orders Element2D components by ascending depth, with nulls sorted after every element.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

internal class ElementSorter : IComparer<Element2D>
{
    public int Compare( Element2D ae, Element2D be )
    {
        if( ae == null && be == null ) return 0;
        if( ae == null ) return 1;
        if( be == null ) return -1;

        // Equal depths return 0, so their relative order is left to the sort.
        return ae.depth.CompareTo( be.depth );
    }
}
