// The boss fight.
using UnityEngine;
using Xunit;

public class BossTests
{
    /// <summary>
    /// Set by Compose and read by both tests.
    /// </summary>
    GameObject hero;
    DesperoHostile boss;
    EndSceneTrigger arena;
    MissionStateDesperoPhase1 phase1;
    MissionStateDesperoPhase2 phase2;
    MissionStateDesperoPhase3 phase3;
    MissionStateDesperoVictory victory;
    LockpickCameraPan overview;
    Rigidbody box;

    /// <summary>
    /// Builds the Planet_3 boss fight in the loaded scene and runs three frames so that its
    /// components start. Each test calls this first.
    /// </summary>
    void Compose()
    {
        Host.Reset();
        GameSettings.Reset();
        Engine.AddScene("Planet_3", () => { });
        Engine.AddScene("interface_main", () => new GameObject("Menu"));
        Engine.LoadScene(0);
        Engine.Compose(() =>
        {
            NavigationMesh mesh;
            hero = Levels.Planet(out mesh);
            new GameObject("Flocks").AddComponent<FlockManager>();
            GameObject d = new GameObject("Despero");
            d.transform.position = new Vector3(0, 0, 60);
            Animation anim = Levels.Animated(d, "jump prep", "jump up", "fall down", "blast", "hurt 1", "hurt 2", "death", "deathloop", "telekinesis");
            // These clips hold their last frame instead of looping or stopping.
            foreach (string once in new[] { "jump prep", "blast", "death", "hurt 1", "hurt 2" }) anim[once].wrapMode = WrapMode.ClampForever;
            anim["blast"].clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "ShootProjectile" });
            boss = d.AddComponent<DesperoHostile>();
            // Short flight, shooting and shot-gap times keep every phase within the frame limits
            // that the tests wait for.
            boss.flightTime = 1;
            boss.shootTime = 2;
            boss.timeBetweenShots = 0.2f;
            boss.safeSpot = new GameObject("Safe Spot").transform;
            boss.safeSpot.position = new Vector3(0, 10, 80);
            boss.shield = new GameObject("Shield").AddComponent<MeshRenderer>();
            boss.shield.transform.parent = d.transform;
            DesperoShot gun = d.AddComponent<DesperoShot>();
            gun.shotSource = d.transform;
            gun.shotPrefab = Levels.Shot("Blast", 0.3f);

            overview = new GameObject("Overview").AddComponent<LockpickCameraPan>();
            overview.pos = new Vector3(0, 30, 40);
            overview.forward = Vector3.forward;
            GameObject zone = new GameObject("Arena Entrance");
            zone.transform.position = new Vector3(0, 1, 20);
            BoxCollider c = zone.AddComponent<BoxCollider>();
            c.size = new Vector3(10, 4, 1);
            c.isTrigger = true;
            arena = zone.AddComponent<EndSceneTrigger>();
            // Camera.main and the object named "Music" are looked up after Levels.Planet has run
            // in the same lambda.
            arena.cameraCtrl = Camera.main.GetComponent<CameraControl>();
            arena.fixedPos = overview;
            arena.music = GameObject.Find("Music").GetComponent<Music>();
            arena.waitForPlatform = 0.5f;

            phase1 = new GameObject("Phase 1").AddComponent<MissionStateDesperoPhase1>();
            phase1.despero = d;
            phase1.managers.Add(new GameObject("Waves").AddComponent<WaveManager>());
            phase2 = new GameObject("Phase 2").AddComponent<MissionStateDesperoPhase2>();
            phase2.despero = d;
            phase3 = new GameObject("Phase 3").AddComponent<MissionStateDesperoPhase3>();
            phase3.despero = d;
            // Setting min equal to max fixes each random range to one value: 0.3 and 0.5.
            phase3.startFrequencyMin = phase3.startFrequencyMax = 0.3f;
            phase3.floatTimeMin = phase3.floatTimeMax = 0.5f;
            GameObject boxes = new GameObject("Boxes");
            box = new GameObject("Box").AddComponent<Rigidbody>();
            // The box starts kinematic. The first test waits for it to turn non-kinematic and
            // move.
            box.isKinematic = true;
            box.transform.parent = boxes.transform;
            box.transform.position = new Vector3(5, 0, 50);
            box.gameObject.AddComponent<MeshRenderer>();
            box.gameObject.AddComponent<BoxCollider>();
            box.gameObject.AddComponent<DesperoAmmo>();
            new GameObject("Sparks").AddComponent<ParticleEmitter>().transform.parent = box.transform;
            phase3.boxSources.Add(boxes);
            victory = new GameObject("Victory").AddComponent<MissionStateDesperoVictory>();

            // Entering the arena unlocks phase 1, which leads to 2, then 3, then back to 1. A
            // failure in any phase unlocks victory.
            arena.unlocks.Add(phase1);
            phase1.unlocks.Add(phase2);
            phase2.unlocks.Add(phase3);
            phase3.unlocks.Add(phase1);
            foreach (MissionState phase in new MissionState[] { phase1, phase2, phase3 }) phase.unlockOnFailure.Add(victory);
        });
        Engine.Run(3);
    }

    [Fact]
    public void TheThreePhasesRunUntilTheBossDiesAndVictoryIsSent()
    {
        Compose();
        // Into the arena: the camera shows it, the boss music plays, the boss bar shows.
        hero.transform.position = new Vector3(0, 0, 20);
        // The hero at (0, 0, 20) is inside the trigger: centred at (0, 1, 20) with size (10, 4,
        // 1), it spans y from -1 to 3 and z from 19.5 to 20.5.
        Assert.True(Engine.RunUntil(() => arena.cameraCtrl.currentScript == overview, 60));
        Assert.True(HUD.instance.desperoActive);
        Assert.True(Engine.RunUntil(() => arena.completed, 300));
        Assert.Equal("soundtrack", arena.music.musicClip.clip.name);

        // Phase 1: the boss shields itself on its safe spot while the waves run.
        Assert.True(Engine.RunUntil(() => phase2.running, 120));
        // Phase 2: back on the platform it shoots at the player.
        Assert.True(Engine.RunUntil(() => GameObject.Find("Blast(Clone)") != null, 200));
        // While shooting, the boss stands at (0, 0, 60), where it was placed.
        Assert.Equal(new Vector3(0, 0, 60), boss.transform.position);
        Assert.True(Engine.RunUntil(() => phase3.running, 200));

        // Phase 3: boxes rise and are thrown at the player; the boss has stopped shooting.
        foreach (BulletControl b in Object.FindObjectsOfType(typeof(BulletControl))) Object.Destroy(b.gameObject);
        Vector3 boxStart = box.position;
        Assert.True(Engine.RunUntil(() => !box.isKinematic && box.velocity.magnitude > 0, 200));
        // A positive dot product means the box moves toward the side of its start point where the
        // hero is.
        Assert.True(Vector3.Dot(box.velocity, hero.transform.position - boxStart) > 0, box.velocity + " " + box.position + " " + hero.transform.position);
        Assert.Null(GameObject.Find("Blast(Clone)"));

        BulletBase hit = hero.AddComponent<BulletBase>();
        hit.damage = boss.maxHitpoints;
        // Damage equal to maxHitpoints, sent through SendMessage, kills the boss in a single hit.
        boss.SendMessage("HitByBullet", hit);
        Assert.True(boss.dead);
        Assert.True(Engine.RunUntil(() => victory.running, 30));
        Assert.True(Engine.RunUntil(() => GameSettings.victory, 200));
        Host.NoExceptions();
    }

    [Fact]
    public void HurtWhileFlyingToThePlatformTheBossDoesNotShootInPhaseThree()
    {
        Compose();
        // With the switch at 0.9, a single hit of 40% of maxHitpoints after the shield goes down
        // is enough for phase 3 to start within 10 frames.
        phase3.percentageSwitch = 0.9f;
        hero.transform.position = new Vector3(0, 0, 20);
        Assert.True(Engine.RunUntil(() => phase2.running, 600));
        Assert.True(Engine.RunUntil(() => !boss.shield.enabled, 100));
        BulletBase hit = hero.AddComponent<BulletBase>();
        hit.damage = boss.maxHitpoints * 0.4f;
        boss.SendMessage("HitByBullet", hit);
        Assert.True(Engine.RunUntil(() => phase3.running, 10));
        // RunUntil returning false means no "Blast(Clone)" appeared in 200 frames.
        Assert.False(Engine.RunUntil(() => GameObject.Find("Blast(Clone)") != null, 200));
    }
}
