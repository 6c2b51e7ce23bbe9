/*
 * Stores a navigation vertex in its owner mesh's local space while exposing a world-space
 * position, along with links to vertices on other meshes. Connection lists are pruned through one
 * shared scratch list: entries to drop are gathered first and removed afterwards, because a List
 * cannot change while foreach walks over it. FixState and Clean keep links two-sided, and Validate
 * checks a proposed position against every polygon that uses this vertex. CombineItem and DPair
 * hold meshes for a combine step, and DPair orders its two items by sorter.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Vertex used by polygons. They are stored on
/// a NavigationMesh instance.
/// </summary>
[System.Serializable]
public class PolygonVertex
{
    // Internal
    public Vector3 privatePosition;
    /// <summary>
    /// Must be set before position, since both position accessors read owner.transform.
    /// </summary>
    public NavigationMesh owner;
    List<ExternalConnection> _del;

    // Marked for removal
    public bool used = true;

    // Connection to vertices populated later
    public List<ExternalConnection> outsideConnectionList = new List<ExternalConnection>();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name='master'>
    /// Owner NavigationMesh instance.
    /// </param>
    /// <param name='pos'>
    /// Position.
    /// </param>
    public PolygonVertex(NavigationMesh master, Vector3 pos)
    {
        // Assigned first because the position setter below reads owner.transform.
        owner = master;
        position = pos;
    }

    List<ExternalConnection> clearDel
    {
        get
        {
            // Every read returns the same list emptied, so a second read clears whatever an
            // earlier caller had collected.
            if(_del == null)
            {
                _del = new List<ExternalConnection>();
            }
            else
            {
                _del.Clear();
            }

            return _del;
        }
    }

    /// <summary>
    /// Adds a connection to the vertex.
    /// </summary>
    /// <param name='c'>
    /// External connection.
    /// </param>
    public void AddConnection(ExternalConnection c)
    {
        outsideConnectionList.Add(c);
    }

    /// <summary>
    /// Gets the external connections and cleans up invalid ones.
    /// </summary>
    /// <value>
    /// List.
    /// </value>
    public List<ExternalConnection> filteredConnections
    {
        get
        {
            List<ExternalConnection> del = clearDel;

            foreach(ExternalConnection e in outsideConnectionList)
            {
                // The Unity object test drops entries whose owner is null or destroyed.
                if(e.owner)
                {
                    continue;
                }

                del.Add(e);
            }

            foreach(ExternalConnection e in del)
            {
                outsideConnectionList.Remove(e);
            }

            // Returns the live list rather than a copy, so changes made by the caller affect this
            // vertex.
            return outsideConnectionList;
        }
    }

    /// <summary>
    /// Position property that takes object transform into account.
    /// </summary>
    /// <value>
    /// Vector3.
    /// </value>
    public Vector3 position
    {
        set
        {
            // Stored in local space, so moving or scaling the owner's transform later moves the
            // vertex with it.
            privatePosition = owner.transform.InverseTransformPoint(value);
        }
        get
        {
            return owner.transform.TransformPoint(privatePosition);
        }
    }

    /// <summary>
    /// Local coordinate axis X.
    /// </summary>
    /// <value>
    /// Vector3.
    /// </value>
    public Vector3 xAxis
    {
        get
        {
            // Always the world axes, regardless of the owner's rotation.
            return Vector3.right;
        }
    }

    /// <summary>
    /// Local coordinate axis Z.
    /// </summary>
    /// <value>
    /// Vector3.
    /// </value>
    public Vector3 zAxis
    {
        get
        {
            return Vector3.forward;
        }
    }

    /// <summary>
    /// Clone this instance.
    /// </summary>
    /// <returns>
    /// Clone.
    /// </returns>
    public PolygonVertex Clone()
    {
        // The copy is shallow, so the clone shares outsideConnectionList and the scratch list with
        // the original.
        return (PolygonVertex)this.MemberwiseClone();
    }

    /// <summary>
    /// Returns a textual source of this object. Used for debugging.
    /// </summary>
    /// <returns>
    /// Description.
    /// </returns>
    public override string ToString()
    {
        return position.ToString() + '\n';
    }

    /// <summary>
    /// Remove a vertex from all connections.
    /// </summary>
    /// <param name='a'>
    /// The vertex.
    /// </param>
    public void Remove(PolygonVertex a)
    {
        List<ExternalConnection> del = clearDel;

        foreach(ExternalConnection i in outsideConnectionList)
        {
            // Entries with no owner are dropped along with the links to a.
            if(i.owner == null || i.point == a)
            {
                del.Add(i);
            }
        }

        foreach(ExternalConnection i in del)
        {
            outsideConnectionList.Remove(i);
        }
    }

    /// <summary>
    /// Removes entries which has no points or no owner.
    /// </summary>
    public void FixState()
    {
        // Un-used elements
        List<ExternalConnection> del = clearDel;
        foreach(ExternalConnection i in outsideConnectionList)
        {
            if(i.owner == null)
            {
                del.Add(i);
            }
        }

        foreach(ExternalConnection i in del)
        {
            outsideConnectionList.Remove(i);
        }

        // Fix references
        del = clearDel;
        foreach(ExternalConnection i in outsideConnectionList)
        {
            bool doesReference = false;
            foreach(ExternalConnection j in i.point.outsideConnectionList)
            {
                // A link is kept only if the target vertex links back to this one; one-sided
                // entries are dropped.
                if(j.point == this)
                {
                    doesReference = true;
                }
            }

            if(!doesReference)
            {
                del.Add(i);
            }
        }

        foreach(ExternalConnection i in del)
        {
            outsideConnectionList.Remove(i);
        }
    }

    /// <summary>
    /// Disconnect the specified a and b.
    /// </summary>
    /// <param name='a'>
    /// The vertex.
    /// </param>
    /// <param name='b'>
    /// The other vertex.
    /// </param>
    public static void Disconnect(PolygonVertex a, PolygonVertex b)
    {
        // Called on both sides so that neither vertex keeps a one-sided link.
        a.Remove(b);
        b.Remove(a);
    }

    /// <summary>
    /// Removes connections from all other meshes.
    /// </summary>
    public void Clean()
    {
        // Remove connections
        foreach(ExternalConnection c in outsideConnectionList)
        {
            // This changes the other vertex's list, not the one being iterated here.
            c.point.Remove(this);
        }

        // Clear
        outsideConnectionList.Clear();
    }

    /// <summary>
    /// Validates the indended position of the vertex.
    /// </summary>
    /// <returns>
    /// True is okay. False if one or more edges will have more than 180 degrees.
    /// </returns>
    /// <param name='position'>
    /// Position.
    /// </param>
    public bool Validate(Vector3 position)
    {
        bool valid = true;

        foreach(PolygonEdge e in owner.edges)
        {
            if(!e.used)
            {
                continue;
            }

            if(e.from != this && e.to != this)
            {
                continue;
            }

            NavigationPolygon poly = e.polygon;
            for(int i = 0; i < poly.privateEdges.Count; i++)
            {
                // Utils.CyclicAdd(i, -1, count) picks the edge paired with edge i, and the corner
                // checked is edge i's from vertex.
                int l = Utils.CyclicAdd(i, -1, poly.privateEdges.Count);
                // Wherever this vertex is an endpoint, the proposed position replaces its current
                // one; because of &&, once valid is false no further ValidateAngle calls run.
                valid = valid && PolygonEdge.ValidateAngle(poly.GetEdge(l).from == this ? position : poly.GetEdge(l).from.position,
                                      poly.GetEdge(i).from == this ? position : poly.GetEdge(i).from.position,
                                      poly.GetEdge(i).to == this ? position : poly.GetEdge(i).to.position);
            }
        }

        return valid;
    }
}

/// <summary>
/// Utility class for navigation mesh combine function.
/// </summary>
class CombineItem
{
    public Mesh mesh;
    public Transform transform;
    public Renderer renderer;
    public int sorter;

    public CombineItem(MeshFilter mf, int s)
    {
        mesh = mf.mesh;
        transform = mf.transform;
        renderer = mf.renderer;
        sorter = s;
    }

    public CombineInstance ToInstance()
    {
        // Using localToWorldMatrix means the combined mesh holds world-space positions.
        return new CombineInstance()
        { 
            mesh = mesh, 
            transform = transform.localToWorldMatrix
        };
    }
}

/// <summary>
/// Utility class for navigation mesh combine function.
/// </summary>
struct DPair
{
    public CombineItem a;
    public CombineItem b;

    public DPair(CombineItem ap, CombineItem bp)
    {
        // The smaller sorter goes to a; for sorters 5 and 3, a gets the item with 3, and on a tie
        // a gets bp.
        a = ap.sorter < bp.sorter ? ap : bp;
        b = ap.sorter < bp.sorter ? bp : ap;
    }
}
