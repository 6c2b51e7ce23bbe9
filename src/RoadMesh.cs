/*
 * Builds a road mesh by sweeping a 2D cross-section profile along the road nodes under this
 * object, and provides an angle ordering for navigation points around a node. GenerateMesh
 * prepares the profile and triangle sets, walks the node graph to store texture coordinates in
 * each node's neighbour hashtables, and lets a per-node generator append vertex strips and
 * triangles through the public Add and Connect methods. It then joins strips of neighbouring nodes
 * and turns each triangle set into its own child object. Every triangle set holds indices into the
 * shared vertices and texCoords lists, which must stay the same length. neighbourCount is set
 * before each generator runs and decides which triangle set receives its quads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RoadMesh : MonoBehaviour {

    /// <summary>
    /// Keys of the meshes dictionary; the road and intersection keys get a submesh number appended,
    /// the inner key is used as is.
    /// </summary>
    private const string breakpointPrefix = "road material ";
    private const string intersectPrefix = "intersection material ";
    private const string innerPrefix = "curved intersection inner material ";
    /// <summary>
    /// Every created child gets this name, and Clean removes children by matching it.
    /// </summary>
    private const string meshObjectName = "RoadMesh";

    public LayerMask meshLayer = 0;
    /// <summary>
    /// Passed as the raycast mask; -1 sets every bit, so any layer can catch a vertex.
    /// </summary>
    public LayerMask vertexCastLayer = -1;
    public bool castRays = true;
    /// <summary>
    /// Added above the ray hit, together with the profile height, when a vertex is dropped onto the
    /// ground.
    /// </summary>
    public float roadElevation = 0.5f;
    public GameObject lightMapReference;
    /// <summary>
    /// Generate reads materials and tags in one running order: road submeshes, then intersection
    /// submeshes if enabled, then the inner hull. With the default profile that is 3+1 entries, or
    /// 3+3+1 with intersections.
    /// </summary>
    public Material[] defaultMaterials;
    public string[] defaultTags;
    public PhysicMaterial defaultPhysicsMaterial;

    /// <summary>
    /// Converts metres into texture V along the road, and into planar UVs for the hull.
    /// </summary>
    public float texturePerMeter = 0.2f;

    // PROFILE DESCRIPTION
    //

    public Vector3[] profile = new Vector3[]{
        // 0 Bottom middle
        new Vector3(0.0f, -1.0f, 0),
        // 1 Bottom left
        new Vector3(-1.0f, -1.0f, 0),
        // 2 Sidewalk left vertical
        new Vector3(-1.0f, 0.06f, 0),
        // 3 
        new Vector3(-0.8f, 0.06f, 0),
        // 4 Sidewalk left tilt down
        new Vector3(-0.77f, 0, 0),
        // 5 
        new Vector3(-0.77f, 0, 0),
        // 6
        new Vector3(-0.3f, 0, 0),
        // 7 Middle
        new Vector3(0.3f, 0, 0),
        // 8 
        new Vector3(0.77f, 0, 0),
        // 9
        new Vector3(0.77f, 0, 0),
        // 10 Sidewalk right tilt up
        new Vector3(0.8f, 0.06f, 0),
        // 11
        new Vector3(1.0f, 0.06f, 0), 
        // 12 Sidewalk right vertical
        new Vector3(1.0f, -1.0f, 0),
        // 13 Bottom middle
        new Vector3(0, -1.0f, 0)
    };

    /// <summary>
    /// Profile x is multiplied by this through the scaled direction vector; profile y is used
    /// unscaled as height.
    /// </summary>
    public float meshWidth = 10.0f;
    public TextureMode textureMode = TextureMode.wrapX;

    /// <summary>
    /// Maps profile x into a range of width 2 using the profile bounding box. The default profile
    /// spans x -1..1, so the result equals x. AddVertexStrip multiplies it by angle to bank the
    /// road.
    /// </summary>
    private float NormalizedProfileCoordinate( int profIndex )
    {
        return (profile[profIndex].x * 2 / profileBBX.width);
    }

    /// <summary>
    /// Length of profile segment i to i+1 along the axis picked by textureMode; i+1 must be a valid
    /// index. wrapDistance scales only x by meshWidth, because y is applied unscaled in world
    /// space.
    /// </summary>
    private float Distance( int i )
    {
        float dist = 0;

        switch( textureMode )
        {
            case TextureMode.wrapX:
                dist = Mathf.Abs (profile[i].x - profile[i+1].x);
                break;
            case TextureMode.wrapY:
                dist = Mathf.Abs (profile[i].y - profile[i+1].y);
                break;
            case TextureMode.wrapDistance:
                Vector3 d = profile[i] - profile[i+1];
                d.x *= meshWidth;
                d.z = 0;
                dist = d.magnitude;
                break;
            default:
                dist = Mathf.Abs (profile[i].x - profile[i+1].x);
                break;
        } 

        return dist;
    }

    private int[] profileBreakpoints;
    private Rect profileBBX;

    /// <summary>
    /// Writes each profile point's U coordinate into its z. Within each breakpoint range, the
    /// cumulative segment length is normalised to 0..1. Default profile with wrapX, range 0..4: x
    /// values 0,-1,-1,-0.8,-0.77 give sums 0,1,1,1.2,1.23, so z becomes 0, 0.81, 0.81, 0.98, 1.
    /// profileBreakpoints must already be computed.
    /// </summary>
    private void CalculateTextureCoordinates()
    {
        float[] cumulativeDist = new float[profile.Length];
        float summation = 0;
        int i;

        for (i = 0; i < profile.Length-1; i++) 
        {
            cumulativeDist[i] = summation;
            summation += Distance(i);
        }

        // The loop leaves i at the last profile index, so the last point gets the full total.
        cumulativeDist[i] = summation;

        int start = 0;
        // Runs one time more than there are breakpoints; the extra pass covers the range from the
        // last breakpoint to the end of the profile.
        for (int b = 0; b <= profileBreakpoints.Length; b++) 
        {
            int end = profile.Length - 1;

            if( b < profileBreakpoints.Length )
                end = profileBreakpoints[b];

            for (int j = start; j <= end; j++) {
                profile[j].z = (cumulativeDist[j] - cumulativeDist[start]) / (cumulativeDist[end] - cumulativeDist[start]);
            }

            // A breakpoint point closes one range and the next point opens the following one, so
            // each range restarts at U 0.
            start = end + 1;
        }
    }

    /// <summary>
    /// A breakpoint is an index whose next point has the same x and y, so no quad is built there.
    /// In the default profile, points 4/5 and 8/9 coincide, giving breakpoints [4, 8]. That makes
    /// three road submeshes covering points 0..4, 5..8 and 9..13.
    /// </summary>
    private void CalculateBreakpoints()
    {
        System.Collections.ArrayList breakpoints = new System.Collections.ArrayList();

        for (int i = 0; i < profile.Length - 1; i++) 
        {
            if (!HasQuad (i))
                breakpoints.Add (i);
        }

        profileBreakpoints = (int[]) breakpoints.ToArray (typeof(int));
    }

    private void CalculateProfileBBX()
    {
        // Starts as a zero-size rectangle at point 0 and grows in x and y to enclose every point.
        profileBBX = new Rect (profile[0].x, profile[0].y, 0.0f, 0.0f);

        for (int i=1; i < profile.Length; i++) 
        {
            if (profile [i].x < profileBBX.xMin)
                profileBBX.xMin = profile [i].x;

            if (profile [i].y < profileBBX.yMin)
                profileBBX.yMin = profile [i].y;

            if (profile [i].x > profileBBX.xMax)
                profileBBX.xMax = profile [i].x;

            if (profile [i].y > profileBBX.yMax)
                profileBBX.yMax = profile [i].y;
        }
    }

    /// <summary>
    /// Static, so all RoadMesh instances share it; each InitializeProfile overwrites it with the
    /// normals of its own profile.
    /// </summary>
    private static Vector3[] profileNormals;
    /// <summary>
    /// First index whose next point differs in x, so the segment used to compare strip directions
    /// has a horizontal extent. For the default profile it is 0, because point 0 (x 0) and point 1
    /// (x -1) differ.
    /// </summary>
    private int profileTestIndex;

    private void InitializeProfile ()
    {
        profileNormals = new Vector3[profile.Length - 1];
        
        for (int i = 0; i < profile.Length-1; i++) {
            // Cross product of the segment direction with -z gives the in-plane perpendicular. The
            // default bottom segment runs from 0 to 1 along (-1,0,0), which gives the normal
            // (0,-1,0).
            profileNormals[i] = Vector3.Cross((profile[i + 1] - profile[i]).normalized, new Vector3(0.0f, 0.0f, -1.0f));
        }

        // Breakpoints must come before texture coordinates, which split their ranges at them.
        CalculateBreakpoints ();
        CalculateProfileBBX ();
        CalculateTextureCoordinates ();

        profileTestIndex = 0;
        while( profileTestIndex < profile.Length-1 )
        {
            if (profile [profileTestIndex].x != profile [profileTestIndex + 1].x)
                break;

            profileTestIndex++;
        }
    }

    /// <summary>
    /// False only when point i and point i+1 coincide in x and y; the last index and beyond count
    /// as having a quad.
    /// </summary>
    public bool HasQuad( int profileIndex )
    {
        if( profileIndex+1 >= profile.Length )
            return true;

        return !((profile [profileIndex].x == profile [profileIndex + 1].x) &&
            (profile [profileIndex].y == profile [profileIndex + 1].y));
    }

    /// <summary>
    /// Returns the key of the first breakpoint range that contains the index. With breakpoints [4,
    /// 8], index 6 fails 6&lt;4 and passes 6&lt;8, giving "road material 1". Index 10 passes
    /// neither, giving "road material 2". Nodes with more than two neighbours use the intersection
    /// key when subMeshIntersections is on.
    /// </summary>
    private string GetMeshIndex( int profileIndex )
    {
        for (int i = 0; i < profileBreakpoints.Length; i++) 
        {
            if( profileIndex < profileBreakpoints[i] )
            {
                if( subMeshIntersections && (neighbourCount > 2))
                    return intersectPrefix + i;
                else 
                    return breakpointPrefix + i;
            }
        }

        if( subMeshIntersections && (neighbourCount > 2))
            return intersectPrefix + profileBreakpoints.Length;

        return breakpointPrefix + profileBreakpoints.Length;
    }

    /// <summary>
    /// Set per node by CreateNodeMeshes and forced to 2 by ConnectNeighbours; it is read only by
    /// GetMeshIndex.
    /// </summary>
    private int neighbourCount;
    public bool subMeshIntersections = false;

    private List<Vector3> vertices;
    private List<Vector2> texCoords;

    private Dictionary< string, TriangleSet > meshes;

    /// <summary>
    /// Must run before any Add or Connect call. It replaces the shared lists, so each GenerateMesh
    /// starts empty, and creates one set per submesh key that GetMeshIndex can return.
    /// </summary>
    void Initialize ()
    {
        InitializeProfile ();

        texCoords = new List<Vector2>();
        vertices = new List<Vector3> ();
        meshes = new Dictionary< string, TriangleSet > ();

        for (int i = 0; i < profileBreakpoints.Length+1; i++) 
        {
            meshes[breakpointPrefix + i] = new TriangleSet();

            if (subMeshIntersections)
                meshes[intersectPrefix + i] = new TriangleSet();
        }

        meshes[innerPrefix] = new TriangleSet();
    }

    /// <summary>
    /// dir is expected already scaled by meshWidth; the resulting height is then replaced by Cast.
    /// </summary>
    public Vector3 GetProfileCoordinate (int count, Vector3 pos, Vector3 dir, Vector3 up)
    {
        Vector3 point = pos + dir * profile[count].x + up * profile [count].y;

        return Cast(point, profile[count].y);
    }

    private Vector3 Cast( Vector3 v, float prof )
    {
        RaycastHit hit;
        // The ray starts 1000 units above the point and points straight down. On a miss, or with
        // castRays off, the point keeps its computed height.
        if (castRays && Physics.Raycast( v + Vector3.up * 1000.0f, -Vector3.up, out hit, Mathf.Infinity, vertexCastLayer.value))
        {
            v.y = hit.point.y + roadElevation + prof;
        }

        return v;
    }

    /// <summary>
    /// Appends one vertex per profile point and returns the index of the first. U comes from
    /// profile z and V from texc. Banking is added after the ground cast: with angle 2 and the
    /// default profile, the right edge rises by 2 and the left edge drops by 2.
    /// </summary>
    public int AddVertexStrip(Vector3 pos, Vector3 dir, float texc, float angle)
    {
        dir *= meshWidth;
        int retIndex = vertices.Count;
        Vector3 up = Vector3.up;

        for (int i = 0; i < profile.Length; i++) {
            Vector3 newPoint = GetProfileCoordinate (i, pos, dir, up);

            newPoint += up * NormalizedProfileCoordinate(i) * angle;

            vertices.Add (newPoint);
            texCoords.Add (new Vector2 (profile[i].z, texc));
        }

        return retIndex;
    }

    /// <summary>
    /// Appends a reversed copy of a strip and returns its start index. U is still taken in forward
    /// order, so the texture is not mirrored across the road. For length 14, the first copy gets
    /// old vertex 13's position, old vertex 0's U and old vertex 13's V.
    /// </summary>
    public int DuplicateInverse( int index, int length )
    {
        int retIndex = vertices.Count;
        int j = 0;

        for (int i = index + length - 1; i >= index; i--)
        {
            Vector3 newPoint = vertices[i];

            vertices.Add (newPoint);
            texCoords.Add (new Vector2 (texCoords[index+j].x, texCoords[i].y));

            j++;
        }

        return retIndex;
    }

    /// <summary>
    /// Appends only the first half of the profile; inner receives the last vertex added. With an
    /// even length an extra midpoint vertex is cast to the ground. For length 14 this is points
    /// 0..6 plus the midpoint of points 6 and 7 (x 0), so the strip has 8 vertices.
    /// </summary>
    public int AddSemiStrip(Vector3 pos, Vector3 dir, out Vector3 inner, float texc)
    {
        dir *= meshWidth;
        int retIndex = vertices.Count;
        inner = Vector3.zero;
        Vector3 up = Vector3.up;

        for (int i = 0; i < profile.Length/2; i++) {
            Vector3 point = GetProfileCoordinate (i, pos, dir, up);

            vertices.Add (point);
            texCoords.Add (new Vector2 (profile[i].z, texc));

            inner = point;
        }

        int back = profile.Length / 2 - 1;
        int next = profile.Length / 2;

        if( profile.Length % 2 == 0 )
        {
            Vector3 backProjected = pos + dir * profile[back].x + new Vector3 (0.0f, profile [back].y, 0.0f);
            Vector3 nextProjected = pos + dir * profile[next].x + new Vector3 (0.0f, profile [next].y, 0.0f);
            Vector3 point = Cast((backProjected + nextProjected)/2, (profile[back].y + profile[next].y)/2);

            vertices.Add (point);
            texCoords.Add (new Vector2 ((profile[back].z + profile[next].z) / 2, texc));

            inner = point;
        }

        return retIndex;
    }

    /// <summary>
    /// Uses the same loop bound as AddSemiStrip. With an even profile, i+1 reaches the midpoint
    /// vertex, closing the last quad at the road centre.
    /// </summary>
    public void ConnectSemi( int indexA, int indexB )
    {
        for (int i = 0; i < profile.Length/2; i++) {
            if (HasQuad (i)) {
                string meshIndex = GetMeshIndex (i);
                ((TriangleSet)meshes[meshIndex]).AddTriangle (indexA + i + 1, indexA + i, indexB + i);
                ((TriangleSet)meshes[meshIndex]).AddTriangle (indexB + i + 1, indexA + i + 1, indexB + i);
            }
        }
    }

    public void ConnectStrips( int indexA, int indexB )
    {
        // A negative dot product means the test segment runs in opposite directions in the two
        // strips, so one strip must be reversed before quads can join matching points.
        if (Vector3.Dot ((vertices [indexA + profileTestIndex] - vertices [indexA + profileTestIndex + 1]).normalized, (vertices [indexB + profileTestIndex] - vertices [indexB + profileTestIndex + 1]).normalized) < 0.0f) {
            Vector3 cA = vertices [indexA + profileTestIndex + 1];
            Vector3 cB = vertices [indexA + profileTestIndex];
            // Index of the point in B that lines up with A's test point once B is read in reverse.
            Vector3 dA = vertices [indexB + profile.Length - 1 - profileTestIndex];

            // The sign of this triangle normal against the profile normal decides which strip is
            // replaced by its reversed copy.
            float dt = Vector3.Dot (Vector3.Cross ((cB - cA).normalized, (dA - cA).normalized), profileNormals [profileTestIndex]);

            // Flip
            if( dt < 0.0f )
            {
                indexA = DuplicateInverse( indexA, profile.Length );
            }
            else 
            {
                indexB = DuplicateInverse( indexB, profile.Length );
            }
        }

        ConnectStripsFlipFree(indexA, indexB);
    }

    /// <summary>
    /// Expects both strips in the same profile order. The first triangle's normal is compared with
    /// the profile normal to choose the winding, so faces point the same way as the profile. Each
    /// quad adds two triangles to the submesh of its profile index, and breakpoint pairs are
    /// skipped.
    /// </summary>
    public void ConnectStripsFlipFree( int indexA, int indexB )
    {
        Vector3 cA = vertices [indexA + profileTestIndex + 1];
        Vector3 cB = vertices [indexA + profileTestIndex];
        Vector3 dA = vertices [indexB + profileTestIndex];

        cA = Vector3.Cross ((cB - cA).normalized, (dA - cA).normalized).normalized;
        bool rev = Vector3.Dot (profileNormals [profileTestIndex], cA) < 0.0f;

        for (int i = 0; i < profile.Length - 1; i++) {
            if (HasQuad (i)) {
                string meshIndex = GetMeshIndex (i);

                if( rev )
                {
                    meshes[meshIndex].AddTriangle (indexA + i + 1, indexB + i, indexA + i);
                    meshes[meshIndex].AddTriangle (indexB + i + 1, indexB + i, indexA + i + 1);
                }
                else 
                {
                    meshes[meshIndex].AddTriangle (indexA + i + 1, indexA + i, indexB + i);
                    meshes[meshIndex].AddTriangle (indexB + i + 1, indexA + i + 1, indexB + i);
                }
            }
        }
    }

    public int AddQuadStrip(int startIndex, Vector3 to, Vector3 widthTo, float texc, float angle)
    {
        int index = AddVertexStrip(to, widthTo, texc, angle);

        // A negative start index marks the first strip, which has nothing to connect to yet.
        if( startIndex >= 0 )
        {
            ConnectStripsFlipFree(startIndex, index);
        }

        return index;
    }

    /// <summary>
    /// Fills the area enclosed by the points as a flat triangulation. UVs are the x/z offset from
    /// the points' bounding-box minimum times texturePerMeter. Needs at least one point, since the
    /// box starts from inners[0].
    /// </summary>
    public void AddTriangulatedHull (List<Vector3> inners)
    {
        Rect r = Rect.MinMaxRect( inners[0].x, inners[0].z, inners[0].x, inners[0].z );

        for (int i = 0; i < inners.Count; i++) {
            if( inners[i].x < r.xMin )
                r.xMin = inners[i].x;

            if( inners[i].z < r.yMin )
                r.yMin = inners[i].z;

            if( inners[i].x > r.xMax )
                r.xMax = inners[i].x;

            if( inners[i].z > r.yMax )
                r.yMax = inners[i].z;
        }

        Vector2[] points = new Vector2[inners.Count];

        for (int i = 0; i < inners.Count; i++) {
            points[i] = new Vector2 (inners[i].x, inners[i].z);
            texCoords.Add (new Vector2 (inners[i].x-r.xMin, inners[i].z-r.yMin) * texturePerMeter);
        }

        Triangulator t = new Triangulator (points);

        int firstNewIndex = vertices.Count;
        vertices.AddRange (inners);
        int[] indices = t.Triangulate ();

        for (int i = 0; i < indices.Length; i++) 
        {
            // Shifts each returned index by firstNewIndex so it addresses the inners just appended
            // to the shared list.
            indices [i] += firstNewIndex;
        }

        ((TriangleSet)meshes[innerPrefix]).triangles.AddRange (indices);
    }

    public void CreateMeshObject( List<Vector3> vertices, List<Vector2> texCoords, TriangleSet ts, Material m, string tag )
    {
        // Sets with fewer than three indices hold no full triangle, so no object is created.
        if (ts.triangles.Count < 3)
            return;

        GameObject go = new GameObject (meshObjectName);

        go.layer = Utils.ToLayerNumber (meshLayer);
        go.tag = tag;
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        MeshFilter mf = (MeshFilter) go.AddComponent (typeof(MeshFilter));
        MeshCollider mc = (MeshCollider)go.AddComponent (typeof(MeshCollider));
        MeshRenderer mr = (MeshRenderer)go.AddComponent (typeof(MeshRenderer));

        mr.sharedMaterial = m;
        mf.sharedMesh = new Mesh ();

        List<Vector3> newVertices = new List<Vector3> ();
        List<Vector2> newTexCoords = new List<Vector2> ();

        // Gives every triangle corner its own copy of the vertex and UV, and rewrites ts.triangles
        // in place to 0,1,2,... The mesh then holds exactly as many vertices as indices.
        for (int i = 0; i < ts.triangles.Count; i++) 
        {
            int target = ts.triangles[i];
            newVertices.Add( vertices [target]);
            newTexCoords.Add( texCoords[target]);

            ts.triangles[i] = newVertices.Count-1;
        }

        mf.sharedMesh.vertices = newVertices.ToArray();
        mf.sharedMesh.uv = newTexCoords.ToArray();
        mf.sharedMesh.triangles = ts.triangles.ToArray();
        AddLightMapUV (mf);
        mf.sharedMesh.Optimize ();
        mf.sharedMesh.RecalculateNormals ();

        mc.material = defaultPhysicsMaterial;
        // The collider uses the same mesh as the renderer.
        mc.sharedMesh = mf.sharedMesh;
        mc.smoothSphereCollisions = true;
    }

    /// <summary>
    /// Writes a second UV set by mapping vertex x and z into the reference renderer's bounds. With
    /// bounds min x 0 and size x 100, a vertex at x 25 gets V 0.25; U is 1 minus the z fraction.
    /// </summary>
    private void AddLightMapUV( MeshFilter mf )
    {
        if (lightMapReference == null)
            return;

        Vector2[] uvs = new Vector2[mf.sharedMesh.vertices.Length];
        Bounds b = lightMapReference.renderer.bounds;	
        for (int i = 0; i < mf.sharedMesh.vertices.Length; i++) 
        {			
            uvs[i].y = (mf.sharedMesh.vertices[i].x - b.min.x) / b.size.x;
            uvs[i].x = 1.0f - (mf.sharedMesh.vertices[i].z - b.min.z) / b.size.z;			
        }

        mf.sharedMesh.uv2 = uvs;
    }

    /// <summary>
    /// j advances across all loops, so materials and tags are consumed in the same order the sets
    /// are visited.
    /// </summary>
    void Generate()
    {
        string debug = string.Empty;
        int j = 0;

        for (int i = 0; i < profileBreakpoints.Length+1; i++, j++)
        {
            debug += "Added sub-mesh: " + breakpointPrefix + i + " with " + ((TriangleSet)meshes[breakpointPrefix + i]).triangles.Count + " triangles.\n";
            CreateMeshObject( vertices, texCoords, meshes[breakpointPrefix + i], defaultMaterials[j], defaultTags[j] );
        }

        if( subMeshIntersections )
        {
            for (int i = 0; i < profileBreakpoints.Length + 1; i++, j++)
            {
                debug += "Added sub-mesh: " + intersectPrefix + i + " with " + ((TriangleSet)meshes[intersectPrefix + i]).triangles.Count + " triangles.\n";
                CreateMeshObject( vertices, texCoords, meshes[intersectPrefix + i], defaultMaterials[j], defaultTags[j] );
            }
        }

        debug += "Added sub-mesh: " + innerPrefix + " with " + ((TriangleSet)meshes[innerPrefix]).triangles.Count + " triangles.\n";
        CreateMeshObject( vertices, texCoords, ((TriangleSet)meshes[innerPrefix]), defaultMaterials[j], defaultTags[j] );
    }

    /// <summary>
    /// True when the nearest RoadMesh among the node's parents is this one.
    /// </summary>
    public bool BelongsToMesh( RoadNode node )
    {
        RoadMesh rm = Utils.GetComponentInParents< RoadMesh >( node.transform );

        return (rm == this);
    }

    // Connection is index+1 = neighbour index, 0 = "we come from" index
    public bool GetTexCoord( RoadNode node, int connection, out float texC, out float altC )
    {
        // Returns true only when an AltCoord is stored, that is, when the traversal reached this
        // connection a second time through a loop.
        altC = 0.0f;
        if( connection < node.neighbourData.Count )
        {
            texC = (float) node.neighbourData[connection]["TexCoord"];

            if( node.neighbourData[connection].Contains( "AltCoord" ) )
            {
                altC = (float) node.neighbourData[connection]["AltCoord"];
                return true;
            }
        }
        else if( connection != 0 ) {

            // Beyond the stored connections, texture continues from the entry connection. With
            // entry TexCoord 2, entry point 5 m away and 0.2 per metre, texC is 3 and altC is 2.
            Vector3 p = node.transform.position;
            Vector3 cp = (Vector3) node.neighbourData[0]["ConnectionPoint"];

            altC = (float) node.neighbourData[0]["TexCoord"];
            texC = altC + (cp - p).magnitude * texturePerMeter;
        }
        else 
        {
            // Start at zero
            texC = 0.0f;
        }

        return false;
    }

    /// <summary>
    /// Starts a depth-first walk at the given node with texture coordinate 0.
    /// </summary>
    public void GenerateTexCoords( RoadNode node )
    {
        this.TraverseGraph (node, null, new List< RoadNode >(), 0.0f);
    }

    /// <summary>
    /// Stores texIn on the entry hashtable: neighbourData[0] at the root, otherwise the parent's
    /// entry. Each other connection gets texIn plus the entry-to-centre and centre-to-exit
    /// distances times texturePerMeter. With 4 m and 6 m at 0.2 per metre, that adds 2.
    /// Hashtable.Add throws when TexCoord is already present, so these tables must not hold it from
    /// an earlier pass.
    /// </summary>
    private void TraverseGraph( RoadNode node, RoadNode parent, List<RoadNode> visited, float texIn )
    {
        visited.Add (node);

        Hashtable ht;
        if( parent == null )
        {
            ht = node.neighbourData[0];
        }
        else
        {
            ht = node.DataOf(parent);
        }

        Vector3 p0 = node.transform.position;
        Vector3 r = (Vector3)ht ["ConnectionPoint"];
        float texC;

        ht.Add ("TexCoord", texIn );
        for (int i = 0; i < node.neighbourData.Count; i++) 
        {
            if( !System.Object.ReferenceEquals( node.neighbourData[i], ht ) )
            {
                Vector3 q0 = (Vector3)node.neighbourData [i] ["ConnectionPoint"];
                texC = texIn + ((p0 - r).magnitude + (q0 - p0).magnitude) * texturePerMeter;
                node.neighbourData[i].Add ("TexCoord", texC);
                
                RoadNode neighbour = (RoadNode)node.neighbourData [i] ["Node"];

                if( BelongsToMesh( neighbour ) )
                {
                    Vector3 q1 = (Vector3)neighbour.DataOf(node) ["ConnectionPoint"];
                    // Adds the gap between this exit point and the neighbour's matching point
                    // before handing the value on.
                    texC += (q1 - q0).magnitude * texturePerMeter;

                    // A neighbour already visited closes a loop, so its side receives AltCoord
                    // instead of being walked again. Neighbours outside this mesh get a TexCoord
                    // on this side but are never walked.
                    if (visited.Contains (neighbour)) {
                        if( !node.neighbourData[i].Contains( "AltCoord" ) )
                        {
                            neighbour.DataOf(node)["AltCoord"] = texC;
                        }
                    } else {
                        TraverseGraph (neighbour, node, visited, texC);
                    }
                }
            }
        }
    }

    public void Clean()
    {
        ArrayList meshObjects = new ArrayList ();

        // Matching children are collected first and destroyed afterwards, so the child enumeration
        // is not changed while it runs.
        foreach (Transform t in transform) 
        {
            if( t.name == meshObjectName )
            {
                meshObjects.Add( t );
            }
        }

        foreach (Transform t in meshObjects) 
        {
            MeshFilter mf = (MeshFilter) t.GetComponent( typeof(MeshFilter) );
            if( mf != null )
                Mesh.DestroyImmediate ( mf.sharedMesh );

            UnityEngine.Object.DestroyImmediate( t.gameObject );
        }
    }

    public void CreateNodeMeshes()
    {
        RoadMeshGenerator gen;

        foreach (RoadNode rn in gameObject.GetComponentsInChildren( typeof(RoadNode) ))
        {
            // Must be set before the generator runs, because GetMeshIndex reads it for every quad
            // the generator adds.
            neighbourCount = rn.neighbourData.Count;

            // Picks a generator by node type; unknown types fall back to the curved one.
            switch( rn.type )
            {
                case RoadCurveType.curved:
                    gen = new CurvedMeshGenerator(this);
                    break;
                case RoadCurveType.straight:
                    gen = new StraightMeshGenerator(this);
                    break;
                case RoadCurveType.roundabout:
                    gen = new RoundaboutMeshGenerator(this);
                    break;
                default:
                    gen = new CurvedMeshGenerator(this);
                    break;
            }

            gen.GenerateNodeMesh (rn);

            // Only the last generator that returns debug data is kept for the gizmo drawing.
            if( gen.debugData != null )
            {
                this.debug = gen.debugData;
            }
        }
    }

    public void ConnectNeighbours()
    {
        // Forces road-material keys, so the quads joining two nodes never go into intersection
        // submeshes.
        neighbourCount = 2;

        List< RoadNode > visited = new List< RoadNode >();

        foreach (RoadNode rn in gameObject.GetComponentsInChildren( typeof(RoadNode) )) {

            // A node is marked before its links are scanned, so each pair is connected once, from
            // whichever node comes first.
            visited.Add( rn );

            foreach( Hashtable ht in rn.neighbourData )
            {
                RoadNode rn2 = ((RoadNode)ht ["Node"]);

                if (!visited.Contains( rn2 ) && BelongsToMesh(rn2))
                {
                    // The Index entries on both sides of the link are used as the strip start
                    // indices to join.
                    ConnectStrips ((int) ht ["Index"], (int) rn2.DataOf(rn) ["Index"]);
                }
            }
        }
    }

    public static RoadMesh GetRoadMeshForNode( RoadNode rn )
    {
        return Utils.GetComponentInParents< RoadMesh >( rn.transform );
    }

    /// <summary>
    /// Adds one Connection for each link from a node of this mesh to a node whose nearest RoadMesh
    /// is another one.
    /// </summary>
    public List< Connection > AllOutsideConnections()
    {
        List< Connection > ret = new List< Connection >();

        foreach (RoadNode rn in GetComponentsInChildren( typeof(RoadNode) )) {
            foreach( Hashtable ht in rn.neighbourData )
            {
                RoadNode rn2 = (RoadNode) ht[ "Node" ];

                if( !this.BelongsToMesh( rn2 ) )
                {
                    ret.Add ( new Connection( rn, rn2 ) );
                }
            }
        }

        return ret;
    }

    public void GenerateMesh()
    {
        // The order matters: triangle sets must exist before the generators add quads, and
        // TexCoord entries must exist before GetTexCoord reads them. Strips are connected after
        // every node has stored its Index, and the objects are built last.
        Initialize ();

        // ApplyTags
        foreach (RoadNode rn in GetComponentsInChildren( typeof(RoadNode) )) {
            rn.tag = this.tag;
        }

        GenerateTexCoords( (RoadNode) GetComponentInChildren( typeof(RoadNode) ) );
        CreateNodeMeshes ();
        ConnectNeighbours ();
        Generate ();
    }

    /// <summary>
    /// Draws each parent-to-child edge one unit above the nodes, recursing through the whole tree.
    /// </summary>
    private void RenderTree(SpanningTree< RoadNode > tree )
    {
        foreach (SpanningTree<RoadNode> child in tree.children)
        {
            Gizmos.color = Color.black;
            Gizmos.DrawLine( tree.data.transform.position + Vector3.up, child.data.transform.position + Vector3.up );
            this.RenderTree( child );
        }
    }

    private Bezier[] debug;

    void OnDrawGizmos()
    {
        if (debug != null) {
            Gizmos.color = Color.red;

            foreach (Bezier b in debug) 
            {
                // Samples each curve at 21 points, t 0 to 1 in steps of 0.05, and joins them with
                // 20 lines.
                for (int i = 0; i < 20; i++) {
                    Gizmos.DrawLine (b.Evaluate (i / 20.0f), b.Evaluate ((i + 1) / 20.0f));
                }
            }
        }
    }
}

/// <summary>
/// Sorts navigation points by the angle of their offset from one node's position, as computed by
/// ConnectionOrdering.CalculateAngle.
/// </summary>
public class NavigationOrdering : IComparer< NavigationPoint >
{
    private Vector3 control;

    public NavigationOrdering( RoadNode n )
    {
        this.control = n.transform.position;
    }

    public int Compare( NavigationPoint lhs, NavigationPoint rhs )
    {
        return ConnectionOrdering.CalculateAngle( lhs.transform.position - control ).CompareTo( ConnectionOrdering.CalculateAngle( rhs.transform.position - control ) );
    }
}
