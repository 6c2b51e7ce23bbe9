/*
 * Records a vertex of another navigation mesh by its index in that mesh's vertex list, and
 * resolves it back on demand, giving null once the index is past the list's end.
 */
using UnityEngine;
using System;

[Serializable()]
public class ExternalConnection
{
    public NavigationMesh owner;
    public int index;
    
    public PolygonVertex point {
        get {
            if ( index < owner.vertices.Count )
            {
                return owner.vertices[index];
            }
            return null;
        }
    }
    
    public ExternalConnection (PolygonVertex v, NavigationMesh o)
    {
        index = o.vertices.IndexOf(v);
        owner = o;
    }
}
