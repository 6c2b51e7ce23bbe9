/*
 * Represents one polygon of a navigation mesh as an A* node whose edges are stored as indices into
 * the owning mesh's edge list, with vertices reached through those edges. Initialize() must run
 * once the edges are final and before pathfinding or containment queries, since it caches the
 * centroid, bounding radius, neighbour list and edge equations that DistanceTo,
 * EstimatedDistanceTo, Contains and GetNeighbourEdge read. Polygons become neighbours through
 * connected edges, whose neighbour edge belongs to the adjacent polygon; Weld and Unweld create
 * and remove those links. Within one mesh, Weld merges vertex indices, and across meshes it
 * records ExternalConnection entries. ClampMoveVector, GetIntersectPoint and GetEdgeIntersect
 * flatten geometry onto the ground plane and test each edge against a segment with the two
 * intersection helpers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable()]
public class NavigationPolygon : AStarNode
{
    /// <summary>
    /// Bitmask compared against a traveller's travelLayers in CanMoveTo; any shared bit blocks
    /// entry into this polygon.
    /// </summary>
    public int blockLayers;
    
    public string name = "unnamed";
    
    public NavigationMesh owner;
    
    /// <summary>
    /// Indices into owner.edges in loop order; GetEdge(i) resolves entry i, and Split inserts into
    /// this list so the order is kept.
    /// </summary>
    public List<int> privateEdges = new List<int> ();
    
    public bool used = true;
    
    /// <summary>
    /// Scratch list reused by GetUniqueVertices, so a list returned earlier is overwritten by the
    /// next call.
    /// </summary>
    private List<PolygonVertex> tempVtx = new List<PolygonVertex> ();
    
    //uses private value of editor position
    //must be cached for performance
    private Vector3 position;
    
    /// <summary>
    /// Largest distance from the cached position to any edge endpoint; Contains uses it as a quick
    /// rejection test.
    /// </summary>
    public float boundingRadius;
    
    /// <summary>
    /// Filled by ConstructNeighbourArray during Initialize(); null until then.
    /// </summary>
    private List<AStarNode> _neighbours;
    
    /// <summary>
    /// Collects each edge's endpoints once, in first-seen order: for edges A-B, B-C, C-D, D-A this
    /// yields A, B, C, D. The Contains check makes it quadratic in edge count.
    /// </summary>
    public List<PolygonVertex> GetUniqueVertices ()
    {
        tempVtx.Clear ();
        for (int vtx = 0; vtx < privateEdges.Count; vtx++) {
            if (!tempVtx.Contains (GetEdge (vtx).from)) {
                tempVtx.Add (GetEdge (vtx).from);
            }
            
            if (!tempVtx.Contains (GetEdge (vtx).to)) {
                tempVtx.Add (GetEdge (vtx).to);
            }
        }
        return tempVtx;
    }
    
    /// <summary>
    /// Returns the centroid cached by Initialize(), not a live value, so it goes stale if vertices
    /// move afterwards.
    /// </summary>
    public Vector3 playerPosition {
        get {
            return position;
        }
    }
    
    /// <summary>
    /// Recomputed on every call. Each edge adds both endpoints, so in a closed loop every vertex is
    /// counted twice and the result is the vertex mean. For example, a 10x10 square centred on the
    /// origin gives eight points summing to zero, divided by 8.
    /// </summary>
    public Vector3 editorPosition {
        //Average all edge positions
        get {
            // Returns the origin for an empty polygon rather than dividing by zero; only edge 0 is
            // checked for null.
            if (privateEdges.Count == 0 || GetEdge (0) == null) {
                return Vector3.zero;
            }
            
            Vector3 averagePos = Vector3.zero;
            for (int edge = 0; edge < privateEdges.Count; edge++) {
                averagePos += GetEdge (edge).from.position;
                averagePos += GetEdge (edge).to.position;
            }
            return averagePos / (privateEdges.Count * 2);
        }
    }
    
    /// <summary>
    /// True as soon as any one edge has a neighbour link.
    /// </summary>
    public bool connected {
        get {
            for ( int e = 0; e < privateEdges.Count; e++ )
            {
                if ( GetEdge(e).connected )
                {
                    return true;
                }
            }
            return false;
        }
    }
    
    /// <summary>
    /// Logs a stored index that is past the end of owner.edges, naming the polygon and the mesh's
    /// parent object, before indexing with it.
    /// </summary>
    public PolygonEdge GetEdge (int index)
    {
        if (privateEdges [index] >= owner.edges.Count) {
            Debug.Log ("Incorrect index in: " + name + " " + owner.transform.parent.name, owner.gameObject);
        }
        return owner.edges [privateEdges [index]];
    }
    
    //Cached list of polygon neighbours
    public List<AStarNode> neighbours {
        get {
            return _neighbours;
        }
    }
    
    /// <summary>
    /// Treats the neighbour as a NavigationPolygon and allows the move only when its blockLayers
    /// and the traveller's travelLayers share no bit. For example, 0b0101 &amp; 0b0010 is 0, so the
    /// move is allowed.
    /// </summary>
    public bool CanMoveTo (AStarNode neighbour, AStarTraveller traveller)
    {
        return ((neighbour as NavigationPolygon).blockLayers & traveller.travelLayers) == 0;
    }
    
    /// <summary>
    /// Cost of crossing this polygon: the distance from the midpoint of the edge shared with the
    /// previous node (or from the cached centroid when there is none) to the midpoint of the edge
    /// shared with the next node. Returns infinity when the next node is not adjacent.
    /// </summary>
    public float DistanceTo (AStarNode to, AStarNode from, AStarTraveller traveller)
    {
        //Search for both the from's edge and to's edge
        PolygonEdge fromEdge = null;
        PolygonEdge toEdge = null;
        
        // Only connected edges can lead to another polygon, so the others are skipped; the first
        // match for each side wins.
        for (int s = 0; s < privateEdges.Count; s++) {
            PolygonEdge edge = GetEdge (s);
            
            if ( !edge.connected )
                continue;
            
            // from is null at the start of a path, so no entry edge is looked for then.
            if ( fromEdge == null && from != null && object.ReferenceEquals ( edge.neighbour.polygon, from )) {
                fromEdge = edge.neighbour;
            }
            
            if ( toEdge == null && object.ReferenceEquals ( edge.neighbour.polygon, to )) {
                toEdge = edge.neighbour;
            }
        }
        
        Vector3 lastPoint;
        if (fromEdge == null) {
            lastPoint = position;
        } else {
            lastPoint = (fromEdge.from.position + fromEdge.to.position) * 0.5f;
        }
        
        //return infinite value if the stipulated neighbour is not this node's neighbour
        if (toEdge == null)
            return Mathf.Infinity;
        
        // Example: an entry midpoint of (0,0,0) and an exit edge from (4,0,0) to (4,0,2) give a
        // midpoint of (4,0,1) and a cost of about 4.12.
        Vector3 curPoint = (toEdge.from.position + toEdge.to.position) * 0.5f;
        
        return Vector3.Distance (lastPoint, curPoint);
    }
    
    /// <summary>
    /// Straight-line distance between cached centroids, used as the estimate; both polygons must
    /// have run Initialize().
    /// </summary>
    public float EstimatedDistanceTo (AStarNode goal)
    {
        return Vector3.Distance ((goal as NavigationPolygon).position, position);
    }
    
    /// <summary>
    /// Seeds a square of side 10 on the XZ plane, with corners at plus or minus 5 along X and Z
    /// from pos.
    /// </summary>
    private void InitializeEdges (Vector3 pos)
    {
        float squareSize = 5;
        InitializeEdges (pos + (Vector3.right + Vector3.forward) * squareSize,
                         pos + (Vector3.right - Vector3.forward) * squareSize,
                         pos + (-Vector3.right - Vector3.forward) * squareSize,
                         pos + (-Vector3.right + Vector3.forward) * squareSize);
    }
    
    /// <summary>
    /// Drops the current edge references and builds a closed loop a-b-c-d-a from four new vertices;
    /// edges previously referenced stay in owner.edges.
    /// </summary>
    private void InitializeEdges (Vector3 a, Vector3 b, Vector3 c, Vector3 d)
    {
        //Clear all references to edges
        privateEdges.Clear ();
        
        //Create four blank vertices
        int firstIndex = owner.CreateVertex (a);
        int secondIndex = owner.CreateVertex (b);
        int thirdIndex = owner.CreateVertex (c);
        int fourthIndex = owner.CreateVertex (d);
        
        //Create edges
        privateEdges.Add (owner.CreateEdge (this, firstIndex, secondIndex));
        privateEdges.Add (owner.CreateEdge (this, secondIndex, thirdIndex));
        privateEdges.Add (owner.CreateEdge (this, thirdIndex, fourthIndex));
        privateEdges.Add (owner.CreateEdge (this, fourthIndex, firstIndex));
    }
    
    /// <summary>
    /// Starts a standalone polygon in master as the default square around pos.
    /// </summary>
    public void Initialize (NavigationMesh master, Vector3 pos)
    {
        owner = master;
        InitializeEdges (pos);
    }
    
    /// <summary>
    /// Grows a new quad outward from edge e of neighbour. The reversed copy of e becomes edge 0,
    /// the two far corners lie 10 units away on the side facing away from the neighbour's centre,
    /// and edge 0 is then welded to e.
    /// </summary>
    public void Initialize (NavigationMesh master, NavigationPolygon neighbour, PolygonEdge e)
    {
        owner = master;
        
        //Calculate the direction vector
        Vector3 outside = e.from.position - neighbour.editorPosition;
        // Vector3.Reflect treats side as a plane normal, so only the part of outside along the
        // edge flips. inside minus the neighbour's centre then equals twice the perpendicular from
        // the centre to the edge line, pointing away from the neighbour.
        Vector3 side = (e.to.position - e.from.position).normalized;
        
        //Reflect
        Vector3 inside = e.from.position + Vector3.Reflect (outside, side);
        // The corners are listed as e.to then e.from, so edge 0 runs opposite to e, which is the
        // pairing CheckWeld requires.
        InitializeEdges (e.to.position,
                         e.from.position,
                         e.from.position + (inside - neighbour.editorPosition).normalized * 10,
                         e.to.position + (inside - neighbour.editorPosition).normalized * 10);
        
        //Begin welding edge #0
        Weld (GetEdge (0), e);
    }
    
    /// <summary>
    /// Two edges may be welded only when they run in opposite directions over the same points:
    /// a.from must validate against b.to, and a.to against b.from.
    /// </summary>
    public static bool CheckWeld (PolygonEdge aEdge, PolygonEdge bEdge)
    {
        if (aEdge.from.Validate (bEdge.to.position)
            && aEdge.to.Validate (bEdge.from.position)) {
            return true;
        } else {
            return false;
        }
    }
    
    /// <summary>
    /// Links the two edges as neighbours, then reconciles their vertices. Across meshes, it copies
    /// b's positions onto a's endpoints and records cross-mesh references. Within one mesh, it
    /// rewrites every used edge that refers to a's vertex indices so that it uses b's vertices
    /// instead.
    /// </summary>
    public static void Weld (PolygonEdge aEdge, PolygonEdge bEdge)
    {
        if (!CheckWeld (aEdge, bEdge))
            throw new Exception ("Weld would create broken mesh! Weld cancelled");
        
        PolygonEdge.Connect (aEdge, bEdge);
        
        if (aEdge.owner != bEdge.owner) {
            //This is the part where some vertices overwrite other vertices
            aEdge.from.position = bEdge.to.position;
            aEdge.to.position = bEdge.from.position;
            
            //Force the two vertices to reference each other
            //Note that the connection is not in the same polygon, so we can't use
            //the normal connection system for this case.
            
            aEdge.from.AddConnection (new ExternalConnection (bEdge.to, bEdge.owner));
            aEdge.to.AddConnection (new ExternalConnection (bEdge.from, bEdge.owner));
            
            bEdge.from.AddConnection (new ExternalConnection (aEdge.to, aEdge.owner));
            bEdge.to.AddConnection (new ExternalConnection (aEdge.from, aEdge.owner));
            
            return;
        }
        
        // a's endpoint indices are saved first, because the loop below rewrites aEdge's own
        // indices along with all the others.
        int f0 = aEdge.vertexIndices [0];
        int f1 = aEdge.vertexIndices [1];
        
        //Redirect references (since the other edge is guaranteed to be adjacent to this one, this will cover all edges).
        for (int i = 0; i < aEdge.owner.edges.Count; i++) {
            PolygonEdge e = aEdge.owner.edges [i];
            
            if (!e.used)
                continue;
            
            // f0 maps to b's second vertex and f1 to b's first, mirroring the opposite directions
            // of the welded edges.
            if (e.vertexIndices [0] == f0) {
                e.vertexIndices [0] = bEdge.vertexIndices [1];
            }
            
            if (e.vertexIndices [0] == f1) {
                e.vertexIndices [0] = bEdge.vertexIndices [0];
            }
            
            if (e.vertexIndices [1] == f0) {
                e.vertexIndices [1] = bEdge.vertexIndices [1];
            }
            
            if (e.vertexIndices [1] == f1) {
                e.vertexIndices [1] = bEdge.vertexIndices [0];
            }
            
            // Endpoints may have changed, so the cached line equation is rebuilt for every used
            // edge.
            e.RecalculateEquation ();
        }
        
        // Runs once after the loop, when a's old vertex indices may no longer be referenced by any
        // edge.
        aEdge.owner.UpdateUsedVertices ();
    }
    
    /// <summary>
    /// Clears the neighbour link on whichever edges are given, then removes the cross-mesh vertex
    /// links made by Weld, pairing a.from with b.to and b.from with a.to. Edges from the same mesh
    /// raise an exception after their links have already been cleared.
    /// </summary>
    public static void Unweld (PolygonEdge aEdge, PolygonEdge bEdge)
    {
        if (aEdge != null) {
            aEdge.neighbour = null;
        }
        
        if (bEdge != null) {
            bEdge.neighbour = null;
        }
        
        if (aEdge != null && bEdge != null) {
            if (aEdge.owner != bEdge.owner) {
                PolygonVertex.Disconnect (aEdge.from, bEdge.to);
                PolygonVertex.Disconnect (bEdge.from, aEdge.to);
            } else {
                throw new Exception ("can only unweld separate nav meshes");
            }
        }
    }
    
    /// <summary>
    /// Halves edge e in place. A new edge from e's first vertex to the midpoint is inserted just
    /// before e in privateEdges, and e is shortened to run from the midpoint to its old second
    /// vertex, so the loop order is kept.
    /// </summary>
    public void Split (PolygonEdge e)
    {
        //Create a vertex at the center of the selected edge
        //Note, the welding and un-welding functions must have been applied
        //before this function is called
        
        //Note: As of now, we only create one division at a time
        
        int centerVert = owner.CreateVertex ((e.to.position + e.from.position) / 2);
        int newEdge = owner.CreateEdge (this, e.vertexIndices[0], centerVert);
        
        // If e is not one of this polygon's edges, the new edge is still created in the mesh but
        // is not added to this list.
        for (int l = 0; l < privateEdges.Count; l++) {
            if (GetEdge (l) == e) {
                privateEdges.Insert (l, newEdge);
                break;
            }
        }

        // e.vertexIndices[1] is read before SetIndices replaces the pair, so the second endpoint
        // is kept.
        e.SetIndices (centerVert, e.vertexIndices[1]);
    }
    
    public void CleanUp ()
    {
    }
    
    /// <summary>
    /// The order matters: the bounding sphere is measured from the position set first, and the
    /// neighbour list reads the current edge links.
    /// </summary>
    public void Initialize ()
    {
        //Calculate the editor positon
        position = editorPosition;
		
        CalculateBoundingSphere ();
        ConstructNeighbourArray ();
        CalculateEquations ();
    }
    
    private void CalculateEquations ()
    {
        for (int e = 0; e < privateEdges.Count; e++) {
            GetEdge (e).RecalculateEquation ();
        }
    }
    
    private void CalculateBoundingSphere ()
    {
        boundingRadius = 0;
        for (int e = 0; e < privateEdges.Count; e++) {
            boundingRadius = Mathf.Max (boundingRadius, (position - GetEdge (e).from.position).magnitude);
            boundingRadius = Mathf.Max (boundingRadius, (position - GetEdge (e).to.position).magnitude);
        }
    }
    
    /// <summary>
    /// Rebuilt from scratch on each call; a polygon reached through two edges is added twice.
    /// </summary>
    private void ConstructNeighbourArray ()
    {
        _neighbours = new List<AStarNode> ();
        for (int e = 0; e < privateEdges.Count; e++) {
            PolygonEdge ed = GetEdge (e);
            
            //Add the neighbouring polygon to list of neighbours
            if (ed.connected && ed.polygon != null && ed.neighbour.polygon != null) {
                _neighbours.Add (ed.neighbour.polygon);
            }
        }
    }
    
    
    /// <summary>
    /// Flattens the point to this polygon's cached height and rejects it outside the bounding
    /// circle, including at exactly boundingRadius. Otherwise, every edge's CheckPoint must accept
    /// the point.
    /// </summary>
    public bool Contains (Vector3 point)
    {
        point.y = position.y;
        if ((position - point).magnitude < boundingRadius) {
            bool inside = true;
            for ( int e = 0; e < privateEdges.Count; e++ )
            {
                inside = inside && GetEdge(e).CheckPoint(point);
            }
            return inside;
        } else {
            return false;
        }
    }
    
    /// <summary>
    /// Returns the part of a move that stays walkable. The tested segment runs from from-moveVector
    /// to from+moveVector, so a crossing behind the start also counts. A passable edge hands the
    /// whole query to the neighbour polygon.
    /// </summary>
    public Vector3 ClampMoveVector (Vector3 from, Vector3 moveVector, Navigator navigator)
    {
        Vector2 p1 = Utils.ToYPlane (from - moveVector);
        Vector2 p2 = Utils.ToYPlane (from + moveVector);
        
        Vector2 n = Utils.ToYPlane(moveVector);
        for (int i = 0; i < privateEdges.Count; ++i) {
            PolygonEdge e = GetEdge(i);
            
            Vector2 e1 = Utils.ToYPlane (e.from.position); 
            Vector2 e2 = Utils.ToYPlane (e.to.position);
            
            float t = LineIntersect2D (e1, e2, p1, p2, n);
            float i_t = InverseLineIntersect2D (e1, e2, p1, p2);
            // Both parameters must lie in 0..1, meaning the crossing is on the edge and on the
            // tested segment.
            if ( t >= 0 && t <= 1 && i_t >= 0 && i_t <= 1 )
            {
                if ( !e.connected || !CanMoveTo(e.neighbour.polygon, navigator) ) //no connection or no movement
                {
                    //project this edge to see if we can glance off it
                    //but we project based on distance from it, and the length to the edge!
                    Vector3 edgeIntersect = e.from.position + (e.to.position - e.from.position) * t
                        - moveVector.normalized * owner.edgeOffset;
                    // The move is stopped edgeOffset short of the edge. The overshoot past that
                    // point is kept only along the edge direction, so the navigator slides along
                    // the wall instead of passing through.
                    Vector3 wallOffset = from + moveVector - edgeIntersect;
                    wallOffset = Vector3.Project (wallOffset, e.to.position - e.from.position);
                    
                    // If the slide would leave this polygon, it is clamped again starting from the
                    // stopping point.
                    if (!Contains (edgeIntersect+wallOffset))
                    {
                        return edgeIntersect + ClampMoveVector(edgeIntersect, wallOffset, navigator) - from;
                    }
                    else
                    {
                        return edgeIntersect + wallOffset - from;
                    }
                }
                else //recurse onto the neighbouring connection
                {
                    return e.neighbour.polygon.ClampMoveVector (from, moveVector, navigator);
                }
            }
        }
        // No edge is crossed, so the move is returned unchanged.
        return moveVector;
    }
    
    /// <summary>
    /// Returns the parameter along p1-p2 where it meets the line through p3 with direction n.
    /// Example: an edge from (0,0) to (2,0) with p3 (1,-1) and n (0,2) gives 2/4 = 0.5. Returns -1
    /// when the cross product of the directions has negative z. Parallel lines divide by zero, and
    /// the resulting infinity or NaN fails the callers' 0..1 checks.
    /// </summary>
    public static float LineIntersect2D (Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, Vector2 n)
    {
        if (Vector3.Cross(p2-p1, p4-p3).z < 0)
        {
            return -1;
        }
        return (n.x * (p1.y - p3.y) - n.y * (p1.x - p3.x)) / (n.y * (p2.x - p1.x) - n.x * (p2.y - p1.y));
    }
    
    /// <summary>
    /// Same solve for the other line: returns the parameter along p3-p4 at the crossing, with the
    /// same orientation rejection.
    /// </summary>
    private static float InverseLineIntersect2D (Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        if (Vector3.Cross(p2-p1, p4-p3).z < 0)
        {
            return -1;
        }
        
        return ((p2.x - p1.x) * (p1.y - p3.y) - (p2.y - p1.y) * (p1.x - p3.x)) / ((p4.y - p3.y) * (p2.x - p1.x) - (p4.x - p3.x) * (p2.y - p1.y));
    }
    
    /// <summary>
    /// Finds the first edge, in loop order, that the segment crosses and interpolates the line's
    /// own 3D endpoints with i_t, so the point's height follows the line rather than the edge.
    /// </summary>
    public bool GetIntersectPoint (Line l, out Vector3 point)
    {
        Vector2 p1 = Utils.ToYPlane (l.origin);
        Vector2 p2 = Utils.ToYPlane (l.destination);
        
        Vector2 n = p2 - p1;
        
        for (int i = 0; i < privateEdges.Count; ++i) {
            PolygonEdge e = GetEdge(i);
            Vector2 e1 = Utils.ToYPlane (e.from.position); 
            Vector2 e2 = Utils.ToYPlane (e.to.position);
            
            float t = LineIntersect2D (e1, e2, p1, p2, n);
            float i_t = InverseLineIntersect2D (e1, e2, p1, p2);
            if ( t >= 0 && t <= 1 && i_t >= 0 && i_t <= 1 )
            {
                point = l.origin + (l.destination - l.origin) * i_t;
                return true;
            }
        }
        point = Vector3.zero;
        return false;
    }
    
    /// <summary>
    /// Only the edge parameter is range-checked, so the first edge met by the infinite line through
    /// l decides the result. That is null when the edge is unconnected or blocked for the
    /// navigator, and otherwise the neighbour's matching edge.
    /// </summary>
    public PolygonEdge GetEdgeIntersect (Line l, Navigator navigator)
    {
        Vector2 p1 = Utils.ToYPlane (l.origin);
        Vector2 p2 = Utils.ToYPlane (l.destination);
        
        Vector2 n = p2 - p1;
        
        for (int i = 0; i < privateEdges.Count; ++i) {
            PolygonEdge e = GetEdge(i);
            
            Vector2 e1 = Utils.ToYPlane (e.from.position); 
            Vector2 e2 = Utils.ToYPlane (e.to.position);
            
            float t = LineIntersect2D (e1, e2, p1, p2, n);
            if ( t >= 0 && t <= 1 ) {
                if ( e.neighbour == null ) {
                    return null;
                }
                
                if ( !CanMoveTo ( e.neighbour.polygon, navigator ))  {
                    return null;    //Obstructed!
                }
                
                return e.neighbour;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Checks the cached neighbour list first, so non-adjacent pairs skip the edge scan;
    /// a.Initialize() must have built that list.
    /// </summary>
    public static PolygonEdge GetNeighbourEdge (NavigationPolygon a, NavigationPolygon b)
    {
        if (a.neighbours.Contains (b)) {
            for (int e = 0; e < a.privateEdges.Count; e++) {
                PolygonEdge ed = a.GetEdge (e);
                if (ed.neighbour != null && ed.neighbour.polygon == b) {
                    return ed;
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// The edge count followed by each edge's own text, concatenated.
    /// </summary>
    public override string ToString ()
    {
        string str = "edges: " + privateEdges.Count + ":\n";
        for (int i = 0; i < privateEdges.Count; i++) {
            PolygonEdge e = GetEdge (i);
            str += e.ToString();
        }
        return str;
    }
    
}
