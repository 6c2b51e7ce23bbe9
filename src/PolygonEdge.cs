/*
 * Represents one directed side of a navigation polygon as two vertex indices into its owner mesh,
 * plus a vertical plane through that side for side tests. Links to the polygon and to a
 * neighbouring edge are stored as list indices with an owner mesh and are looked up again on every
 * read. DoConnectionCheck scans every NavigationMesh in the scene for an unlinked edge that lies
 * along this one, and Connect then links both edges to each other. SetIndices must run whenever
 * the vertices change so that the plane stays in step with them.
 */
using UnityEngine;

/// <summary>
/// An edge of a polygon.
/// </summary>
[System.Serializable]
public class PolygonEdge
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name='o'>
    /// Owner NavigationMesh instance.
    /// </param>
    /// <param name='p'>
    /// Owner NavigationPolygon instance.
    /// </param>
    /// <param name='a'>
    /// Index of the first vertex.
    /// </param>
    /// <param name='b'>
    /// Index of the second vertex.
    /// </param>
    public PolygonEdge(NavigationMesh o, NavigationPolygon p, int a, int b)
    {
        // The polygon setter calls owner.polygons.IndexOf, so owner must be assigned before
        // polygon.
        owner = o;
        polygon = p;
        // The array is allocated before SetIndices fills it and builds the plane from the
        // resulting vertices.
        vertexIndices = new int[2];
        neighbour = null;
        SetIndices(a, b);
    }

    public int[] vertexIndices;
    public Plane equation;

    // Owners
    public NavigationMesh owner;
    public NavigationMesh _neighbourOwner;

    // Internal
    public bool used = true;
    /// <summary>
    /// A value of -1 means no link; any other value indexes neighbourOwner.edges.
    /// </summary>
    public int _neighbour = -1;
    public int _polygon = -1;
    
    /// <summary>
    /// The mesh owner of the opposite edge.
    /// </summary>
    public NavigationMesh neighbourOwner
    {
        get
        {
            // The Unity object test is false both for null and for a destroyed mesh; in either
            // case the link is cleared, so later reads of neighbour and meshSwitch see no link.
            if (_neighbourOwner)
            {
                return _neighbourOwner;
            }
            else
            {
                neighbour = null;
                return null;
            }
        }
        set
        {
            _neighbourOwner = value;
        }
    }

    /// <summary>
    /// The opposite edge instance.
    /// </summary>
    public PolygonEdge neighbour
    {
        get
        {
            // The bounds check makes a stale index read as null instead of throwing, but if the
            // edges list has been reordered, the same index resolves to a different edge.
            if(_neighbour >= 0 && neighbourOwner != null && neighbourOwner.edges.Count > _neighbour)
            {
                return neighbourOwner.edges[_neighbour];
            }
            else
            {
                return null;
            }
        }
        set
        {
            if(value == null)
            {
                _neighbour = -1;
                neighbourOwner = null;
            }
            else
            {
                neighbourOwner = value.owner;
                // IndexOf gives -1 when value is not in its owner's edges, so neighbour then reads
                // null even though neighbourOwner is set.
                _neighbour = neighbourOwner.edges.IndexOf(value);
            }
        }
    }

    /// <summary>
    /// The polygon this edge belong to.
    /// </summary>
    public NavigationPolygon polygon
    {
        get
        {
            if(_polygon >= 0 && owner != null && _polygon < owner.polygons.Count)
            {
                return owner.polygons[_polygon];
            }
            else
            {
                return null;
            }
        }
        set
        {
            if(value == null)
            {
                _polygon = -1;
            }
            else
            {
                // Needs a non-null owner; a polygon missing from owner.polygons stores -1, so the
                // getter returns null.
                _polygon = owner.polygons.IndexOf(value);
            }
        }
    }

    /// <summary>
    /// If this edge is a connection between sepparated meshes.
    /// </summary>
    /// <value>
    /// If it is, then it is true.
    /// </value>
    public bool meshSwitch
    {
        // Returns true if the edge is connected to an edge on a different mesh.
        get
        {
            // Reading neighbourOwner here also clears the link if the other mesh is gone.
            return _neighbour >= 0 && neighbourOwner != null && owner != neighbourOwner;
        }
    }

    /// <summary>
    /// Is this edge connected to another edge.
    /// </summary>
    /// <value>
    /// If it is, then it is true.
    /// </value>
    public bool connected
    {
        get
        {
            return neighbour != null;
        }
    }

    /// <summary>
    /// The first vertex of this edge.
    /// </summary>
    /// <value>
    /// The vertex.
    /// </value> 
    public PolygonVertex from
    {
        get
        {
            // Indices refer to owner.vertices, so from and to are only valid while both indices
            // are in range.
            return owner.vertices[vertexIndices[0]];
        }
    }

    /// <summary>
    /// The last vertex of this edge.
    /// </summary>
    /// <value>
    /// The vertex.
    /// </value> 
    public PolygonVertex to
    {
        get
        {
            return owner.vertices[vertexIndices[1]];
        }
    }

    /// <summary>
    /// Direction of the edge.
    /// </summary>
    /// <value>
    /// The vector.
    /// </value> 
    public Vector3 direction
    {
        get
        {
            return to.position - from.position;
        }
    }

    /// <summary>
    /// Check if a point is inside this edge.
    /// </summary>
    /// <returns>
    /// True if it is.
    /// </returns>
    /// <param name='point'>
    /// Point.
    /// </param>
    public bool CheckPoint(Vector3 point)
    {
        // For an edge from (0,0,0) to (1,0,0) the plane normal is (0,0,1), so the distance equals
        // z; a point at z = -2 passes, z = 3 fails, and height never matters.
        return equation.GetDistanceToPoint(point) <= 0.0f;
    }

    /// <summary>
    /// Finds an unconnected edge that is very close to this one.
    /// </summary>
    /// <returns>
    /// An edge, or null if nothing was found.
    /// </returns>
    public PolygonEdge DoConnectionCheck()
    {
        // An edge that is already linked never searches for a new partner.
        if(connected)
        {
            return null;
        }

        Line line = new Line(from.position, to.position);
        // The search also covers this edge's own mesh; the first match found is returned, so the
        // order of FindObjectsOfType decides between several candidates.
        foreach(NavigationMesh m in GameObject.FindObjectsOfType(typeof(NavigationMesh)))
        {
            foreach(PolygonEdge e in m.edges)
            {
                // Skipping this polygon's own edges stops an edge from matching its neighbours
                // within the same polygon.
                if(e.polygon == polygon || !e.used || e.connected)
                {
                    continue;
                }

                float d, t;
                line.ClosestPointOnCurve(e.from.position, 0, out d, out t);
                // A candidate is kept only if both of its endpoints give d no greater than 1 and t
                // between -0.25 and 1.25.
                if(d > 1.0f || t < -0.25f || t > 1.25f)
                {
                    continue;
                }

                line.ClosestPointOnCurve(e.to.position, 0, out d, out t);
                if(d > 1.0f || t < -0.25f || t > 1.25f)
                {
                    continue;
                }

                // Only reports the match; linking is left to Connect.
                return e;
            }
        }

        return null;
    }

    /// <summary>
    /// Recalculates the plane equation based on the two vertices.
    /// </summary>
    public void RecalculateEquation()
    {
        Vector3 p1 = to.position;
        Vector3 p2 = from.position;

        // Flattening both points makes the plane vertical, so side tests work in the XZ plane
        // only.
        p1.y = 0.0f;
        p2.y = 0.0f;

        // With direction (1,0,0), crossing with up gives (0,0,1). If both ends share the same XZ
        // spot, the normal is zero and every point measures distance 0.
        Vector3 n = Vector3.Cross((p1 - p2).normalized, Vector3.up);
        equation = new Plane(n, p1);
    }

    /// <summary>
    /// Sets the indices.
    /// </summary>
    /// <param name='a'>
    /// The index of the first vertex.
    /// </param>
    /// <param name='b'>
    /// The index of the second vertex.
    /// </param>
    public void SetIndices(int a, int b)
    {
        vertexIndices[0] = a;
        vertexIndices[1] = b;
        RecalculateEquation();
    }

    /// <summary>
    /// Gets the closest point on this edge relative to the given position.
    /// </summary>
    /// <returns>
    /// The point on the edge.
    /// </returns>
    /// <param name='pos'>
    /// Position.
    /// </param>
    public Vector3 ClosestPointOnEdge(Vector3 pos)
    {
        // Built from current world positions on every call, so moving the mesh transform moves the
        // result.
        Line line = new Line(from.position, to.position);
        float t, d;
        // Passes 1 here where DoConnectionCheck passes 0; d and t are discarded.
        return line.ClosestPointOnCurve(pos, 1, out d, out t);
    }

    /// <summary>
    /// Copies the indices from another edge, but in reverse order.
    /// </summary>
    /// <param name='p'>
    /// The other edge.
    /// </param>
    public void CopyIndices(PolygonEdge p)
    {
        // Swapping the ends negates the direction and therefore the plane normal, so CheckPoint
        // accepts the opposite side.
        SetIndices(p.vertexIndices[1], p.vertexIndices[0]);
    }

    /// <summary>
    /// Connects the edges together.
    /// </summary>
    /// <param name='a'>
    /// First edge.
    /// </param>
    /// <param name='b'>
    /// Second edge.
    /// </param>
    public static void Connect(PolygonEdge a, PolygonEdge b)
    {
        // Each setter looks up the other edge in that edge's owner's edges list, so both edges
        // must already be stored there.
        a.neighbour = b;
        b.neighbour = a;
    }

    /// <summary>
    /// Validates that the angle between p1 and p3 is at least 180 degrees.
    /// </summary>
    /// <returns>
    /// True if the angle is valid.
    /// </returns>
    /// <param name='start'>
    /// Start (p1) position.
    /// </param>
    /// <param name='corner'>
    /// Corner position.
    /// </param>
    /// <param name='end'>
    /// End (p3) position.
    /// </param>
    public static bool ValidateAngle(Vector3 start, Vector3 corner, Vector3 end)
    {
        Vector3 d0 = start - corner;
        Vector3 d1 = end - corner;
        // True when Utils.FullAngle of the two offsets from the corner is at least 180.
        return Utils.FullAngle(d0, d1) >= 180.0f;
    }

    /// <summary>
    /// Gets the intersection of the edge and another line.
    /// </summary>
    /// <returns>
    /// The intersection.
    /// </returns>
    /// <param name='l'>
    /// Line.
    /// </param>
    public float GetEdgeIntersect(Line l)
    {
        // Utils.ToYPlane turns each point into a 2D vector, so heights do not affect the result.
        Vector2 a = Utils.ToYPlane(l.origin);
        Vector2 b = Utils.ToYPlane(l.destination);
        Vector2 r = b - a;

        Vector2 c = Utils.ToYPlane(from.position);
        Vector2 d = Utils.ToYPlane(to.position);

        // The edge's own ends go first, followed by the line's ends and its direction r.
        return NavigationPolygon.LineIntersect2D(c, d, a, b, r);
    }

    /// <summary>
    /// Returns a description of this edge.
    /// </summary>
    /// <returns>
    /// A description.
    /// </returns>
    public override string ToString ()
    {
        string r = string.Empty;
        foreach(int i in vertexIndices)
        {
            r += " " + i;
        }

        // For indices 0 and 1 this gives " 0 1 -> " followed by the plane and a newline.
        r += " -> " + equation + '\n';
        return r;
    }
}
