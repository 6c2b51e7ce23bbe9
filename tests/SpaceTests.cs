// Jobs 8 and 9: space flight and space combat.
using System.Linq;
using UnityEngine;
using Xunit;

public class SpaceTests
{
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
            spawner.segmentPrefabs = new[] { Levels.Prefab("Segment", go =>
            {
                go.AddComponent<PathSegment>();
                GameObject spot = new GameObject("Orb Spot");
                spot.transform.parent = go.transform;
                spot.AddComponent<PossibleRingOrb>().ringOrbPrefab = orb;
            }) };
            hero = Levels.SpaceHero(path, out rig);
            hero.GetComponent<CharacterStats>().maxOrbs = 3;
            hero.AddComponent<CharacterVictory>().victoryPrefab = Levels.Prefab("Warp", go => go.AddComponent<MeshRenderer>());
        });
        Engine.Run(2);
        Assert.True(spawner.segments.Count > 20);
        Vector3 start = rig.transform.position;
        Engine.Run(30);
        Assert.InRange(Vector3.Distance(start, rig.transform.position), 15, 30);
        Assert.InRange(rig.transform.position.magnitude, 290, 301);

        // Steering moves the hero across the path within its bounds.
        Input.SetAxis("Horizontal", 1);
        Engine.Run(20);
        Input.SetAxis("Horizontal", 0);
        Vector3 offset = hero.transform.parent.position - rig.transform.position;
        Assert.True(Vector3.Dot(offset, rig.transform.right) > 5, offset.ToString());

        // Segments near the player are switched on, those far away are not.
        PathSegment near = spawner.FindClosestSegment(rig.transform.position);
        Assert.True((bool)Host.Get(near, "activated"));
        Assert.Contains(spawner.segments, s => !(bool)Host.Get(s, "activated"));

        // Back on the line, the hero flies through the orbs: each raises the count and the speed.
        hero.transform.parent.localPosition = Vector3.zero;
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        Assert.True(Engine.RunUntil(() => stats.orbs == 1, 900));
        Assert.Equal(3.1f, GameSettings.speedFactor, 3);
        Assert.True(stats.experience > 0);
        Assert.True(Engine.RunUntil(() => hero.GetComponent<CharacterVictory>().complete, 900));
        Assert.True(GameSettings.victory);
        Assert.Equal(LevelStatus.finished, GameSettings.GetLevelStatus("Space_1"));
        Host.NoExceptions();
    }
}
