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

    static TileBoard ElectronicLock(float gameTime)
    {
        TileBoard board = null;
        Engine.Compose(() =>
        {
            Host.Master();
            GLInterface iface = new GameObject("Minigame Interface").AddComponent<GLInterface>();
            iface.gameObject.layer = LayerMask.NameToLayer("Minigame");
            iface.styles.title = new GUIStyle();
            GameObject root = new GameObject("Electronic Lock") { tag = "LockGame" };
            board = root.AddComponent<TileBoard>();
            board.normal = new EleclockDifficulty(20, 3, 3, gameTime);
            board.getReadyTime = 0.5f;
            board.targetCamera = new GameObject("Lock Camera").AddComponent<Camera>();
            board.statusElement = Scenes.Element2D(root.transform, "LOCK_STATUS", new Rect(10, 10, 300, 40), "").gameObject.AddComponent<GLMinigameStatus>();
            board.statusElement.getReadyMessage.textID = "GetReady";
            board.statusElement.wellDoneMessage.textID = "WellDone";
            board.statusElement.failedMessage.textID = "Failed";
            board.quitButton = Scenes.Element2D(root.transform, "LOCK_QUIT", new Rect(10, 700, 200, 40), "").gameObject.AddComponent<InterfaceButton>();
            board.quitButton.labelID = "Close";
            board.quitButton.doNothing = true;
            GameObject cursor = new GameObject("Cursor");
            cursor.transform.parent = root.transform;
            board.cursor = cursor.AddComponent<TileCursor>();
            board.cursor.board = board;
            new GameObject("Cursor Image").AddComponent<MeshRenderer>().transform.parent = cursor.transform;
            board.tilePrefab = Levels.Prefab("Tile", tile =>
            {
                tile.AddComponent<MeshRenderer>();
                tile.AddComponent<BoxCollider>();
                tile.AddComponent<TileInteraction>();
            });
        });
        return board;
    }

    // The order of the home places on the board, read row by row; the missing tile as -1.
    static int[] Layout(TileBoard board)
    {
        int[] s = new int[9];
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                s[j * 3 + i] = board.tiles[i, j].MissingTile ? -1 : board.tiles[i, j].homeJ * 3 + board.tiles[i, j].homeI;
        return s;
    }

    // The tiles to click, in order, to bring the board home (breadth-first over the 3x3 puzzle).
    static System.Collections.Generic.List<int> Solve(int[] start, int missingHome)
    {
        System.Func<int[], string> key = a => string.Join(",", a);
        int[] goal = new int[9];
        for (int k = 0; k < 9; k++) goal[k] = k == missingHome ? -1 : k;
        var back = new System.Collections.Generic.Dictionary<string, System.Tuple<string, int>> { { key(start), null } };
        var queue = new System.Collections.Generic.Queue<int[]>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            int[] a = queue.Dequeue();
            if (key(a) == key(goal)) break;
            int hole = System.Array.IndexOf(a, -1);
            foreach (int d in new[] { -3, 3, -1, 1 })
            {
                int t = hole + d;
                if (t < 0 || t > 8 || (d == 1 || d == -1) && t / 3 != hole / 3) continue;
                int[] b = (int[])a.Clone();
                b[hole] = b[t]; b[t] = -1;
                if (back.ContainsKey(key(b))) continue;
                back[key(b)] = System.Tuple.Create(key(a), t);
                queue.Enqueue(b);
            }
        }
        var clicks = new System.Collections.Generic.List<int>();
        for (string k = key(goal); back[k] != null; k = back[k].Item1) clicks.Insert(0, back[k].Item2);
        return clicks;
    }

    [Fact]
    public void TheElectronicLockShufflesThenASolvedBoardCompletesAndTimeOutFails()
    {
        Host.Reset();
        TileBoard board = ElectronicLock(120);
        Assert.True(Engine.RunUntil(() => board.state == TileBoard.State.Playing, 400));
        int[] shuffled = Layout(board);
        Assert.NotEqual(new[] { 0, 1, 2, 3, 4, 5, 6, 7, -1 }, shuffled);
        Assert.Contains(-1, shuffled);

        // The arrows and Jump slide a tile next to the gap; clicks slide the rest home.
        int gap = System.Array.IndexOf(shuffled, -1);
        Engine.Run(15);
        Host.Press(gap % 3 > 0 ? KeyCode.LeftArrow : KeyCode.RightArrow);
        Host.PressButton("Jump");
        Assert.NotEqual(gap, System.Array.IndexOf(Layout(board), -1));
        foreach (int cell in Solve(Layout(board), 2))
        {
            board.tiles[cell % 3, cell / 3].gameObject.SendMessage("OnMouseDown");
            Engine.Step();
        }
        Assert.Equal(TileBoard.State.Completed, board.state);
        Host.NoExceptions();

        Host.Reset();
        board = ElectronicLock(1);
        Assert.True(Engine.RunUntil(() => board.state == TileBoard.State.Playing, 400));
        Assert.True(Engine.RunUntil(() => board.state == TileBoard.State.Failed, 60));
        Host.NoExceptions();
    }
}
