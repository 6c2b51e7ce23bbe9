// Space flight and space combat.
using System.Linq;
using UnityEngine;
using Xunit;

public class SpaceTests
{
    /// <summary>
    /// The orb prefab carries a RingOrb with a pickup sound and a sphere trigger of radius 2. Each
    /// segment's PossibleRingOrb refers to this prefab.
    /// </summary>
    static GameObject OrbPrefab()
    {
        return Levels.Prefab("Orb", go =>
        {
            go.AddComponent<RingOrb>().pickupSound = new AudioClip("pickuporb", 1);
            SphereCollider c = go.AddComponent<SphereCollider>();
            c.radius = 2;
            c.isTrigger = true;
        });
    }

    [Fact]
    public void ThePlayerFliesTheCurveSteersAndCollectsOrbsToVictory()
    {
        Host.Reset();
        GameSettings.Reset();
        Engine.AddScene("Space_1", () => { });
        Engine.AddScene("interface_main", () => new GameObject("Menu"));
        Engine.LoadScene(0);
        CurveObject path = null;
        FollowSpline rig = null;
        GameObject hero = null;
        SpawnSegments spawner = null;
        Engine.Compose(() =>
        {
            Levels.MainCamera(new Vector3(0, 0, -10));
            new GameObject("End Camera") { tag = "EndSceneCamera" }.AddComponent<Camera>().enabled = false;
            Levels.Hud();
            path = Levels.Path(300, 8);
            GameObject orb = OrbPrefab();
            spawner = path.gameObject.AddComponent<SpawnSegments>();
            spawner.orbFrequency = 0.5f;
            // Each spawned segment carries one "Orb Spot" child whose PossibleRingOrb refers to
            // the orb prefab. With an orb frequency of 0.5, not every spot is expected to produce
            // an orb.
            spawner.segmentPrefabs = new[] { Levels.Prefab("Segment", go =>
            {
                go.AddComponent<PathSegment>();
                GameObject spot = new GameObject("Orb Spot");
                spot.transform.parent = go.transform;
                spot.AddComponent<PossibleRingOrb>().ringOrbPrefab = orb;
            }) };
            hero = Levels.SpaceHero(path, out rig);
            hero.GetComponent<CharacterStats>().maxOrbs = 3;
        });
        Engine.Run(2);
        // After 2 steps the spawner has laid out more than 20 segments along the path.
        Assert.True(spawner.segments.Count > 20);
        Vector3 start = rig.transform.position;
        Engine.Run(30);
        // In 30 steps the rig moves between 15 and 30 units from where it started, and stays
        // between 290 and 301 units from the origin.
        Assert.InRange(Vector3.Distance(start, rig.transform.position), 15, 30);
        Assert.InRange(rig.transform.position.magnitude, 290, 301);

        // Steering moves the hero across the path within its bounds.
        Input.SetAxis("Horizontal", 1);
        Engine.Run(20);
        Input.SetAxis("Horizontal", 0);
        // The offset from the rig to the hero's parent is projected onto the rig's right axis.
        // Holding Horizontal at 1 for 20 steps must push it past 5 to the right.
        Vector3 offset = hero.transform.parent.position - rig.transform.position;
        Assert.True(Vector3.Dot(offset, rig.transform.right) > 5, offset.ToString());

        // Segments near the player are switched on, those far away are not.
        PathSegment near = spawner.FindClosestSegment(rig.transform.position);
        // "activated" is a non-public field read through Host.Get. The segment nearest the rig
        // must have it set, while at least one other segment must not.
        Assert.True((bool)Host.Get(near, "activated"));
        Assert.Contains(spawner.segments, s => !(bool)Host.Get(s, "activated"));

        // Back on the line, the hero flies through the orbs: each raises the count and the speed.
        hero.transform.parent.localPosition = Vector3.zero;
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        Assert.True(Engine.RunUntil(() => stats.orbs == 1, 900));
        // After the first orb the speed factor must equal 3.1 to three decimals, and experience
        // must already be above 0.
        Assert.Equal(3.1f, GameSettings.speedFactor, 3);
        Assert.True(stats.experience > 0);
        // Victory completes within 900 steps. GameSettings then records victory, and Space_1 is
        // marked as finished.
        Assert.True(Engine.RunUntil(() => hero.GetComponent<CharacterVictory>().complete, 900));
        Assert.True(GameSettings.victory);
        Assert.Equal(LevelStatus.finished, GameSettings.GetLevelStatus("Space_1"));
        Host.NoExceptions();
    }

