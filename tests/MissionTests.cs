// Missions and hazards.
using UnityEngine;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// Each mission state gets a fresh GameObject of its own, named for lookup, with only that one
    /// component on it.
    /// </summary>
    static T State<T>(string name) where T : MissionState { return new GameObject(name).AddComponent<T>(); }

    /// <summary>
    /// A trigger box of the given size centred at the given point; isTrigger lets the player pass
    /// through and raise trigger events instead of colliding.
    /// </summary>
    static GameObject Zone(string name, Vector3 at, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return go;
    }

    /// <summary>
    /// The player object of the current level, set inside Planet's composition; being static, each
    /// Planet call replaces the hero of the test before.
    /// </summary>
    static GameObject hero;

    /// <summary>
    /// Resets the shared host and settings, registers the level scene and a main-menu scene, loads
    /// scene 0 and composes the planet; the caller's setup runs after hero is assigned, so it may
    /// wire the hero into its states.
    /// </summary>
    static void Planet(System.Action more)
    {
        Host.Reset();
        GameSettings.Reset();
        Engine.AddScene("Planet_2", () => { });
        Engine.AddScene("interface_main", () => new GameObject("Menu"));
        Engine.LoadScene(0);
        Engine.Compose(() => { NavigationMesh mesh; hero = Levels.Planet(out mesh); more(); });
        // Three steps let the composed components start before a test asserts anything.
        Engine.Run(3);
    }

    [Fact]
    public void AChainOfMissionStatesRunsFromTheTriggerToVictory()
    {
        MissionTrigger trigger = null;
        MissionStateTimer timer = null;
        MissionStateGatherAllPickups gather = null;
        MissionStateActivateObjects activate = null;
        StrobeLight strobe = null;
        MovingPlatform platform = null;
        Planet(() =>
        {
            // A strip 10 wide and 1 deep across the hero's forward path at z = 5, so holding
            // Vertical forward carries the hero through it.
            GameObject t = Zone("Start Trigger", new Vector3(0, 1, 5), new Vector3(10, 2, 1));
            trigger = t.AddComponent<MissionTrigger>();
            // Running from the start, the trigger needs no other state to unlock it.
            trigger._running = true;
            timer = State<MissionStateTimer>("Timer");
            timer.bindToDifficulty = true;
            // With bindToDifficulty the duration comes from the current difficulty; after
            // GameSettings.Reset the test expects 20, the normal value, not 40 or 10.
            timer.duration_easy = 40; timer.duration_normal = 20; timer.duration_hard = 10;
            GameObject.Find("HUD").GetComponent<HUD>().timer = timer;
            GameObject pickups = new GameObject("Pickups");
            // Two pickups at z = 15 and z = 25 (15 + i * 10), further along the same path, grouped
            // under the root the gather state watches.
            for (int i = 0; i < 2; i++) Levels.Pickup(ItemType.experience, new Vector3(0, 1, 15 + i * 10)).transform.parent = pickups.transform;
            gather = State<MissionStateGatherAllPickups>("Gather");
            gather.objectRoots.Add(pickups);
            // Completing the gather state stops the timer, which is why the timer counts as
            // completed, not failed, once both pickups are taken.
            timer.stopCondition = gather;
            trigger.unlocks.Add(timer);
            trigger.unlocks.Add(gather);

            GameObject objects = new GameObject("Objects");
            strobe = new GameObject("Strobe").AddComponent<StrobeLight>();
            strobe.transform.parent = objects.transform;
            // With pulsate off the single light's intensity stays at a fixed 1 or 0 that the
            // assertions can compare exactly.
            strobe.lights = new[] { strobe.gameObject.AddComponent<Light>() };
            strobe.pulsate = false;
            platform = new GameObject("Platform").AddComponent<MovingPlatform>();
            platform.transform.parent = objects.transform;
            platform.platform = new GameObject("Deck").transform;
            platform.startPoint = new GameObject("From").AddComponent<MovingPlatformPoint>();
            platform.targetPoint = new GameObject("To").AddComponent<MovingPlatformPoint>();
            // The deck travels from the origin to y = 10 in one unit of moveDuration and waits one
            // unit at each end.
            platform.targetPoint.transform.position = new Vector3(0, 10, 0);
            platform.moveDuration = 1;
            platform.pauseDuration = 1;
            activate = State<MissionStateActivateObjects>("Activate");
            activate.objectRoots.Add(objects);
            gather.unlocks.Add(activate);
        });

        Input.SetAxis("Vertical", 1);
        Assert.True(Engine.RunUntil(() => trigger.completed, 100));
        Assert.True(timer.running && gather.running);
        Engine.Run(3);
        // The extra steps let the timer resolve its duration and the HUD draw its bar at the
        // TIMER_BAR element's height.
        Assert.Equal(20, timer.duration);
        Assert.Contains(GUI.drawn, d => d.kind == "ScrollView" && d.rect.y == Master2D.Rectangle("TIMER_BAR").y);
        Assert.True(Engine.RunUntil(() => gather.completed, 200));
        Assert.True(timer.completed);
        // Released only after both pickups are gathered, so the hero stops running before the
        // platform checks.
        Input.SetAxis("Vertical", 0);
        Assert.True(activate.running);
        Assert.Equal(1, strobe.lights[0].intensity);
        // The deck first has to rise above 9.9 and then return below 0.1, one full round trip.
        Assert.True(Engine.RunUntil(() => platform.platform.position.y > 9.9f, 60));
        Assert.True(Engine.RunUntil(() => platform.platform.position.y < 0.1f, 120));
        // Activating a moving platform again starts no second mover: it keeps its pause.
        platform.Activate();
        Engine.Run(10);
        Assert.True(platform.platform.position.y < 0.1f, platform.platform.position.ToString());

        // The lights switch off through a second activation, and come back with a third.
        strobe.Activate();
        Assert.Equal(0, strobe.lights[0].intensity);
        strobe.Activate();
        Assert.Equal(1, strobe.lights[0].intensity);

        // Gathering everything is the level's victory.
        Assert.True(GameSettings.victory);
        // Victory also marks Planet_2, the level Planet registers, as finished.
        Assert.Equal(LevelStatus.finished, GameSettings.GetLevelStatus("Planet_2"));
        Host.NoExceptions();
    }

    [Fact]
    public void TheTimerFailsWhenTimeRunsOutAndAStateRunningFromTheStartIsReady()
    {
        MissionStateTimer timer = null;
        MissionTrigger retry = null;
        MissionStateCheckPlayerInside inside = null;
        Planet(() =>
        {
            // Set inside the composition so the timer's difficulty binding picks duration_hard, 2,
            // as asserted below.
            GameSettings.difficulty = GameSettings.Difficulty.Hard;
            timer = State<MissionStateTimer>("Timer");
            timer.bindToDifficulty = true;
            timer.duration_hard = 2;
            timer._running = true;
            // The hero is never moved in this test, so this far trigger can only start running
            // through the timer's failure.
            retry = Zone("Retry", new Vector3(0, 1, 20), Vector3.one).AddComponent<MissionTrigger>();
            timer.unlockOnFailure.Add(retry);
            inside = State<MissionStateCheckPlayerInside>("Inside");
            inside.player = hero;
            // A 4 unit box around the origin where the hero stands, so the inside check completes
            // within the first steps.
            inside.trigger = Zone("Start Zone", Vector3.zero, new Vector3(4, 4, 4));
            inside.trigger.AddComponent<TriggerPlayerInside>();
            inside._running = true;
        });
        Engine.Run(3);
        Assert.True(inside.completed);
        Assert.Equal(2, timer.duration);
        // With no stop condition the 2 unit duration runs out and the timer fails; 90 steps leave
        // room for that.
        Assert.True(Engine.RunUntil(() => timer.failed, 90));
        Assert.True(retry.running);
        Host.NoExceptions();
    }

    /// <summary>A running wave state whose one wave spawns the prefab twice in the group, as one creator's flock.</summary>
    static MissionStateWave TwoInAWave(WaveSpawnGroup group, GameObject prefab)
    {
        WaveManager manager = new GameObject("Waves").AddComponent<WaveManager>();
        manager.flockCreator = new GameObject("Flock").AddComponent<FlockCreator>();
        // The same prefab listed twice gives the two spawns the tests wait for with spawned.Count
        // == 2.
        manager.waves = new[] { new Wave { spawnSets = new[] { new SpawnSet { target = group, prefabsToSpawn = new[] { prefab, prefab } } } } };
        MissionStateWave wave = State<MissionStateWave>("Wave");
        wave.manager = manager;
        // Running from the start, the state drives the manager without any trigger.
        wave._running = true;
        return wave;
    }

    [Fact]
    public void AWaveSpawnsAtItsPointsAndCompletesWhenAllAreKilled()
    {
        MissionStateWave wave = null;
        WaveSpawnGroup group = null;
        MissionTrigger next = null;
        Planet(() =>
        {
            // The range and visibility systems, with eyes on the hero, let spawned spiders wake
            // and spot the player.
            new GameObject("Range System").AddComponent<RangeSystem>();
            new GameObject("Visibility System").AddComponent<VisibilitySystem>();
            hero.AddComponent<PlayerEyesAndRange>().rootObject = hero;
            new GameObject("Flocks").AddComponent<FlockManager>();
            group = new GameObject("Spawn Group").AddComponent<WaveSpawnGroup>();
            for (int i = 0; i < 2; i++)
            {
                GameObject point = new GameObject("Spawn Point");
                // Points at (0, 0, 30) and (1.5, 0, 30); each spawn is expected within 1 unit of
                // its own point, in order.
                point.transform.position = new Vector3(i * 1.5f, 0, 30);
                point.transform.parent = group.transform;
                point.AddComponent<SpawnPoint>();
            }
            GameObject spider = Engine.Asset(() => EnemyAITests.Spider(Vector3.zero));
            wave = TwoInAWave(group, spider);
            next = Zone("Next", new Vector3(0, 1, -20), Vector3.one).AddComponent<MissionTrigger>();
            // The trigger starting to run is the observable sign that the wave state completed.
            wave.unlocks.Add(next);
        });
        Assert.True(Engine.RunUntil(() => group.spawned.Count == 2, 30));
        AIObject[] spiders = group.spawned.ConvertAll(go => go.GetComponent<AIObject>()).ToArray();
        Assert.True(Vector3.Distance(new Vector3(0, 0, 30), spiders[0].transform.position) < 1);
        Assert.True(Vector3.Distance(new Vector3(1.5f, 0, 30), spiders[1].transform.position) < 1);
        Assert.True(Engine.RunUntil(() => spiders[1].state == AIState.hostile, 10));

        BulletBase shot = hero.AddComponent<BulletBase>();
        shot.source = hero;
        // Forty damage is more than the 30 health Spider gives each enemy, so one hit apiece kills
        // both.
        shot.damage = 40;
        foreach (AIObject ai in spiders) ai.SendMessage("HitByBullet", shot);
        // The kills alone are not completion; the wave only completes after further steps, up to
        // 300.
        Assert.False(wave.completed);
        Assert.True(Engine.RunUntil(() => next.running, 300));

        // Reset, the waves run again and wait for their new kills.
        wave.manager.Reset();
        wave.manager.Spawn();
        Assert.True(Engine.RunUntil(() => group.spawned.Count == 2, 150));
        Engine.Run(10);
        // After the reset and respawn the new spiders are alive, so the manager must not report
        // itself finished.
        Assert.False(wave.manager.isFinished);
        Host.NoExceptions();
    }

    /// <summary>
    /// A flock member that never moves, is always active, reaches 5 units and counts the repulse
    /// forces it receives.
    /// </summary>
    class Drone : MonoBehaviour, FlockMember
    {
        public int pushes;
        public Vector3 desiredVelocity { get { return Vector3.zero; } }
        public Vector3 position { get { return transform.position; } }
        public float influenceRange { get { return 5; } }
        public bool isActive { get { return true; } }
        public void ApplyQueueForce(Vector3 force) { }
        public void ApplyRepulseForce(Vector3 force) { pushes++; }
    }

    [Fact]
    public void AWaveJoinsTheFlockOfItsCreatorOnce()
    {
        WaveSpawnGroup group = null;
        Planet(() =>
        {
            new GameObject("Flocks").AddComponent<FlockManager>();
            GameObject point = new GameObject("Spawn Point");
            point.AddComponent<SpawnPoint>();
            // One spawn point, so both drones appear at the same place, well inside each other's 5
            // unit range.
            point.transform.parent = (group = new GameObject("Spawn Group").AddComponent<WaveSpawnGroup>()).transform;
            // Drones carry no AI, so nothing is made hostile on spawn.
            group.hostileOnSpawn = false;
            GameObject drone = Levels.Prefab("Drone", go => go.AddComponent<Drone>());
            TwoInAWave(group, drone);
        });
        Assert.True(Engine.RunUntil(() => group.spawned.Count == 2, 150));
        Drone first = group.spawned[0].GetComponent<Drone>();
        int before = first.pushes;
        Engine.Run(10);
        // Exactly one push per step, 10 over 10 steps, shows the pair sits in the creator's flock
        // once.
        Assert.Equal(before + 10, first.pushes);
    }
}
