/*
 * Holds a walkable surface built from polygons, edges and vertices, and tracks which Navigators
 * stand on it. Each enabled mesh joins a static list that the static lookups search for the
 * polygon containing a point or the nearest mesh or polygon. Entries are reused rather than
 * removed: each carries a used flag and the create methods fill the first unused slot before
 * growing a list, so indices stay stable. In play mode, Update keeps each active Navigator's
 * current polygon and mesh in step with its position, checking neighbouring polygons first and
 * optionally pulling a stray navigator back onto a nearby polygon.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class NavigationMesh : MonoBehaviour {
    List<NavigationMesh> _neighbours;
    public List<PolygonEdge> edges = new List<PolygonEdge>();
    public List<PolygonVertex> vertices = new List<PolygonVertex>();
    public List<NavigationPolygon> polygons = new List<NavigationPolygon>();

    /// <summary>
    /// Built on first read from used edges marked meshSwitch that lead to another mesh, with
    /// duplicates dropped, then cached, so edges changed later do not alter it.
    /// </summary>
    public List<NavigationMesh> neighbours {
        get {
            if (_neighbours == null) {
                _neighbours = new List<NavigationMesh>();
                foreach (var e in edges) {
                    if (e.used && e.meshSwitch
                            && e._neighbourOwner != this
                            && !_neighbours.Contains(e._neighbourOwner)) {
                        _neighbours.Add(e._neighbourOwner);
                    }
                }
            }
            return _neighbours;
        }
    }

    /// <summary>
    /// Created in Awake only when the application is playing.
    /// </summary>
    List<Navigator> navigators;
    List<Navigator> statics;

    public List<Navigator> staticObjects { get { return statics; } }

    /// <summary>
    /// Clamped moves shorter than this are zeroed by ClampMoveVector.
    /// </summary>
    public float numericInstabilityThreshold = 0.01f;
    public float edgeOffset = 0.1f;
    public float scale = 10;

    [HideInInspector]
    public NavigationPolygon selected;
    /// <summary>
    /// The averaged player position is computed once and cached here; later polygon changes do not
    /// move it.
    /// </summary>
    bool posInit;
    Vector3 pos;

    /// <summary>
    /// Places the new polygon at the mesh's transform position and makes it the selection.
    /// </summary>
    public void AddPolygon() {
        Vector3 pos = transform.position;
        selected = CreatePolygon();
        selected.Initialize(this, pos);
    }

    public void AddPolygon(NavigationPolygon neighbour, PolygonEdge e) {
        selected = CreatePolygon();
        selected.Initialize(this, neighbour, e);
    }

    /// <summary>
    /// Only the polygon's own edges are released; vertices are then released if no used edge still
    /// touches them, and the polygon slot stays in the list for reuse.
    /// </summary>
    public void RemovePolygon(NavigationPolygon polygon) {
        if (polygon == selected) {
            selected = null;
        }
        foreach (var e in polygon.privateEdges) {
            RemoveEdge(e);
        }
        UpdateUsedVertices();
        polygon.used = false;
    }

    /// <summary>
    /// Remove every single polygon, edge and
    /// vertex from this mesh
    /// </summary>
    public void Clear() {
        // Vertices and edges are released before the lists are emptied, so any neighbouring edge
        // loses its link back to these edges.
        selected = null;
        for (int i = 0; i < vertices.Count; i++) {
            RemoveVertex(i);
        }

        for (int i = 0; i < edges.Count; i++) {
            RemoveEdge(i);
        }

        polygons.Clear();
        vertices.Clear();
        edges.Clear();
    }

    /// <summary>
    /// Sets every vertex's height to zero, unused slots included.
    /// </summary>
    public void Flatten() {
        foreach (var v in vertices) {
            v.position = new Vector3(v.position.x, 0, v.position.z);
        }
    }

    /// <summary>
    /// Cleans the vertex and marks its slot free for CreateVertex to reuse.
    /// </summary>
    void RemoveVertex(int index) {
        vertices[index].Clean();
        vertices[index].used = false;
    }

    /// <summary>
    /// Clears the paired edge's link back to this one before freeing the slot, so the neighbour no
    /// longer points at a released edge.
    /// </summary>
    void RemoveEdge(int index) {
        if (edges[index].neighbour != null) {
            edges[index].neighbour.neighbour = null;
        }
        edges[index].used = false;
    }

    /// <summary>
    /// Updates and cleans up the list of vertices which may or
    /// may not be used.
    /// </summary>
	public void UpdateUsedVertices() {
        // Marks every vertex unused, re-marks the endpoints of each used edge, then cleans the
        // rest; a vertex shared by a removed edge and a surviving one is kept.
        for (int i = 0; i < vertices.Count; i++) {
            vertices[i].used = false;
        }

        for (int i = 0; i < edges.Count; i++) {
            if (edges[i].used) {
                edges[i].from.used = true;
                edges[i].to.used = true;
            }
        }

        for (int i = 0; i < vertices.Count; i++) {
            if (!vertices[i].used) {
                vertices[i].Clean();
            }
        }
    }

    /// <summary>
    /// Creates a new vertex
    /// </summary>
    /// <returns>The vertex id.</returns>
    /// <param name="pos">Position.</param>
    public int CreateVertex(Vector3 pos) {
        // Reuses the first free slot, so the returned id may be below Count; with slots 0 and 2
        // used and 1 free, the new vertex gets id 1.
        PolygonVertex v = new PolygonVertex(this, pos);
        for (int i = 0; i < vertices.Count; i++) {
            if (!vertices[i].used) {
                vertices[i] = v;
                return i;
            }
        }

        vertices.Add(v);

        return vertices.Count - 1;
    }

    /// <summary>
    /// Creates a new edge from vertices
    /// </summary>
    /// <returns>The edge id.</returns>
    /// <param name="a">First vertex</param>
    /// <param name="b">Second vertex</param>
    public int CreateEdge(NavigationPolygon p, int a, int b) {
        // Fills the first unused edge slot, else appends; the returned id is the list index.
        PolygonEdge e = new PolygonEdge(this, p, a, b);
        for (int i = 0; i < edges.Count; i++) {
            if (!edges[i].used) {
                edges[i] = e;
                return i;
            }
        }

        edges.Add(e);
        return edges.Count - 1;
    }

    /// <summary>
    /// Creates a new quad
    /// </summary>
    /// <returns>The quad.</returns>
    public NavigationPolygon CreatePolygon() {
        // A reused slot is flagged used again here; a newly made polygon is appended as
        // constructed.
        for (int i = 0; i < polygons.Count; i++) {
            if (!polygons[i].used) {
                polygons[i].used = true;
                return polygons[i];
            }
        }

        var polygon = new NavigationPolygon();
        polygons.Add(polygon);
        return polygon;
    }

    /// <summary>
    /// Compares the distance Line.ClosestPointOnCurve reports for each used edge's segment and
    /// keeps the smallest; returns null when no edge is used.
    /// </summary>
    public PolygonEdge ClosestEdge(Vector3 point) {
        PolygonEdge closestEdge = null;
        float minDist = Mathf.Infinity;

        Line lineTest;

        float currentDistance;
        float currentLongest;
        foreach (var e in edges) {
            if (!e.used)
                continue;
            lineTest = new Line(e.from.position, e.to.position);

            lineTest.ClosestPointOnCurve(point, 0, out currentDistance, out currentLongest);

            if (currentDistance < minDist) {
                minDist = currentDistance;
                closestEdge = e;
            }
        }
        return closestEdge;
    }

    /// <summary>
    /// Gets the player position.
    /// </summary>
    /// <value>The player position.</value>
    public Vector3 playerPosition {
        get {
            // Averages the player positions of used polygons; with none used it falls back to the
            // transform position. Example: (0,0,0) and (4,0,2) give (2,0,1).
            if (!posInit) {
                posInit = true;
                int count = 0;
                pos = Vector3.zero;
                foreach (var q in polygons) {
                    if (q.used) {
                        pos += q.playerPosition;
                        count++;
                    }
                }
                if (count == 0) {
                    pos = transform.position;
                }
                else {
                    pos /= count;
                }
            }
            return pos;
        }
    }

    /// <summary>
    /// Shared by every mesh: OnEnable adds to it and OnDisable removes from it; del is scratch
    /// space for Subscribe.
    /// </summary>
    private static List<NavigationMesh> meshes = new List<NavigationMesh>();
    private static List<NavigationMesh> del = new List<NavigationMesh>();
    /// <summary>
    /// Gets all (enabled) meshes in the scene
    /// </summary>
    /// <value>All meshes.</value>
    public static List<NavigationMesh> allMeshes { get { return meshes; } }

    /// <summary>
    /// Both branches initialize every used polygon; only play mode also creates the navigator
    /// lists.
    /// </summary>
    private void Awake() {
        if (Application.isPlaying) {
            navigators = new List<Navigator>();
            statics = new List<Navigator>();

            foreach (var q in polygons) {
                if (q.used) {
                    q.Initialize();
                }
            }
        }
        else {
            foreach (var q in polygons) {
                if (q.used) {
                    q.Initialize();
                }
            }
        }
    }

    void OnEnable() {
        Subscribe(this);
    }

    /// <summary>
    /// Finds the quad that encloses a certain position
    /// </summary>
    /// <returns>The quad that encloses the position or null if no
    /// such quad exists</returns>
    /// <param name="position">Position.</param>
    public NavigationPolygon FindQuadForPoint(Vector3 position) {
        foreach (var q in polygons) {
            if (q.used && q.Contains(position)) {
                return q;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds a polygon, located in any mesh that contains a certain position
    /// </summary>
    /// <returns>The polygon that contains the position or null, if no
    /// such polygon exists</returns>
    /// <param name="position">Position.</param>
    public static NavigationPolygon FindPolygonForPoint(Vector3 position) {
        // Returns the first containing polygon in the shared list's current order, which
        // FindMeshesByDistance can change.
        foreach (var m in meshes) {
            NavigationPolygon quad = m.FindQuadForPoint(position);
            if (quad != null) {
                return quad;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the closest mesh for a navigator
    /// </summary>
    /// <returns>The closest mesh.</returns>
    /// <param name="n">Navigator to search for</param>
    public static NavigationMesh FindClosestMesh(Navigator n) {
        NavigationMesh closest = null;
        float minDist = Mathf.Infinity;
        foreach (var m in meshes) {
            float d = Vector3.Distance(
				m.playerPosition, n.position);
            if (d < minDist) {
                closest = m;
                minDist = d;
            }
        }
        return closest;
    }

    /// <summary>
    /// Sorts the shared static list in place by distance from the navigator and returns it, so the
    /// order of allMeshes changes for every caller.
    /// </summary>
    public static List<NavigationMesh> FindMeshesByDistance(Navigator n) {
        NavMeshSorter comparer = new NavMeshSorter(n.position);
        meshes.Sort(comparer);
        return meshes;
    }

    /// <summary>
    /// Returns a new list holding only used polygons, nearest first, leaving polygons untouched.
    /// </summary>
    public List<NavigationPolygon> FindPolygonsByDistance(Navigator n) {
        NavPolySorter comparer = new NavPolySorter(n.position);
        var copy = new List<NavigationPolygon>(polygons.Count);
        foreach (var p in polygons) {
            if (p.used) {
                copy.Add(p);
            }
        }
        copy.Sort(comparer);
        return copy;
    }

    /// <summary>
    /// Finds the closest polygon for a navigator
    /// </summary>
    /// <returns>The closest polygon.</returns>
    /// <param name="n">Navigator to search for</param>
    public NavigationPolygon FindClosestPolygon(Navigator n) {
        // Distance is computed for every polygon but only used ones can win; the result is null
        // when none is used.
        NavigationPolygon closest = null;
        float minDist = Mathf.Infinity;
        foreach (var p in polygons) {
            float d = Vector3.Distance(
				p.playerPosition, n.position);
            if (p.used && d < minDist) {
                closest = p;
                minDist = d;
            }
        }
        return closest;
    }

    /// <summary>
    /// Finds the mesh that encloses the Navigator's position
    /// </summary>
    /// <returns>The mesh.</returns>
    /// <param name="n">Navigator to search for</param>
    static NavigationMesh FindMesh(Navigator n) {
        // A mesh that contains the position wins and sets the navigator's current polygon;
        // otherwise the nearest mesh is assigned with no polygon, which is null when no mesh is
        // enabled.
        foreach (var m in meshes) {
            NavigationPolygon quad = m.FindQuadForPoint(n.position);
            if (quad != null) {
                n.ownerMesh = m;
                n.currentPolygon = quad;
                return m;
            }
        }
        n.ownerMesh = FindClosestMesh(n);
        n.currentPolygon = null;
        return n.ownerMesh;
    }

    /// <summary>
    /// Subscribe and do cleanup for all null references
    /// in the meshes collection
    /// </summary>
    /// <param name="m">Mesh to add to the list</param>
    static void Subscribe(NavigationMesh m) {
        // Destroyed Unity objects test as false; they are gathered into del first and removed
        // afterwards so the list is not changed while being scanned.
        del.Clear();
        for (int i = 0; i < meshes.Count; i++) {
            if (meshes[i]) {
                continue;
            }
            del.Add(meshes[i]);
        }
        for (int i = 0; i < del.Count; i++) {
            meshes.Remove(del[i]);
        }
        meshes.Add(m);
    }

    void OnDisable() {
        meshes.Remove(this);
    }

    /// <summary>
    /// Registers a nagivator with a mesh
    /// wherever its current quad is
    /// </summary>
    /// <param name="n">Navigator to register</param>
    public static NavigationMesh RegisterNavigator(Navigator n) {
        // Only a found mesh records the navigator and marks it active.
        NavigationMesh mesh = FindMesh(n);
        if (mesh != null) {
            mesh.navigators.Add(n);
            n.currentMesh = mesh;
            n.isActive = true;
        }
        return mesh;
    }

    public static NavigationMesh RegisterStatic(Navigator n) {
        NavigationMesh mesh = FindMesh(n);
        if (mesh != null) {
            mesh.statics.Add(n);
            n.currentMesh = mesh;
        }
        return mesh;
    }

    /// <summary>
    /// Clears the navigator's mesh and polygon references; its isActive flag is left as it was.
    /// </summary>
    public void UnregisterNavigator(Navigator n) {
        navigators.Remove(n);
        n.ownerMesh = null;
        n.currentPolygon = null;
        n.currentMesh = null;
    }

    public void UnregisterStatic(Navigator n) {
        statics.Remove(n);
        n.ownerMesh = null;
        n.currentPolygon = null;
        n.currentMesh = null;
    }

    /// <summary>
    /// Clamps a movement vector to the surface of the mesh
    /// </summary>
    /// <returns>The move vector.</returns>
    /// <param name="n">Navigator.</param>
    /// <param name="moveVector">Move vector.</param>
    public Vector3 ClampMoveVector(Navigator n, Vector3 moveVector) {
        Vector3 result;
        // Without a current polygon the move is allowed whole only if it ends inside a polygon of
        // this mesh, which then becomes current; otherwise the navigator stays put.
        if (n.currentPolygon == null) {
            n.currentPolygon = FindQuadForPoint(n.position + moveVector);
            if (n.currentPolygon == null) {
                result = Vector3.zero;
            }
            else {
                result = moveVector;
            }
        }
        else {
            result = n.currentPolygon.ClampMoveVector(n.position, moveVector, n);
        }
        // Example: with the default threshold 0.01, a clamped move of length 0.005 becomes zero.
        if (result.magnitude < numericInstabilityThreshold) {
            result = Vector3.zero;
        }
        return result;
    }

    /// <summary>
    /// Swaps in the given travel layers for one clamp and restores the previous value afterwards.
    /// </summary>
    public Vector3 ClampMoveVector(Navigator n, Vector3 moveVector, int travelLayer) {
        Vector3 result;
        int previous = n.travelLayers;
        n.travelLayers = travelLayer;
        result = ClampMoveVector(n, moveVector);
        n.travelLayers = previous;
        return result;
    }

    private void Update() {
        if (!Application.isPlaying)
            return;
        foreach (var n in navigators) {
            if (!n.isActive) {
                continue;
            }
            Vector3 start = n.position;
            NavigationPolygon prev = n.currentPolygon;
            // Polygons are searched only when the navigator has left its current one: its
            // neighbours first, then the whole mesh.
            if (n.currentPolygon == null || !n.currentPolygon.Contains(start)) {

                bool foundOne = false;
                if (n.currentPolygon != null) {
                    var neighbours = n.currentPolygon.neighbours;
                    foreach (NavigationPolygon p in neighbours) {
                        if (p.Contains(start)) {
                            foundOne = true;
                            n.currentPolygon = p;
                            break;
                        }
                    }
                }
                if (!foundOne) {
                    n.currentPolygon = FindQuadForPoint(start);
                }


                // Up to three nearest meshes and three nearest polygons in each are tried; a line
                // from each polygon's player position to the navigator is intersected with that
                // polygon, and the closest intersection becomes the navigator's position.
                if (n.currentPolygon == null && n.forceOnMesh) {
                    var meshes = FindMeshesByDistance(n);
                    Vector3 intersection = Vector3.zero;
                    int meshCount = Mathf.Min(3, meshes.Count);
                    float minDist = float.PositiveInfinity;
                    NavigationPolygon closest = null;
                    NavigationMesh closestMesh = null;
                    for (int i = 0; i < meshCount; i++) {
                        var mesh = meshes[i];
                        var polygons = mesh.FindPolygonsByDistance(n);
                        int qc = Mathf.Min(3, polygons.Count);
                        for (int j = 0; j < qc; j++) {
                            var q = polygons[j];
                            Line l = new Line(q.playerPosition, n.position);
                            Vector3 inters;
                            if (q.GetIntersectPoint(l, out inters)) {
                                float dist2 = Vector3.Distance(inters, n.position);
                                if (dist2 < minDist) {
                                    minDist = dist2;
                                    intersection = inters;
                                    closest = q;
                                    closestMesh = meshes[i];
                                }
                            }
                        }
                    }

                    // minDist stays infinite when no intersection was found, leaving the navigator
                    // where it was.
                    if (minDist < Mathf.Infinity) {
                        n.position = intersection;
                        n.currentMesh = closestMesh;
                        n.currentPolygon = closest;
                    }
                }
                else if (n.currentPolygon == null) {
                    // A navigator off every polygon of this mesh is re-homed through FindMesh,
                    // which may assign a different mesh.
                    FindMesh(n);
                }
            }

            // The current mesh follows the polygon's owner, so crossing a meshSwitch edge points
            // the navigator at the other mesh while it stays in this mesh's navigators list.
            if (n.currentPolygon != prev && n.currentPolygon != null) {
                n.currentMesh = n.currentPolygon.owner;
            }
        }
    }

    /// <summary>
    /// Depth-first search over mesh neighbours; the visited list stops cycles.
    /// </summary>
    bool Search(NavigationMesh b, List<NavigationMesh> visited) {
        visited.Add(this);
        foreach (var m in neighbours) {
            if (m == b) {
                return true;
            }
            if (!visited.Contains(m) && m.Search(b, visited)) {
                return true;
            }
        }
        return false;
    }

    public static bool AreConnected(NavigationMesh a, NavigationMesh b) {
        // A mesh without neighbours counts as connected to nothing.
        if (a.neighbours.Count == 0 || b.neighbours.Count == 0) {
            return false;
        }
        return a.Search(b, new List<NavigationMesh>());
    }

    /// <summary>
    /// Draws each used edge faintly and, in play mode, a sphere at the cached player position.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = new Color(1, 0, 0, 0.1F);
        if (Application.isPlaying)
            Gizmos.DrawSphere(playerPosition, 1);
        Gizmos.color = new Color(1, 1, 0, 0.1F);
        foreach (var e in edges) {
            if (e.used) {
                Gizmos.DrawLine(e.from.position, e.to.position);
            }
        }
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = new Color(1, 0, 0, 1F);
        if (Application.isPlaying)
            Gizmos.DrawSphere(playerPosition, 1);
    }

    /// <summary>
    /// Lists every polygon slot, unused ones included; a null slot prints a placeholder line.
    /// </summary>
    public override string ToString() {
        string result = "quads: " + polygons.Count + ":\n";
        foreach (var q in polygons) {
            if (q != null) {
                result += q + "\n";
            }
            else {
                result += "<bugged quad>\n";
            }
        }
        return result;
    }
}

/// <summary>
/// Orders meshes by the distance from their player position to the given point; a null compares
/// equal.
/// </summary>
struct NavMeshSorter : IComparer<NavigationMesh> {
    Vector3 position;

    public NavMeshSorter(Vector3 pos) {
        position = pos;
    }

    public int Compare(NavigationMesh x, NavigationMesh y) {
        int result = 0;
        if (x != null && y != null) {
            float d1 = Vector3.Distance(x.playerPosition, position);
            float d2 = Vector3.Distance(y.playerPosition, position);
            result = d1.CompareTo(d2);
        }
        return result;
    }
}

/// <summary>
/// Same ordering for polygons, used by FindPolygonsByDistance.
/// </summary>
class NavPolySorter : IComparer<NavigationPolygon> {
    Vector3 position;

    public NavPolySorter(Vector3 pos) {
        position = pos;
    }

    public int Compare(NavigationPolygon x, NavigationPolygon y) {
        int result = 0;
        if (x != null && y != null) {
            float d1 = Vector3.Distance(x.playerPosition, position);
            float d2 = Vector3.Distance(y.playerPosition, position);
            result = d1.CompareTo(d2);
        }
        return result;
    }
}
