// Lockpick hook-up and the two lock minigames.
using UnityEngine;
using Xunit;

public class LockTests
{
    [Fact]
    public void TheMinigameLoadsAndAWinOpensTheDoorWhileALossLetsThePlayerRetry()
    {
        Host.Reset();
        GameSettings.Reset();
        // Only two scenes are registered. The minigame scene makes just one LockGame-tagged
        // object, so counting that tag shows how many times the minigame was loaded.
        Engine.AddScene("Planet_1", () => { });
        Engine.AddScene("minigame_mechanical", () => new GameObject("Mechanical Lock") { tag = "LockGame" });
        // Later asserts expect Planet_1 to stay the loaded level name even while the minigame
        // runs.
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
            // The door's CameraPoint is fetched from the door object, not added, so the line below
            // would throw on null if the door object held none.
            door.cameraPoint = doorObject.GetComponent<CameraPoint>();
            door.cameraPoint.relativePoint = new Vector3(0, 5, -10);
            door.cameraPoint.lookatPoint = Vector3.zero;
            door.leftDoor = new GameObject("Left");
            door.rightDoor = new GameObject("Right");
            GameObject panel = new GameObject("Lock Panel");
            // The trigger panel sits at z 10; the test later moves the hero between (0,0,0) and
            // (0,0,10) to leave it and touch it.
            panel.transform.position = new Vector3(0, 1, 10);
            panel.AddComponent<BoxCollider>().isTrigger = true;
            panel.AddComponent<MeshRenderer>();
            activator = panel.AddComponent<LockActivator>();
            activator.lockType = LockActivator.LockType.minigame_mechanical;
            activator.barrier = door;
            // Camera.main is the camera that Levels.Planet tagged MainCamera, so the pan rides on
            // the level camera.
            activator.cameraPan = Camera.main.gameObject.AddComponent<LockpickCameraPan>();
        });
        Engine.Run(3);

        // Walking into the panel loads the minigame beside the level and hands control to it.
        // A second touch while the screen fades out starts nothing more.
        Input.SetAxis("Vertical", 1);
        // The hero reaches the panel by z 9.6, yet the assert right after shows the minigame still
        // not playing on that frame.
        Assert.True(Engine.RunUntil(() => hero.transform.position.z > 9.6f, 200));
        Assert.False(LockpickHandler.CurrentlyPlaying);
        Input.SetAxis("Vertical", 0);
        // Stepping the hero out for one frame and back in makes the second touch. The single
        // LockGame object counted afterwards shows the minigame was not loaded twice.
        hero.transform.position = new Vector3(0, 0, 0);
        Engine.Step();
        hero.transform.position = new Vector3(0, 0, 10);
        Assert.True(Engine.RunUntil(() => LockpickHandler.CurrentlyPlaying, 60));
        Engine.Run(10);
        Assert.Single(GameObject.FindGameObjectsWithTag("LockGame"));
        Assert.Equal("Planet_1", Application.loadedLevelName);
        // In-game control is off, and a culling mask of 0 means the level camera renders no
        // layers.
        Assert.False(ControlHandler.IngameControl);
        Assert.Equal(0, Camera.main.cullingMask);

        // A loss returns to the level, the door stays shut, and the panel can be tried again.
        LockpickHandler.GameFailed();
        Assert.True(Engine.RunUntil(() => !LockpickHandler.CurrentlyPlaying, 60));
        Engine.Run(2);
        Assert.Null(GameObject.FindWithTag("LockGame"));
        Assert.True(ControlHandler.IngameControl);
        // A yaw of 0 to two decimal places means the left door has not turned.
        Assert.Equal(0, door.leftDoor.transform.localRotation.eulerAngles.y, 2);
        // Leaving the panel for fifteen frames before touching it again lets it start the minigame
        // a second time, and only one LockGame object exists afterwards.
        hero.transform.position = new Vector3(0, 0, 0);
        Engine.Run(15);
        hero.transform.position = new Vector3(0, 0, 10);
        Assert.True(Engine.RunUntil(() => LockpickHandler.CurrentlyPlaying, 30));
        Engine.Run(2);
        Assert.Single(GameObject.FindGameObjectsWithTag("LockGame"));

        // A win pans the camera to the door and opens it.
        LockpickHandler.GameCompleted();
        // The win is checked in sequence, each wait with its own frame limit: the camera comes
        // within 0.1 of the door's camera point, then the left door's yaw passes 79 degrees, then
        // the panel's renderer is switched off.
        Assert.True(Engine.RunUntil(() => Vector3.Distance(Camera.main.transform.position, door.cameraPoint.Point) < 0.1f, 120));
        Assert.True(Engine.RunUntil(() => door.leftDoor.transform.localRotation.eulerAngles.y > 79, 120));
        Assert.True(Engine.RunUntil(() => !activator.renderer.enabled, 60));
        Host.NoExceptions();
    }

    /// <summary>
    /// The board is captured from the composition lambda and returned. gameTime goes into the
    /// normal difficulty and is the only value that differs between the two boards the test builds.
    /// </summary>
    static TileBoard ElectronicLock(float gameTime)
    {
        TileBoard board = null;
        Engine.Compose(() =>
        {
            Host.Master();
            // The lock's screen starts before its interface opens it.
            GameObject root = new GameObject("Electronic Lock") { tag = "LockGame" };
            InterfaceScreen screen = root.AddComponent<InterfaceScreen>();
            GLInterface iface = new GameObject("Minigame Interface").AddComponent<GLInterface>();
            iface.gameObject.layer = LayerMask.NameToLayer("Minigame");
            iface.styles.title = new GUIStyle();
            iface.startScreen = screen;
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
            // Every tile is made from this prefab with a renderer, a box collider and
            // TileInteraction; the test's click loop sends OnMouseDown to these tile objects.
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
        // The first tiles index i picks the column and j picks the row, and a tile's home is
        // encoded the same way as homeJ*3+homeI. For example, the tile at tiles[2,1] with homeI 0
        // and homeJ 2 puts 6 into s[5].
        int[] s = new int[9];
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                s[j * 3 + i] = board.tiles[i, j].MissingTile ? -1 : board.tiles[i, j].homeJ * 3 + board.tiles[i, j].homeI;
        return s;
    }

    // The tiles to click, in order, to bring the board home (breadth-first over the 3x3 puzzle).
    static System.Collections.Generic.List<int> Solve(int[] start, int missingHome)
    {
        // Boards are compared and stored as comma-joined strings, so two arrays with the same
        // contents share one key.
        System.Func<int[], string> key = a => string.Join(",", a);
        int[] goal = new int[9];
        // The goal has -1 at missingHome and every other cell holding its own index; for
        // missingHome 2 that is 0,1,-1,3,4,5,6,7,8.
        for (int k = 0; k < 9; k++) goal[k] = k == missingHome ? -1 : k;
        // back maps each board seen to the board it came from and the cell clicked to reach it.
        // The start maps to null, which marks where the walk back ends.
        var back = new System.Collections.Generic.Dictionary<string, System.Tuple<string, int>> { { key(start), null } };
        var queue = new System.Collections.Generic.Queue<int[]>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            int[] a = queue.Dequeue();
            // Breadth-first order records each board the first time it is reached, so the path
            // stored for the goal uses the fewest clicks.
            if (key(a) == key(goal)) break;
            int hole = System.Array.IndexOf(a, -1);
            // The offsets are the hole's neighbours: -3 above, 3 below, -1 left and 1 right.
            // Out-of-range cells are skipped, and a sideways move must stay in the hole's row; for
            // example, hole 3 with d -1 gives t 2, which is in row 0 rather than row 1, so it is
            // rejected.
            foreach (int d in new[] { -3, 3, -1, 1 })
            {
                int t = hole + d;
                if (t < 0 || t > 8 || (d == 1 || d == -1) && t / 3 != hole / 3) continue;
                int[] b = (int[])a.Clone();
                // The tile at t slides into the hole and t becomes the new hole, so t is the cell
                // to click for this move.
                b[hole] = b[t]; b[t] = -1;
                // A board already seen is not queued again, which keeps the search to at most the
                // 181440 boards reachable from one start.
                if (back.ContainsKey(key(b))) continue;
                back[key(b)] = System.Tuple.Create(key(a), t);
                queue.Enqueue(b);
            }
        }
        var clicks = new System.Collections.Generic.List<int>();
        // Walking back from the goal and inserting at the front gives the clicks in playing order.
        // A start equal to the goal gives an empty list. A goal that is never reached has no entry
        // in back, so the first lookup throws KeyNotFoundException.
        for (string k = key(goal); back[k] != null; k = back[k].Item1) clicks.Insert(0, back[k].Item2);
        return clicks;
    }

    [Fact]
    public void TheElectronicLockShufflesThenASolvedBoardCompletesAndTimeOutFails()
    {
        Host.Reset();
        TileBoard board = ElectronicLock(65);
        Assert.True(Engine.RunUntil(() => board.state == TileBoard.State.Playing, 400));
        Engine.Run(10);
        // A game time of 65 seconds is expected to be shown as 1:05 once the board is playing.
        Assert.NotNull(Host.Drawn("Time remaining 1:05"));
        int[] shuffled = Layout(board);
        Assert.NotEqual(new[] { 0, 1, 2, 3, 4, 5, 6, 7, -1 }, shuffled);
        Assert.Contains(-1, shuffled);

        // The arrows and Jump slide a tile next to the gap; clicks slide the rest home.
        int gap = System.Array.IndexOf(shuffled, -1);
        Engine.Run(15);
        // Left is pressed when the gap's column (gap % 3, in Layout's order) is 1 or 2, and Right
        // when it is 0. The Jump that follows must move the gap.
        Host.Press(gap % 3 > 0 ? KeyCode.LeftArrow : KeyCode.RightArrow);
        Host.PressButton("Jump");
        Assert.NotEqual(gap, System.Array.IndexOf(Layout(board), -1));
        // Missing home 2 asks for the gap at index 2, which is row 0 and column 2 in Layout's
        // order.
        foreach (int cell in Solve(Layout(board), 2))
        {
            // cell % 3 and cell / 3 turn the solver's cell back into tiles indices, so cell 5
            // clicks tiles[2,1].
            board.tiles[cell % 3, cell / 3].gameObject.SendMessage("OnMouseDown");
            Engine.Step();
        }
        Assert.Equal(TileBoard.State.Completed, board.state);
        Host.NoExceptions();

        Host.Reset();
        // A fresh board with one second of game time has to fail on its own within 60 frames of
        // starting play.
        board = ElectronicLock(1);
        Assert.True(Engine.RunUntil(() => board.state == TileBoard.State.Playing, 400));
        Assert.True(Engine.RunUntil(() => board.state == TileBoard.State.Failed, 60));
        Host.NoExceptions();
    }

    static Mechlock MechanicalLock(params Vector3[] beams)
    {
        Mechlock mechlock = null;
        Engine.Compose(() =>
        {
            Host.Master();
            GLInterface iface = new GameObject("Minigame Interface").AddComponent<GLInterface>();
            iface.gameObject.layer = LayerMask.NameToLayer("Minigame");
            iface.styles.title = new GUIStyle();
            new GameObject("Listener").AddComponent<AudioListener>();
            // The beams are made first, as a scene may list them first.
            foreach (Vector3 beamAt in beams)
            {
                GameObject alarm = new GameObject("Alarm");
                alarm.transform.position = beamAt;
                // Each alarm is turned 90 degrees about X and has a rotation speed of 0, so its
                // beam keeps one direction. The beam links back to its alarm and has a range of 5.
                alarm.transform.rotation = Quaternion.Euler(90, 0, 0);
                alarm.AddComponent<MechlockAlarm>().rotationSpeed = 0;
                GameObject beamObject = new GameObject("Beam");
                beamObject.transform.parent = alarm.transform;
                beamObject.AddComponent<MeshRenderer>();
                MechlockBeam beam = beamObject.AddComponent<MechlockBeam>();
                beam.alarm = alarm.GetComponent<MechlockAlarm>();
                beam.range = 5;
            }
            GameObject resources = new GameObject("Resources");
            resources.AddComponent<MechlockResources>().materials = new[] { new Material("1"), new Material("2") };
            GameObject root = new GameObject("Mechanical Lock") { tag = "LockGame" };
            mechlock = root.AddComponent<Mechlock>();
            mechlock.getreadyTime = 0.3f;
            mechlock.normal = new MechlockDifficulty(20, 1);
            mechlock.statusElement = Scenes.Element2D(root.transform, "MECH_STATUS", new Rect(10, 10, 300, 40), "").gameObject.AddComponent<GLMinigameStatus>();
            mechlock.reminderElement = Scenes.Element2D(root.transform, "MECH_REMINDER", new Rect(10, 60, 300, 40), "").gameObject.AddComponent<GLReminder>();
            mechlock.quitButton = Scenes.Element2D(root.transform, "MECH_QUIT", new Rect(10, 700, 200, 40), "").gameObject.AddComponent<InterfaceButton>();
            mechlock.quitButton.doNothing = true;
            mechlock.sounds.alarm = "alarm";
            mechlock.sounds.openLock = "openlock";
            mechlock.locks = new MechlockLock[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject l = new GameObject("Lock " + i);
                // Lock 0 sits at (10,0,10) and lock 1 at (-10,0,10); the tests open lock 0 first.
                l.transform.position = new Vector3(i == 0 ? 10 : -10, 0, 10);
                MechlockLock mlock = l.AddComponent<MechlockLock>();
                mlock.pointLight = l.AddComponent<Light>();
                mlock.numberPlane = new GameObject("Number");
                mlock.numberPlane.AddComponent<MeshRenderer>();
                mlock.lockPlane = new GameObject("Plane");
                mlock.lockPlane.AddComponent<MeshRenderer>();
                mlock.radius = 1.5f;
                mechlock.locks[i] = mlock;
            }
            GameObject ball = new GameObject("Ball");
            ball.AddComponent<Rigidbody>().useGravity = false;
            ball.AddComponent<SphereCollider>();
            mechlock.player = ball.AddComponent<MechlockPlayer>();
            // The player and Mechlock hold references to each other.
            mechlock.player.mechlock = mechlock;
            mechlock.player.radius = 0.5f;
        });
        return mechlock;
    }

    static void Steer(Mechlock mechlock, Vector3 to, int frames)
    {
        Transform ball = mechlock.player.transform;
        // The loop stops at the frame limit, when the static Mechlock.state leaves Playing, or
        // when the ball was within 0.5 of the target before the step.
        for (int i = 0; i < frames && Mechlock.state == Mechlock.State.Playing; i++)
        {
            Vector3 d = to - ball.position;
            // Each axis is the clamped offset on that axis: an offset of (3,0,-0.4) gives
            // Horizontal 1 and Vertical -0.4, so the input eases off as the ball nears the target.
            Input.SetAxis("Horizontal", Mathf.Clamp(d.x, -1, 1));
            Input.SetAxis("Vertical", Mathf.Clamp(d.z, -1, 1));
            // Scaling the velocity by 0.8 every frame damps the ball; after five frames about a
            // third of its speed is left (0.8^5 ≈ 0.33).
            ball.rigidbody.velocity *= 0.8f;
            Engine.Step();
            if (d.magnitude < 0.5f) break;
        }
        // The axes are reset so that frames run after Steer get no input.
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
    }

    [Fact]
    public void TheMechanicalLockOpensInOrderAndFailsOnAWrongLockOrABeam()
    {
        Host.Reset();
        // The beam at (0,0,-40) lies well away from the locks at z 10.
        Mechlock mechlock = MechanicalLock(new Vector3(0, 0, -40));
        Engine.Step();
        // A single frame already puts the game in GetReady, and with getreadyTime 0.3 it must
        // reach Playing within 30 frames.
        Assert.Equal(Mechlock.State.GetReady, Mechlock.state);
        Assert.True(Engine.RunUntil(() => Mechlock.state == Mechlock.State.Playing, 30));
        Steer(mechlock, mechlock.locks[0].transform.position, 300);
        Assert.True(mechlock.locks[0].unlocked);
        // Lock 1 completes the game only after lock 0. The second run goes to lock 1 first and
        // ends with that lock deadlocked and the game failed.
        Steer(mechlock, mechlock.locks[1].transform.position, 400);
        Assert.Equal(Mechlock.State.Completed, Mechlock.state);
        Host.NoExceptions();

        // The wrong lock first deadlocks it and fails the game.
        Host.Reset();
        mechlock = MechanicalLock(new Vector3(0, 0, -40));
        Assert.True(Engine.RunUntil(() => Mechlock.state == Mechlock.State.Playing, 30));
        Steer(mechlock, mechlock.locks[1].transform.position, 300);
        Assert.True(mechlock.locks[1].deadlocked);
        Assert.Equal(Mechlock.State.Failed, Mechlock.state);
        Host.NoExceptions();

        // A beam in the way sounds the alarms after its grace.
        Host.Reset();
        // This time the beam sits at (10,0,5), on the same x as lock 0 at (10,0,10) and five units
        // short of it.
        mechlock = MechanicalLock(new Vector3(10, 0, 5));
        Assert.True(Engine.RunUntil(() => Mechlock.state == Mechlock.State.Playing, 30));
        Steer(mechlock, mechlock.locks[0].transform.position, 300);
        // After failing within 120 frames, the state must fall back to None within a further 150.
        Assert.True(Engine.RunUntil(() => Mechlock.state == Mechlock.State.Failed, 120));
        Assert.True(Engine.RunUntil(() => Mechlock.state == Mechlock.State.None, 150));
        Host.NoExceptions();
    }
}