    [Fact]
    public void AMeteorFliesTurningAndIsPutBackWhenItsSegmentSwitchesOff()
    {
        Host.Reset();
        InteractiveMeteor meteor = null;
        Engine.Compose(() =>
        {
            // An asteroid factory with a single rock prefab is present in the scene while the
            // meteor is tested.
            new GameObject("Asteroids").AddComponent<AstroidFactory>().astroidPrefabs = new[] { Levels.Prefab("Rock", go => go.AddComponent<MeshRenderer>()) };
            meteor = new GameObject("Meteor").AddComponent<InteractiveMeteor>();
            // The meteor starts at (5,0,0), turned 45 degrees about y, with move direction
            // forward, speed 10 and rotation speed 90.
            meteor.transform.position = new Vector3(5, 0, 0);
            meteor.transform.rotation = Quaternion.Euler(0, 45, 0);
            meteor.moveDirection = Vector3.forward;
            meteor.speed = 10;
            meteor.rotationSpeed = 90;
        });
        Quaternion rotation = meteor.transform.rotation;
        // SetActive is sent as a message rather than called directly. While active for 10 steps,
        // the meteor must turn more than a degree. On deactivation it must be back exactly at
        // (5,0,0) and within 0.01 degrees of its starting rotation.
        meteor.SendMessage("SetActive", true);
        Engine.Run(10);
        Assert.True(Quaternion.Angle(rotation, meteor.transform.rotation) > 1);
        meteor.SendMessage("SetActive", false);
        Assert.Equal(new Vector3(5, 0, 0), meteor.transform.position);
        Assert.InRange(Quaternion.Angle(rotation, meteor.transform.rotation), 0, 0.01f);
        Host.NoExceptions();
    }

    /// <summary>
    /// Builds a segment prefab holding one eel. The eel's cube mesh has bounds from (-1,-1,-1) to
    /// (1,1,1), and it has "attack", "hit" and "swim" animations. Its enemy, follow, circle,
    /// attack, stats, death and avoidance components all sit on the same object.
    /// </summary>
    static GameObject EelPrefab(GameObject zap)
    {
        return Levels.Prefab("Eel Segment", seg =>
        {
            seg.AddComponent<PathSegment>();
            GameObject eel = new GameObject("Eel");
            eel.transform.parent = seg.transform;
            GameObject radius = new GameObject("Radius");
            radius.transform.parent = eel.transform;
            radius.AddComponent<Radius>().radius = 2;
            GameObject select = new GameObject("Selection");
            select.transform.parent = eel.transform;
            select.AddComponent<SelectionRadius>();
            GameObject cube = new GameObject("Cube");
            cube.transform.parent = eel.transform;
            cube.AddComponent<MeshRenderer>();
            Mesh body = new Mesh { vertices = new[] { new Vector3(-1, -1, -1), new Vector3(1, 1, 1) } };
            body.RecalculateBounds();
            cube.AddComponent<MeshFilter>().sharedMesh = body;
            Levels.Animated(eel, "attack", "hit", "swim");
            SpaceEnemy enemy = eel.AddComponent<SpaceEnemy>();
            enemy.type = EnemyType.eel;
            enemy.zap = zap;
            enemy.cube = cube.transform;
            // dropOdds is set to 0, and the eel's experience type is KillSpaceEel. The shooting
            // test later expects experience to rise in steps of 15.
            enemy.dropOdds = 0;
            eel.AddComponent<SpaceEnemyFollowSpline>().distanceFromPlayer = 30;
            // The circle offset uses a z range from 0 to 2 and a fly-in value of 1.
            SpaceEnemyCircleOffset circle = eel.AddComponent<SpaceEnemyCircleOffset>();
            circle.minZ = 0;
            circle.maxZ = 2;
            circle.flyIn = 1;
            eel.AddComponent<SpaceEnemyEelAttack>();
            SpaceEnemyStats stats = eel.AddComponent<SpaceEnemyStats>();
            stats.experience = CharacterStats.ExperienceType.KillSpaceEel;
            eel.AddComponent<SpaceEnemyEelDeath>();
            eel.AddComponent<SpaceEnemeyAvoidObstacles>();
            eel.AddComponent<SphereCollider>().radius = 1.5f;
        });
    }

