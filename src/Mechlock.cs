/*
 * Runs a lock-picking minigame through a static state machine. GetReady counts down, Playing
 * counts the game time down, and Failed or Completed wait a pause before reporting to
 * LockpickHandler and re-enabling the other interfaces, ending in None. Locks must be reached in
 * index order through HitLock: the expected one unlocks and advances nextLock, any other deadlocks
 * and fails the game. GameFailed is reached from a deadlock, a timeout, the quit button or a
 * beam's grace running out; it loops the alarm, sounds every beam and flashes the lock lights.
 * Awake publishes the static instance that beams and the static methods rely on. Start applies
 * difficulty and raises the pixel light count, which OnDestroy lowers again.
 */
using UnityEngine;
using System.Collections;

public class Mechlock : MonoBehaviour {
    /// <summary>
    /// None follows the reported result; Update has no case for it.
    /// </summary>
    public enum State {
        GetReady,
        Playing,
        Failed,
        Completed,
        None
    }
    
    /// <summary>
    /// Static, so other scripts read it without a reference; Start sets it to GetReady each time a
    /// minigame scene begins.
    /// </summary>
    public static State state;
    public GLMinigameStatus statusElement;
    public GLReminder reminderElement;
    public InterfaceButton quitButton;
    public MechlockSounds sounds;
    
    protected MechlockDifficulty settings;
    public MechlockPlayer player;
    public MechlockLock[] locks;
    public GLMechlockLock[] lockInterfaceElements;
    
    /// <summary>
    /// SetupDifficulty chooses one preset and copies its gameTime into the countdown and its
    /// alarmRotationFactor onto every alarm.
    /// </summary>
    public MechlockDifficulty easy = new MechlockDifficulty(120, 0.6f);
    public MechlockDifficulty normal = new MechlockDifficulty(120, 1.0f);
    public MechlockDifficulty hard = new MechlockDifficulty(120, 1.1f);
    
    /// <summary>
    /// These colors are read by MechlockLock and MechlockBeam; the secondary breached color has 0.6
    /// alpha, so it also fades transparency.
    /// </summary>
    public Color lockUnlockedColor = new Color(0.5546875f, 0.98828125f, 0.0f);
    public Color lockLockedColor = new Color(0.33203125f, 0.5078125f, 0.69140625f);
    public Color lockDeadlockColor = new Color(0.75390625f, 0.05859375f, 0.05859375f);
    public Color normalBeamColor = new Color(0.75390625f, 0.05859375f, 0.05859375f);
    public Color breachedBeamColor = new Color(0.5546875f, 0.98828125f, 0.0f);
    public Color breachedBeamColorSecondary = new Color(1.0f, 0.0f, 0.0f, 0.6f);
    
    /// <summary>
    /// Decremented in place by Update, so the get-ready delay is used up once per instance.
    /// </summary>
    public float getreadyTime = 1.2f;
    public float pauseBeforeReturnFailed = 4.0008f;
    public float pauseBeforeReturnCompleted = 1.5f;
    
    /// <summary>
    /// Used as a period in seconds: FlashLockLights takes its inverse as the frequency, so 0.3
    /// gives about 3.33 flashes per second, and the first blend lasts a quarter of it, 0.075 s.
    /// </summary>
    public float alarmsSoundingLightFrequency = 0.3f;
    [HideInInspector]
    public int nextLock = 0;
    
    /// <summary>
    /// Shared by the Failed and Completed waits and reset to 0 by GameCompleted and GameFailed.
    /// </summary>
    protected static float timer;
    protected static Mechlock instance;
    /// <summary>
    /// Remaining seconds, copied from the chosen difficulty and counted down only while Playing.
    /// </summary>
    protected static float gameTime;
    
    public static Mechlock Instance {
        get {
            return instance;
        }
    }
    
    public int numLocks {
        get {
            return locks.Length;
        }
    }
    
