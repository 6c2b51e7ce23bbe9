// Jobs 17 to 19: lockpick hook-up and the two lock minigames.
using UnityEngine;
using Xunit;

public class LockTests
{
    [Fact]
    public void TheMinigameLoadsAndAWinOpensTheDoorWhileALossLetsThePlayerRetry()
    {
        Host.Reset();
        GameSettings.Reset();
        Engine.AddScene("Planet_1", () => { });
        Engine.AddScene("minigame_mechanical", () => new GameObject("Mechanical Lock") { tag = "LockGame" });
        Engine.LoadScene(0);
        GameObject hero = null;
        LockActivator activator = null;
        LockDoor door = null;
        Engine.Compose(() =>
        {
            NavigationMesh mesh;
            hero = Levels.Planet(out mesh);
            new GameObject("Fader").AddComponent<Fader>();
            new GameObject("Lockpick").AddComponent<LockpickHandler>();
            GameObject doorObject = new GameObject("Door");
            doorObject.transform.position = new Vector3(0, 0, 30);
            door = doorObject.AddComponent<LockDoor>();
            door.cameraPoint = doorObject.GetComponent<CameraPoint>();
            door.cameraPoint.relativePoint = new Vector3(0, 5, -10);
            door.cameraPoint.lookatPoint = Vector3.zero;
            door.leftDoor = new GameObject("Left");
            door.rightDoor = new GameObject("Right");
            GameObject panel = new GameObject("Lock Panel");
            panel.transform.position = new Vector3(0, 1, 10);
            panel.AddComponent<BoxCollider>().isTrigger = true;
            panel.AddComponent<MeshRenderer>();
            activator = panel.AddComponent<LockActivator>();
            activator.lockType = LockActivator.LockType.minigame_mechanical;
            activator.barrier = door;
            activator.cameraPan = Camera.main.gameObject.AddComponent<LockpickCameraPan>();
        });
        Engine.Run(3);

        // Walking into the panel loads the minigame beside the level and hands control to it.
        // A second touch while the screen fades out starts nothing more.
        Input.SetAxis("Vertical", 1);
        Assert.True(Engine.RunUntil(() => hero.transform.position.z > 9.6f, 200));
        Assert.False(LockpickHandler.CurrentlyPlaying);
        Input.SetAxis("Vertical", 0);
        hero.transform.position = new Vector3(0, 0, 0);
        Engine.Step();
        hero.transform.position = new Vector3(0, 0, 10);
        Assert.True(Engine.RunUntil(() => LockpickHandler.CurrentlyPlaying, 60));
        Engine.Run(10);
        Assert.Single(GameObject.FindGameObjectsWithTag("LockGame"));
        Assert.Equal("Planet_1", Application.loadedLevelName);
        Assert.False(ControlHandler.IngameControl);
        Assert.Equal(0, Camera.main.cullingMask);

        // A loss returns to the level, the door stays shut, and the panel can be tried again.
        LockpickHandler.GameFailed();
        Assert.True(Engine.RunUntil(() => !LockpickHandler.CurrentlyPlaying, 60));
        Engine.Run(2);
        Assert.Null(GameObject.FindWithTag("LockGame"));
        Assert.True(ControlHandler.IngameControl);
        Assert.Equal(0, door.leftDoor.transform.localRotation.eulerAngles.y, 2);
        hero.transform.position = new Vector3(0, 0, 0);
        Engine.Run(15);
        hero.transform.position = new Vector3(0, 0, 10);
        Assert.True(Engine.RunUntil(() => LockpickHandler.CurrentlyPlaying, 30));
        Engine.Run(2);
        Assert.Single(GameObject.FindGameObjectsWithTag("LockGame"));

        // A win pans the camera to the door and opens it.
        LockpickHandler.GameCompleted();
        Assert.True(Engine.RunUntil(() => Vector3.Distance(Camera.main.transform.position, door.cameraPoint.Point) < 0.1f, 120));
        Assert.True(Engine.RunUntil(() => door.leftDoor.transform.localRotation.eulerAngles.y > 79, 120));
        Assert.True(Engine.RunUntil(() => !activator.renderer.enabled, 60));
        Host.NoExceptions();
    }
}
