// Level helpers at start.
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelHelperTests
{
    /// <summary>
    /// Builds a rock tagged MeshCombine from a single triangle of three vertices, so combining
    /// three rocks gives 9 vertices.
    /// </summary>
    static MeshRenderer Rock(string name, Vector3 at, Material material)
    {
        GameObject go = new GameObject(name) { tag = "MeshCombine" };
        go.transform.position = at;
        Mesh mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward }, triangles = new[] { 0, 1, 2 } };
        mesh.RecalculateBounds();
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = material;
        return r;
    }

    /// <summary>
    /// An occlusion group as a 20-unit cube at the given depth, with one wall renderer whose
    /// enabled flag shows whether the group is visible.
    /// </summary>
    static OcclusionGroup Group(string name, float z)
    {
        OcclusionGroup g = new GameObject(name).AddComponent<OcclusionGroup>();
        g.transform.position = new Vector3(0, 0, z);
        g.size = new Vector3(20, 20, 20);
        g.affectedRenderers.Add(new GameObject(name + " wall").AddComponent<MeshRenderer>());
        return g;
    }

    [Fact]
    public void MeshesCombineFarGroupsAndEnemiesHideSegmentsWeld()
    {
        Host.Reset();
        Material stone = new Material("stone") { name = "stone" }, moss = new Material("moss") { name = "moss" };
        MeshRenderer[] close = null;
        MeshRenderer far = null, other = null, nearEnemy = null, farEnemy = null;
        OcclusionGroup a = null, b = null, c = null;
        GameObject player = null;
        PrefabConnector left = null, right = null;
        Connectable segment = null;
        Engine.Compose(() =>
        {
            // Three stone rocks within a unit of each other are combined; the rocks at 200 and
            // -200 stay separate, and the moss rock, alone in its material, gets no combined mesh,
            // so only one CombinedMesh object exists.
            close = new[] { Rock("rock 1", new Vector3(0, 0, 0), stone), Rock("rock 2", new Vector3(1, 0, 0), stone), Rock("rock 3", new Vector3(0, 0, 1), stone) };
            far = Rock("rock far", new Vector3(200, 0, 0), stone);
            Rock("rock far away", new Vector3(-200, 0, 0), stone);
            other = Rock("moss", new Vector3(2, 0, 0), moss);
            new GameObject("Combiner").AddComponent<MeshCombiner>();

            player = new GameObject("Player") { tag = "Player" };
            player.AddComponent<Rigidbody>().isKinematic = true;
            player.AddComponent<SphereCollider>();
            // Groups A, B and C stand at z 0, 20 and 40; only A lists B and only B lists C as
            // neighbours.
            a = Group("A", 0); b = Group("B", 20); c = Group("C", 40);
            a.neighbours.Add(b); b.neighbours.Add(c);
            // The trigger sits at C's centre, so moving the player to z 40 puts it inside.
            GameObject trigger = new GameObject("Trigger C");
            trigger.transform.position = new Vector3(0, 0, 40);
            trigger.AddComponent<BoxCollider>().isTrigger = true;
            trigger.AddComponent<OcclusionTrigger>();

            // Seen from the player at the origin, one enemy is 10 units away and the other 100.
            nearEnemy = new GameObject("Near") { tag = "Enemy" }.AddComponent<MeshRenderer>();
            nearEnemy.transform.position = new Vector3(0, 0, 10);
            farEnemy = new GameObject("Far") { tag = "Enemy" }.AddComponent<MeshRenderer>();
            farEnemy.transform.position = new Vector3(0, 0, 100);
            new GameObject("Occluder").AddComponent<OccludeEnemies>();

            // Two segments of walkway, each with its mesh and a connector at its north edge.
            Connectable fixedOne = new GameObject("Segment 1").AddComponent<Connectable>();
            NavigationMesh m1 = Levels.NavMesh(Vector3.zero, 1);
            m1.transform.parent = fixedOne.transform;
            right = new GameObject("North 1").AddComponent<PrefabConnector>();
            right.transform.parent = fixedOne.transform;
            right.transform.position = new Vector3(0, 0, 5);
            segment = new GameObject("Segment 2").AddComponent<Connectable>();
            segment.transform.position = new Vector3(50, 0, 50);
            NavigationMesh m2 = Levels.NavMesh(new Vector3(50, 0, 50), 1);
            m2.transform.parent = segment.transform;
            left = new GameObject("South 2").AddComponent<PrefabConnector>();
            left.transform.parent = segment.transform;
            left.transform.position = new Vector3(50, 0, 45);
            // The south connector faces backwards along -z before the segment is turned, and as a
            // child it turns with the segment.
            left.transform.rotation = Quaternion.LookRotation(Vector3.back);
            // The segment lies turned and tilted, so its connector faces away from its place.
            segment.transform.rotation = Quaternion.Euler(20, 150, 10);
        });
        Engine.Run(3);

        GameObject combined = GameObject.Find("CombinedMesh - stone");
        Assert.NotNull(combined);
        Assert.Equal(9, combined.GetComponentInChildren<MeshFilter>().sharedMesh.vertices.Length);
        Assert.All(close, r => Assert.False(r.enabled));
        Assert.True(far.enabled && other.enabled);
        Assert.Single(Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>(), t => t.name.StartsWith("CombinedMesh - "));

        // With the player in A, A and its neighbour B are shown and C is hidden.
        Assert.True(a.affectedRenderers[0].enabled && b.affectedRenderers[0].enabled);
        Assert.False(c.affectedRenderers[0].enabled);
        // Inside C, B is shown even though C does not list it, so a neighbour link works both ways
        // while A is hidden.
        player.transform.position = new Vector3(0, 0, 40);
        Engine.Step();
        Assert.False(a.affectedRenderers[0].enabled);
        Assert.True(b.affectedRenderers[0].enabled && c.affectedRenderers[0].enabled);

        player.transform.position = Vector3.zero;
        // Seventy frames give the enemy occluder time to check; the near enemy stays shown and the
        // far one is hidden.
        Engine.Run(70);
        Assert.True(nearEnemy.enabled);
        Assert.False(farEnemy.enabled);

        // Where A and B meet, the player stays in one group from poll to poll.
        player.transform.position = new Vector3(0, 0, 10);
        Engine.Run(70);
        bool shown = c.affectedRenderers[0].enabled;
        // Over 150 more frames C's visibility never flips, which would happen if the player
        // switched between A and B from one poll to the next.
        Assert.False(Engine.RunUntil(() => c.affectedRenderers[0].enabled != shown, 150));

        // Before connecting, the two connectors are apart and turned, so there is no valid link.
        Assert.False(left.HasValidLinkTo(right));
        // Connect moves and turns the whole segment so its south connector lands on North 1 at (0,
        // 0, 5) facing backwards, undoing the turn and tilt it started with.
        segment.Connect(left, right);
        Assert.Equal(new Vector3(0, 0, 5), left.transform.position);
        Assert.InRange(Vector3.Angle(Vector3.back, left.transform.forward), 0, 0.1f);
        Assert.True(left.HasValidLinkTo(right));
        Host.NoExceptions();
    }
}