    /// <summary>
    /// Blends every lock light from its current color to the secondary breached color, driven by
    /// Mathf.Sin over tr.progress and iterated while tr is true. It then cycles them forever
    /// between the two breached colors. It has no exit, so it runs until the object goes away.
    /// </summary>
    public IEnumerator FlashLockLights() {
        Color c0 = breachedBeamColor;
        Color c1 = breachedBeamColorSecondary;
        
        float frequency = 1f / alarmsSoundingLightFrequency;
        
        // Transition to the secondary beam color
        float t = 0;
        Color[] lc = new Color[numLocks];
        for (int i = 0; i < numLocks; i++) {
            lc[i] = locks[i].pointLight.color;
        }
        Timer tr = new Timer(alarmsSoundingLightFrequency * 0.25f);
        while (tr) {
            for (int i = 0; i < numLocks; i++) {
                locks[i].pointLight.color = Color.Lerp(lc[i], c1, Mathf.Sin(tr.progress * Mathf.PI * 0.5f));
            }
            yield return null;
        }
        
        while (true) {
            // With t at 0 the cosine is 1 and the blend factor is 1, so the cycle starts at c1,
            // exactly where the first blend left each light.
            Color c = Color.Lerp(c0, c1, (Mathf.Cos(2 * Mathf.PI * (t += Time.deltaTime) * frequency) + 1) * 0.5f);
            foreach (MechlockLock l in locks) {
                l.pointLight.color = c;
            }
            
            yield return null;
        }
    }
    
    /// <summary>
    /// Ignores out-of-range indices, any hit outside Playing and locks already unlocked, so resting
    /// on an opened lock does nothing.
    /// </summary>
    public void HitLock(int i) {
        if (i < 0 || i >= numLocks || state != State.Playing) {
            return;
        }
        
        if (!locks[i].unlocked) {
            if (i == nextLock) {
                sounds.Play(MechlockSounds.Sound.OpenLock);
                locks[i].Unlock();
                // Pre-increment: after the last lock opens, nextLock equals numLocks and the game
                // completes. For example, with 3 locks, hitting 0, 1, 2 completes.
                if (++nextLock == numLocks) {
                    GameCompleted();
                }
            }
            else {
                sounds.Play(MechlockSounds.Sound.Deadlock);
                locks[i].Deadlock();
                // Passing true keeps the other locks as they are, leaving only the wrongly hit one
                // deadlocked.
                GameFailed(true);
                nextLock = -1;
            }
        }
    }
    
    private void SetupDifficulty() {
        // An unrecognised difficulty falls back to the normal preset.
        switch (GameSettings.GetDifficulty()) {
        case GameSettings.Difficulty.Easy:
            settings = easy;
            break;
        case GameSettings.Difficulty.Normal:
            settings = normal;
            break;
        case GameSettings.Difficulty.Hard:
            settings = hard;
            break;
        default:
            settings = normal;
            break;
        }
        
        gameTime = settings.gameTime;
        
        // Every alarm in the scene receives the factor, so the alarms must already exist when
        // Start runs.
        MechlockAlarm[] alarms = (MechlockAlarm[]) FindObjectsOfType(typeof(MechlockAlarm));
        foreach (MechlockAlarm a in alarms) {
            a.rotationFactor = settings.alarmRotationFactor;
        }
    }
    
    // Set before any Start, as the beams read it in theirs.
    private void Awake() {
        instance = this;
    }