    [Fact]
    public void EnemiesWakeNearThePlayerAttackAndDieToAimedShots()
    {
        Host.Reset();
        GameSettings.Reset();
        CurveObject path = null;
        FollowSpline rig = null;
        GameObject hero = null;
        EnemyCounter counter = null;
        Engine.Compose(() =>
        {
            Levels.MainCamera(new Vector3(0, 0, -10));
            path = Levels.Path(300, 8);
            path.tag = "Spawner";
            GameObject zap = Levels.Prefab("Zap", go =>
            {
                go.AddComponent<Zap>().verticesPerLine = 4;
                GameObject line = new GameObject("Line");
                line.transform.parent = go.transform;
                line.AddComponent<LineRenderer>();
            });
            SpawnSegments spawner = path.gameObject.AddComponent<SpawnSegments>();
            spawner.orbFrequency = 0.01f;
            spawner.segmentPrefabs = new[] { Levels.Prefab("Segment", go => go.AddComponent<PathSegment>()) };
            spawner.enemyPrefabs = new[] { EelPrefab(zap) };
            // One spawn site, between fractions 0.05 and 0.2 of the path, allows 2 eels, while the
            // counter allows 1 active eel. The test checks that 2 eels exist but only one wakes.
            spawner.spawnSites = new[] { new EnemySpawn { from = 0.05f, to = 0.2f, maxCount = 2 } };
            counter = new GameObject("Counter").AddComponent<EnemyCounter>();
            counter.types.Add(new TypeBasket { type = EnemyType.eel, maximum = 1 });
            new GameObject("Spots").AddComponent<EnemySpots>();
            hero = Levels.SpaceHero(path, out rig);
            // A child tagged PlayerHead, 1 unit above the hero, is both the gun's shot source and
            // the point the eel's approach is measured against.
            GameObject head = new GameObject("Head") { tag = "PlayerHead" };
            head.transform.parent = hero.transform;
            head.transform.localPosition = Vector3.up;
            LanveTixShotSpace gun = hero.AddComponent<LanveTixShotSpace>();
            gun.shotSource = head.transform;
            gun.shotPrefab = Levels.Shot("Shot", 0.5f);
        });
        // The rig's follow speed is lowered to 2 before the first steps run.
        rig.followSpeed = 2;
        Engine.Run(2);
        SpaceEnemy[] eels = (SpaceEnemy[])Object.FindObjectsOfType(typeof(SpaceEnemy));
        // After 2 steps exactly 2 eels exist, and both are still inactive.
        Assert.Equal(2, eels.Length);
        Assert.All(eels, e => Assert.False((bool)Host.Get(e, "activated")));

        // The first eel wakes when the player comes near; the cap keeps the second asleep.
        Assert.True(Engine.RunUntil(() => eels.Any(e => (bool)Host.Get(e, "activated")), 900));
        SpaceEnemy awake = eels.First(e => (bool)Host.Get(e, "activated"));
        Assert.True(awake.GetComponentInChildren<MeshRenderer>().enabled);
        Engine.Run(30);
        // After 30 more steps exactly one eel is active, matching the counter's maximum of 1 for
        // eels.
        Assert.Single(eels, e => (bool)Host.Get(e, "activated"));
        Assert.False(float.IsNaN(awake.transform.position.x), "an eel steering clear of obstacles must not count itself");

        // It attacks: it closes on the player's head and bites.
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        Transform head = GameObject.FindWithTag("PlayerHead").transform;
        float closest = float.MaxValue;
        // The smallest eel-to-head distance is tracked while waiting for the first energy loss,
        // and for 15 further steps after it. That distance must reach 0.5 or less.
        Assert.True(Engine.RunUntil(() => { closest = Mathf.Min(closest, Vector3.Distance(awake.transform.position, head.position)); return stats.energy < stats.maxEnergy; }, 600));
        for (int i = 0; i < 15; i++) { Engine.Step(); closest = Mathf.Min(closest, Vector3.Distance(awake.transform.position, head.position)); }
        Assert.InRange(closest, 0, 0.5f);

        // After the attack the eel goes back from where it is: its offset in the player's frame.
        Vector3 actual = new Vector3(-3, 2, 5);
        Host.Set(awake, "currentActual", actual);
        Vector3 local = awake.GetCurrentActualOffset();
        Transform frame = rig.transform;
        Assert.True((local.x * frame.right + local.y * frame.up + local.z * frame.forward - actual).magnitude < 0.001f, local.ToString());

        // Fire1 fires shots aimed at it; two hits kill it for XP, and the second eel may wake.
        float xp = stats.experience;
        Input.SetButton("Fire1", true);
        bool killed = false;
        // killed is latched with |= because the wait also needs the eel to be inactive. That can
        // happen on a later step than health first reaching 0.
        Assert.True(Engine.RunUntil(() => (killed |= awake.GetComponent<SpaceEnemyStats>().health <= 0) && !(bool)Host.Get(awake, "activated"), 600));
        Input.SetButton("Fire1", false);
        // Experience must rise by at least 15 and by a whole multiple of 15, so killing both eels
        // also passes.
        Assert.True(stats.experience >= xp + 15);
        Assert.Equal(0, (stats.experience - xp) % 15);
        Host.NoExceptions();
    }
}
