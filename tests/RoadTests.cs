// The road network tool; and Bezier pieces as CurveObject joins them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoadTests
{
    /// <summary>
    /// Creates a node object under the roads parent at a world position with the given curve type.
    /// The caller sets neighbours and lane count afterwards.
    /// </summary>
    static RoadNode Node(Transform roads, string name, Vector3 pos, RoadCurveType type)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = roads;
        go.transform.position = pos;
        RoadNode n = go.AddComponent<RoadNode>();
        n.type = type;
        return n;
    }

    [Fact]
    public void ARoadGraphGivesMeshesAndLaneNavigation()
    {
        Host.Reset();
        RoadMesh mesh = null;
        RoadNavigation nav = null;
        List<RoadNode> nodes = new List<RoadNode>();
        Engine.Compose(() =>
        {
            GameObject roads = new GameObject("Roads");
            mesh = roads.AddComponent<RoadMesh>();
            // Ray casting is turned off, and eight materials and eight "Untagged" tags are
            // supplied, one for each index 0 to 7, before any mesh is generated.
            mesh.castRays = false;
            mesh.defaultMaterials = Enumerable.Range(0, 8).Select(i => new Material("road " + i)).ToArray();
            mesh.defaultTags = Enumerable.Repeat("Untagged", 8).ToArray();
            nav = roads.AddComponent<RoadNavigation>();
            // A circuit (junction, straight, corner, roundabout, corner) with a dead end at each crossing.
            RoadNode junction = Node(roads.transform, "junction", Vector3.zero, RoadCurveType.curved);
            RoadNode straight = Node(roads.transform, "straight", new Vector3(60, 0, 0), RoadCurveType.straight);
            RoadNode corner1 = Node(roads.transform, "corner1", new Vector3(120, 0, 0), RoadCurveType.curved);
            RoadNode round = Node(roads.transform, "roundabout", new Vector3(120, 0, 80), RoadCurveType.roundabout);
            RoadNode corner2 = Node(roads.transform, "corner2", new Vector3(0, 0, 80), RoadCurveType.curved);
            RoadNode end1 = Node(roads.transform, "end1", new Vector3(-60, 0, 0), RoadCurveType.curved);
            RoadNode end2 = Node(roads.transform, "end2", new Vector3(190, 0, 80), RoadCurveType.curved);
            RoadNode end3 = Node(roads.transform, "end3", new Vector3(0, 0, -60), RoadCurveType.curved);
            // Neighbour lists are given in both directions around the circuit. The three dead ends
            // appear only on the node they hang from and have no neighbours of their own. The
            // junction alone is given four lanes.
            junction.neighbours = new[] { straight, corner2, end1, end3 };
            junction.laneCount = 4;
            straight.neighbours = new[] { junction, corner1 };
            corner1.neighbours = new[] { straight, round };
            round.neighbours = new[] { corner1, corner2, end2 };
            corner2.neighbours = new[] { round, junction };
            nodes.AddRange(new[] { junction, straight, corner1, round, corner2, end1, end2, end3 });
        });
        // Init, Expand and CalculateConnects run as three separate passes, each over all nodes
        // before the next pass starts. CalculateConnects takes the node's list index; afterwards
        // the junction at index 0 is named "Cross-road 0".
        foreach (RoadNode n in nodes) n.Init();
        foreach (RoadNode n in nodes) n.Expand();
        for (int i = 0; i < nodes.Count; i++) nodes[i].CalculateConnects(i);
        Assert.Equal("Cross-road 0", nodes[0].name);

        // Every generated mesh must hold whole triangles: at least one, with an index count that
        // is a multiple of 3. Together the meshes must span more than 200 along x and more than 80
        // along z. For reference, the node positions run from -60 to 190 in x and from -60 to 80
        // in z.
        mesh.GenerateMesh();
        MeshFilter[] meshes = mesh.GetComponentsInChildren<MeshFilter>();
        Assert.NotEmpty(meshes);
        Assert.All(meshes, m => Assert.True(m.sharedMesh.triangles.Length >= 3 && m.sharedMesh.triangles.Length % 3 == 0));
        Bounds all = meshes[0].sharedMesh.bounds;
        // Each mesh's bounds are recalculated before merging; the merge starts from the first
        // mesh's stored bounds.
        foreach (MeshFilter m in meshes) { m.sharedMesh.RecalculateBounds(); all.Encapsulate(m.sharedMesh.bounds); }
        Assert.True(all.size.x > 200 && all.size.z > 80, all.ToString());

        // Navigation is generated from node 0, the junction. Each node's data for a neighbour then
        // holds a "Navigation Point" for the exit facing that neighbour.
        nav.GenerateNavigation(nodes[0]);
        NavigationPoint[] points = (NavigationPoint[])Object.FindObjectsOfType(typeof(NavigationPoint));
        // Fetches the navigation point of the roundabout (index 3) for its exit towards the given
        // node.
        NavigationPoint RoundExit(RoadNode other) => (NavigationPoint)nodes[3].DataOf(other)["Navigation Point"];
        // Each roundabout exit leads on to the next one round the ring.
        foreach (RoadNode other in new[] { nodes[2], nodes[4], nodes[6] })
            Assert.Contains(RoundExit(other).neighbours, c => c.to.sourceNode == nodes[3] && c.to != RoundExit(other));
        // The straight piece joins its two ends both ways, lane to opposite lane.
        NavigationPoint a = (NavigationPoint)nodes[1].neighbourData[0]["Navigation Point"];
        NavigationPoint b = (NavigationPoint)nodes[1].neighbourData[1]["Navigation Point"];
        NavigationConnection ab = a.neighbours.First(c => c.to == b);
        // Lanes reverse across the straight piece. With n lanes on b, lane i leaves onto lane n -
        // i - 1; for example, with 4 lanes, lane 0 arrives on lane 3.
        Assert.Equal(b.laneCount - ab.fromLane - 1, ab.toLane);
        Assert.Contains(b.neighbours, c => c.to == a);
        // Each exit is linked to the neighbouring node's exit facing it.
        Assert.Contains(a.neighbours, c => c.to.sourceNode != nodes[1]);
        Assert.True(points.Length >= 14);
        // The cross-road has four exits of four lanes and two inner lanes: every connection leaves from a lane that is there.
        Assert.All(points.SelectMany(p => p.neighbours), c => Assert.InRange(c.fromLane, 0, c.from.laneCount - 1));
        Host.NoExceptions();
    }

    [Fact]
    public void BezierPiecesAgreeWithTheirEvaluationInACompoundedCurve()
    {
        // A cubic curve runs from the origin to (20,0,20), heading along z at the start and along
        // x at the end. It is followed by a 20-unit line along x that starts exactly where the
        // bend ends.
        Bezier bend = new Bezier(Vector3.zero, new Vector3(0, 0, 10), new Vector3(10, 0, 20), new Vector3(20, 0, 20));
        CompoundedCurve path = new CompoundedCurve();
        path.Add(bend);
        path.Add(new Line(new Vector3(20, 0, 20), new Vector3(40, 0, 20)));

        float chord = 0;
        // The sum of 200 chords serves as a reference for the bend's length. The reported length
        // may be up to 0.01 below it or 0.05 above it, since a chord sum can only fall short of
        // the true arc length.
        for (int i = 0; i < 200; i++) chord += (bend.Evaluate((i + 1) / 200f) - bend.Evaluate(i / 200f)).magnitude;
        Assert.InRange(bend.length, chord - 0.01f, chord + 0.05f);

        // Equal fractions of the whole path lie at equal distances along it.
        Vector3 previous = path.Evaluate(path.Reparameterize(0, 12));
        // Ten equal fractions of the whole path are passed through Reparameterize. The
        // straight-line gap between consecutive points must be between 97% and 100.1% of a tenth
        // of the length; chords cut the bend, so the lower margin is wider.
        for (int i = 1; i <= 10; i++)
        {
            Vector3 p = path.Evaluate(path.Reparameterize(i / 10f, 12));
            Assert.InRange((p - previous).magnitude, path.length / 10 * 0.97f, path.length / 10 * 1.001f);
            previous = p;
        }

        float distance, time;
        // A point 2 units off the bend at parameter 0.3, sideways to the tangent in the ground
        // plane, must map back to a time near 0.3 and a distance near 2. The found point must lie
        // within 0.05 of the original.
        Vector3 onCurve = bend.Evaluate(0.3f);
        Vector3 off = onCurve + Vector3.Cross(bend.Derivative(0.3f), Vector3.up).normalized * 2;
        Vector3 closest = bend.ClosestPointOnCurve(off, 10, out distance, out time);
        Assert.InRange(time, 0.29f, 0.31f);
        Assert.InRange(distance, 1.99f, 2.01f);
        Assert.True((closest - onCurve).magnitude < 0.05f);
        // (30,0,25) is 5 units along z from (30,0,20), which is 10 units into the line. So the
        // distance is 5 and the time is (bend length + 10) / path length, a fraction of the whole
        // path's length.
        path.ClosestPointOnCurve(new Vector3(30, 0, 25), 10, out distance, out time);
        Assert.InRange(distance, 4.99f, 5.01f);
        Assert.InRange(time, (bend.length + 10) / path.length - 0.01f, (bend.length + 10) / path.length + 0.01f);
    }
}