    private void Start() {
        SetupDifficulty();
        sounds.Initialize();
        
        //////////////////////////
        // Set lighting quality //
        //////////////////////////
        QualitySettings.pixelLightCount = 10; // increase number of live lights
        Debug.Log(QualitySettings.pixelLightCount);
        
        ///////////////////////////
        // Disable display of FX //
        ///////////////////////////
        RenderSettings.fog = false; // remove fog
        
        ////////////////////////////
        // Disable other GUI      //
        ////////////////////////////
        Interface.DisableInterfacesNotInLayer("Minigame");
        
        ////////////////////////////
        // Setup locks and alarms //
        ////////////////////////////
        for (int i = locks.Length - 1; i >= 0; i--) {
            // The array index becomes the lock's number and so its place in the unlock order. The
            // setter also looks up a material from MechlockResources, whose Awake must already
            // have run.
            locks[i].Number = i;
        }
        quitButton.Enabled = false;
        
        ////////////////////////////
        // Setup the status text  //
        ////////////////////////////
        state = State.GetReady;
        statusElement.Status = GLMinigameStatus.StatusType.GetReady;
        reminderElement.Enabled = false;
        
        foreach (GLMechlockLock g in lockInterfaceElements) {
            // Lock widgets are hidden during GetReady and shown again in Update when play starts,
            // each over half the status transition time.
            g.Hide(statusElement.statusTransitionTime * 0.5f);
        }
    }
    
    private void OnDestroy() {
        /////////////////////////
        // Reset quality level //
        /////////////////////////
        QualitySettings.pixelLightCount = 2; // reset to default
        Debug.Log(QualitySettings.pixelLightCount);
    }
    
    private void Update() {
        switch (state) {
        case State.Playing:
            // Subtracting in place means the frame that crosses zero calls GameFailed, which
            // leaves Playing. The value shown below can then be slightly negative.
            if ((gameTime -= Time.deltaTime) <= 0) {
                GameFailed(false);
            }
            statusElement.Time = gameTime;
            reminderElement.Time = gameTime;
            break;
        case State.GetReady:
            if ((getreadyTime -= Time.deltaTime) <= 0) {
                state = State.Playing;
                quitButton.Enabled = true;
                statusElement.Status = GLMinigameStatus.StatusType.TimeRemaining;
                reminderElement.Enabled = true;
                
                foreach (GLMechlockLock g in lockInterfaceElements) {
                    g.Show(statusElement.statusTransitionTime * 0.5f);
                }
            }
            break;
        case State.Failed:
            if ((timer += Time.deltaTime) >= pauseBeforeReturnFailed) {
                // Stops the looping alarm that GameFailed started, before control is handed back.
                instance.sounds.StopLooping(MechlockSounds.Sound.Alarm);
                LockpickHandler.GameFailed();
                Interface.EnableAllInterfaces();
                state = State.None;
            }
            break;
        case State.Completed:
            if ((timer += Time.deltaTime) >= pauseBeforeReturnCompleted) {
                LockpickHandler.GameCompleted();
                Interface.EnableAllInterfaces();
                state = State.None;
            }
            break;
        }
        
        if (quitButton.Pushed) {
            GameFailed(false);
        }
    }
    
    private void DeadlockAllLocks() {
        foreach (MechlockLock l in locks) {
            l.Deadlock();
        }
    }
    
    /// <summary>
    /// Static for callers without a reference; it works through instance, so Awake must have run.
    /// </summary>
    public static void GameCompleted() {
        instance.sounds.Play(MechlockSounds.Sound.Complete);
        state = State.Completed;
        instance.statusElement.Status = GLMinigameStatus.StatusType.WellDone;
        instance.reminderElement.Enabled = false;
        instance.quitButton.Enabled = false;
        timer = 0;
    }
    
    /// <summary>
    /// Starts a FlashLockLights coroutine on the instance each time it is called. Unless the
    /// failure came from a deadlock, every lock is deadlocked so the board shows the loss.
    /// </summary>
    public static void GameFailed(bool viaDeadlock) {
        instance.sounds.PlayLooping(MechlockSounds.Sound.Alarm);
        instance.StartCoroutine(instance.FlashLockLights());
        // Forces every beam to sound at once through a zero-lenience Activate.
        MechlockAlarm.SoundAllAlarms();
        if (!viaDeadlock) {
            instance.DeadlockAllLocks();
        }
        state = State.Failed;
        instance.statusElement.Status = GLMinigameStatus.StatusType.Failed;
        instance.reminderElement.Enabled = false;
        instance.quitButton.Enabled = false;
        timer = 0;
    }
}
