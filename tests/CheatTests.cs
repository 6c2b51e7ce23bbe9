// Cheats and debug aids.
using UnityEngine;
using Xunit;

public class CheatTests
{
    /// <summary>
    /// Builds a LockDoor whose two leaves start at mirrored yaw angles (closedAngle and its
    /// negative), so a test can check how far a leaf turns from where it stands closed rather than
    /// from zero.
    /// </summary>
    static LockDoor Door(string name, float closedAngle)
    {
        GameObject go = new GameObject(name);
        LockDoor door = go.AddComponent<LockDoor>();
        door.leftDoor = new GameObject(name + " left");
        door.rightDoor = new GameObject(name + " right");
        door.leftDoor.transform.localRotation = Quaternion.Euler(0, closedAngle, 0);
        door.rightDoor.transform.localRotation = Quaternion.Euler(0, -closedAngle, 0);
        return door;
    }

    /// <summary>
    /// Reads a leaf's local yaw as a value from -180 to 180: Unity reports euler angles from 0 to
    /// 360, so a leaf at -30 degrees reads 330 and comes back as -30.
    /// </summary>
    static float Angle(GameObject door)
    {
        float a = door.transform.localRotation.eulerAngles.y;
        return a > 180 ? a - 360 : a;
    }

    [Fact]
    public void CheatsAndDebugAidsDoWhatTheySayWhenSwitchedOn()
    {
        Host.Reset();
        GameSettings.Reset();
        GameObject hero = null;
        ActivateCheats cheats = null;
        ActivateMinigameDoor minigameDoor = null;
        LockDoor debugDoor = null;
        MissionStateTimer timer = null;
        // Everything is built inside one Compose call, so the components start up with the hero,
        // both doors, the timer and the monitor already in the scene.
        Engine.Compose(() =>
        {
            NavigationMesh mesh;
            hero = Levels.Planet(out mesh);
            cheats = new GameObject("Cheats").AddComponent<ActivateCheats>();
            minigameDoor = new GameObject("Minigame Door").AddComponent<ActivateMinigameDoor>();
            minigameDoor.door = Door("Gate", 30).gameObject;
            debugDoor = Door("Vault", 0);
            new GameObject("Lockpick Debug").AddComponent<LockpickDebug>().barriers = new[] { new Barrier { openKey = KeyCode.A, barrier = debugDoor } };
            GameObject mission = new GameObject("Mission");
            timer = mission.AddComponent<MissionStateTimer>();
            timer.duration = 20;
            new GameObject("Time Display").AddComponent<DisplayTimeRemaining>().missionTimer = timer;
            MonitorEnemyDamage monitor = new GameObject("Monitor").AddComponent<MonitorEnemyDamage>();
            monitor.spawnLocation = new GameObject("Spawn Here").transform;
            monitor.prefabToSpawn = Levels.Prefab("Dummy", go => go.AddComponent<CharacterStatus>());
        });
        Engine.Run(3);
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        LanveTixConstruct plasma = hero.GetComponent<LanveTixInventory>().activeConstruct;
        // The construct's damage before cheats are switched on, kept to check that switching them
        // off restores it.
        float dps = plasma.dps;

        // The flag takes effect on the next frame, which is why each check follows an Engine.Step.
        cheats.activated = true;
        Engine.Step();
        Assert.True(stats.immortal);
        Assert.Equal(cheats.cheatSpeed, stats.movementSpeed);
        Assert.Equal(cheats.cheatDamage, plasma.dps);
        Assert.NotNull(Host.Drawn("CHEATS ENABLED"));
        cheats.activated = false;
        Engine.Step();
        Assert.False(stats.immortal);
        Assert.Equal(dps, plasma.dps);

        // A Cheat component added on its own also makes the hero immortal after one frame.
        Engine.Compose(() => new GameObject("Cheat").AddComponent<Cheat>());
        Engine.Step();
        Assert.True(stats.immortal);

        // The doors open by their open rotation from where they stand closed.
        minigameDoor.activated = true;
        Engine.Run(60);
        // The Gate stands closed at 30 degrees, so the accepted range puts its open leaf about 80
        // degrees further on: 30 + 80 = 110, and after closing it returns to 30.
        Assert.InRange(Angle(minigameDoor.door.GetComponent<LockDoor>().leftDoor), 109.5f, 110.5f);
        minigameDoor.activated = false;
        Engine.Run(60);
        Assert.InRange(Angle(minigameDoor.door.GetComponent<LockDoor>().leftDoor), 29.5f, 30.5f);
        Host.Press(KeyCode.A);
        Engine.Run(60);
        // The Vault stands closed at 0, so pressing A, which LockpickDebug maps to it, turns its
        // leaf by the same 80 degrees.
        Assert.InRange(Angle(debugDoor.leftDoor), 79.5f, 80.5f);

        // The expected text rounds the remaining time up and never goes below zero, so 17.2
        // seconds reads "Time remaining: 18" and -1 reads "Time remaining: 0".
        Assert.NotNull(Host.Drawn("Time remaining: " + Mathf.Max(0, Mathf.Ceil(timer.remaining))));
        Assert.Single(Object.FindObjectsOfType(typeof(RegisterEnemyDamage)));
        // A click at this GUI point is expected to spawn one more object carrying
        // RegisterEnemyDamage, taking the count from one to two.
        Host.Click(new Vector2(100, 95));
        Assert.Equal(2, Object.FindObjectsOfType(typeof(RegisterEnemyDamage)).Length);
        Host.NoExceptions();
    }
}
