/*
 * Game settings are the app wide settings and the campaign progress:
 * experience points, construct speed, unlocked constructs and level states.
 */
using UnityEngine;
using System.Collections.Generic;


// Holds game state
public class GameSettings : MonoBehaviour 
{

	public static float speedFactor = 3;
	public static float orbIncrease = 0.1f;

	public static bool victory = false, defeat = false;

	// options
	public static bool effect3D = false;
    public static Difficulty difficulty = Difficulty.Normal;

    public enum Difficulty {Easy, Normal, Hard};

    public static string[] levels = {
        "Space_1",
        "Planet_1",
        "Space_2",
        "Planet_2",
        "Space_3",
        "Planet_3",
        "sidequest_obstacle",
        "sidequest_ringrace"
    };

    public static string[] auto_unlock = {
        "Space_1",
        "Planet_1",
        "Space_2",
        "Planet_2",
        "Space_3",
        "Planet_3",
        "sidequest_obstacle",
        "sidequest_ringrace"
    };

    public static AudioMode audioMode = AudioMode.on;

    public static Dictionary<Difficulty, CampaignSettings> state;

    // stored info relating to experience
    static float deductXP = 0;

    // stored info relating to construct speed
    static float addSpeed = 0;

    // stored info relating to constructs
    static List<string> constructs = new List<string>();



    public static string loadAfterBumper;

    // separators
    const char sepHash = ';';
    const char sepCstr = ',';

    public static bool unlockedBonus = false;

    // the game is over when won or lost
    public static bool gameOver
    {
        get { return victory || defeat; }
    }

    // load the state, unlock the default levels and set up scoring
    void Start()
    {
        Relevel();
        Load();

        System.Array difficulties = System.Enum.GetValues(typeof(Difficulty));
        foreach (string level in auto_unlock)
        {
            foreach (Difficulty d in difficulties)
            {
                UnlockLevel(d, level);
            }
        }

        BelmeRen.instance.site = "http://" + Support.GetParameter("highscoredb");
        BelmeRen.instance.gameID = Support.GetParameter("gameID", "game-lanvetix-3d-game");
        string debugScores = Support.GetParameter("debugScores");
        BelmeRen.instance.debug = debugScores != string.Empty && debugScores != "0" && debugScores != "false";
    }

    // debug keys
    void Update()
    {
        // make all levels available
        if (Input.GetKeyDown(KeyCode.K))
        {
            foreach (Difficulty d in System.Enum.GetValues(typeof(Difficulty)))
            {
                foreach (string level in levels)
                {
                    state[d].stati[level] = LevelStatus.available;
                }
            }
            Save();
        }

        // wipe the saved progress
        if (Input.GetKeyDown(KeyCode.O))
        {
            PlayerPrefs.DeleteAll();
            Load();
        }
    }

    // relevel the progress
    static void Relevel()
    {
        Reset();
        unlockedBonus = false;
        

        deductXP = 0;
        addSpeed = 0;
        constructs.Clear();
    }

    // reset the state
    public static void Reset()
    {
        ControlHandler.SetIngameControls(true);

        speedFactor = 3;
        orbIncrease = 0.1f;

        victory = false;
        defeat = false;
    }

    // Apply the audio mode
    static void ApplyAudio()
    {
        // all sfx managed in sfx channel
        Channel sfx = Channels.GetChannel("sfx");
        Channel music = Channels.GetChannel("music");

        switch (audioMode)
        {
            case AudioMode.on: // full audio
                Channels.SetVolumeForChannel(sfx, 1);
                Channels.SetVolumeForChannel(music, 1);
                break;
            case AudioMode.off: // no audio
                Channels.SetVolumeForChannel(sfx, 0);
                Channels.SetVolumeForChannel(music, 0);
                break;
            case AudioMode.sfx: // effects only
                Channels.SetVolumeForChannel(sfx, 1);
                Channels.SetVolumeForChannel(music, 0);
                break;
        }
    }

    // Save the current state
    public static void Save()
    {

        // single player options
        PlayerPrefs.SetString("stereo", effect3D.ToString());
        PlayerPrefs.SetString("audio", audioMode.ToString());

        foreach (Difficulty d in System.Enum.GetValues(typeof(Difficulty)))
        {
            // save overall experience
            string v1 = state[d].totalExperience.ToString() + sepCstr + state[d].constructSpeed.ToString();
            PlayerPrefs.SetString(d.ToString(), v1 + sepHash + Support.GetHash(v1 + d.ToString()));

            // save constructs
            string v3 = string.Empty;
            for (int i = 0; i < state[d].constructs.Count; i++)
            {
                v3 += state[d].constructs[i];
                if (i < state[d].constructs.Count - 1) v3 += sepCstr;
            }

            PlayerPrefs.SetString(d.ToString() + "_c", v3 + sepHash + Support.GetHash(v1 + d.ToString() + v3));

            // save levels
            foreach (string level in levels)
            {
                string v2;
                int stat = (int)state[d].stati[level];
                v2 = stat.ToString();
                PlayerPrefs.SetString(d.ToString() + level, v2 + sepHash + Support.GetHash(level + v1 + d.ToString() + v2));
            }
        }
    }

    // Load a saved state
    public static void Load()
    {

        effect3D = bool.Parse(PlayerPrefs.GetString("stereo", bool.FalseString));
        audioMode = (AudioMode)System.Enum.Parse(typeof(AudioMode), PlayerPrefs.GetString("audio", AudioMode.on.ToString()));
        ApplyAudio();

        state = new Dictionary<Difficulty, CampaignSettings>();

        foreach (Difficulty d in System.Enum.GetValues(typeof(Difficulty)))
        {
            // load saved data
            var ss = new CampaignSettings();
            state.Add(d, ss);

            // set ss to default settings and load the saved ones
            // total experience and speed
            string total = string.Empty;
            if (PlayerPrefs.HasKey(d.ToString()))
            {

                total = PlayerPrefs.GetString(d.ToString());
                string v1, v2;
                GetVals(total, out v1, out v2);

                if (v2 == Support.GetHash(v1 + d.ToString()))
                {
                    string[] args = v1.Split(sepCstr);
                    ss.totalExperience = float.Parse(args[0]);
                    ss.constructSpeed = (args.Length > 1) ? float.Parse(args[1]) : 0;
                }
                total = v1;
            }

            // constructs
            string constr = string.Empty;
            if (PlayerPrefs.HasKey(d.ToString() + "_c"))
            {

                constr = PlayerPrefs.GetString(d.ToString() + "_c");
                string v1, v2;
                GetVals(constr, out v1, out v2);

                if (v2 == Support.GetHash(total + d.ToString() + v1))
                {
                    constr = v1;
                }
                else
                {
                    constr = string.Empty;
                }

            }

            // constructs are stored in a comma seperated list
            string[] carr = constr.Split(sepCstr);
            ss.constructs = new List<string>();
            foreach (string cstr in carr)
            {
                if (cstr != string.Empty) ss.constructs.Add(cstr);
            }

            // levels
            foreach (string level in levels)
            {
                // a missing entry, or one whose hash does not match, keeps the default status
                LevelStatus status = (System.Array.IndexOf<string>(levels, level) == 0) ? LevelStatus.available : LevelStatus.locked;
                if (PlayerPrefs.HasKey(d.ToString() + level))
                {
                    string stat = PlayerPrefs.GetString(d.ToString() + level);
                    string v1, v2;
                    GetVals(stat, out v1, out v2);

                    if (v2 == Support.GetHash(level + total + d.ToString() + v1))
                    {
                        status = (LevelStatus)int.Parse(v1);
                    }
                }
                ss.stati.Add(level, status);
            }

        }
    }

    // Unlock levels
    public static bool UnlockLevel(Difficulty difficulty, string levelName)
    {
        bool ok = UnlockALevel(difficulty, levelName);

        Save();
        return ok;
    }

    // unlock a level
    static bool UnlockALevel(Difficulty difficulty, string levelName)
    {
        // make sure the state is loaded
        if (state == null) Load();

        if (state[difficulty].stati[levelName] == LevelStatus.locked)
        {
            state[difficulty].stati[levelName] = LevelStatus.available;
        }
        else
        {
            return false;
        }

        return true;
    }

  
    // get the next level
    public static string GetNextLevel(string current)
    {
        int i = System.Array.IndexOf<string>(levels, current);
        if (i == -1 || i >= levels.Length - 1) return null;
        return levels[i + 1];
    }

    // helper
    static void GetVals(string input, out string data, out string hash)
    {
        string[] v = input.Split(sepHash);
        data = v[0];
        hash = v[1];
    }

    // obtain the total experience state
    public static float GetTotalExperience()
    {
        // make sure the state is loaded
        if (state == null) Load();

        return state[difficulty].totalExperience - deductXP;
    }


    // deduct experience for collecting a construct orb missed earlier
    public static void DeductExperience(CharacterStats stats, float amount)
    {
        stats.experience -= amount;
        if (stats.experience < 0)
        {
            deductXP -= stats.experience;
            stats.experience = 0;
        }
    }





    // get the current difficulty level
    public static Difficulty GetDifficulty()
    {
        // make sure the state is loaded
        if (state == null) Load();

        return difficulty;
    }

    // get the construct speed state
    public static float GetConstructSpeed()
    {
        // make sure the state is loaded
        if (state == null) Load();

        return state[difficulty].constructSpeed + addSpeed;
    }

    // add to construct speed
    public static void AddConstructSpeed(float percent)
    {
        // make sure the state is loaded
        if (state == null) Load();

        float newspeed = Mathf.Clamp01(percent + state[difficulty].constructSpeed + addSpeed);
        addSpeed += newspeed - (state[difficulty].constructSpeed + addSpeed);
    }

    // get a level's status
    public static LevelStatus GetLevelStatus(string levelName)
    {
        // make sure the state is loaded
        if (state == null) Load();

        return state[difficulty].stati[levelName];
    }

    // get the current list of persisted constructs
    public static List<string> GetConstructs()
    {
        // make sure the state is loaded
        if (state == null) Load();

        if (constructs.Count < 1) return state[difficulty].constructs;

        return constructs;
    }

    // add a construct to the list of constructs
    public static void UnlockConstruct(string name)
    {
        // make sure the state is loaded
        if (state == null) Load();

        // only add constructs if not already there
        if (!state[difficulty].constructs.Contains(name) && !constructs.Contains(name))
        {
            List<string> temp = new List<string>(state[difficulty].constructs);
            foreach (string c in constructs)
            {
                if (!temp.Contains(c)) temp.Add(c);
            }
            temp.Add(name);
            constructs = temp;
        }
    }

    // mark a level as done
    public static void FinishLevel(string levelName, CharacterStats stats)
    {
        // make sure the state is loaded
        if (state == null) Load();

        // victory cnodition is set to true
        victory = true;
		
        // persist stats
        state[difficulty].totalExperience += stats.experience;
        state[difficulty].totalExperience -= deductXP;
        state[difficulty].constructSpeed += addSpeed;
        state[difficulty].constructs = GameSettings.GetConstructs();

        // mark status as finished
        state[difficulty].stati[levelName] = LevelStatus.finished;

        // submit the high score
        BelmeRen.instance.SubmitScore((int)stats.experience, System.Array.IndexOf<string>(levels, levelName), (int)difficulty, (int)state[difficulty].totalExperience);

        // unlock next level
        string next = GameSettings.GetNextLevel(levelName);
        if (next != null && !next.Contains("sidequest")) UnlockALevel(difficulty, next);

        if (levelName == "Planet_1")
        {
            // unlock the side quests
            unlockedBonus = UnlockALevel(difficulty, "sidequest_obstacle");
            UnlockALevel(difficulty, "sidequest_ringrace");
        }


        // save it
        Save();

        // stats are done
        stats.experience = 0;

    }

    // commit high score on death
    public static void SubmitDeath(CharacterStats stats)
    {
        BelmeRen.instance.SubmitScore((int)stats.experience, System.Array.IndexOf<string>(levels, Application.loadedLevelName), (int)difficulty, (int)state[difficulty].totalExperience);
    }

    // submit a null score
    public static Coroutine CommitNull()
    {
        return BelmeRen.instance.SubmitScore(1, System.Array.IndexOf<string>(levels, Application.loadedLevelName), (int)difficulty, 0);
    }
    // game is lost
    public static void Lose()
    {
        defeat = true;
    }

    // Difficulty-based modifyers

    // hitpoint modifyer
    public static float GetHitpointModifier()
    {
        float factor = 1;
        switch (difficulty)
        {
            case Difficulty.Easy: factor = 0.6f; break;
            case Difficulty.Normal: factor = 1; break;
            case Difficulty.Hard: factor = 2; break;
        }
        return factor;
    }

    // experience bonus
    public static float GetExperienceModifier()
    {
        float factor = 1;
        switch (difficulty)
        {
            case Difficulty.Easy: factor = 0.67f; break;
            case Difficulty.Normal: factor = 1f; break;
            case Difficulty.Hard: factor = 1.67f; break;
        }
        return factor;
    }

    // enemy damage
    public static float GetDamageModifier()
    {
        float factor = 1;
        switch (difficulty)
        {
            case Difficulty.Easy: factor = 0.6f; break;
            case Difficulty.Normal: factor = 0.9f; break;
            case Difficulty.Hard: factor = 1.2f; break;
        }
        return factor;
    }

    // enemy movespeed
    public static float GetMovespeedModifier()
    {
        float factor = 1;
        switch (difficulty)
        {
            case Difficulty.Easy: factor = 0.8f; break;
            case Difficulty.Normal: factor = 1.15f; break;
            case Difficulty.Hard: factor = 1.3f; break;
        }
        return factor;
    }

    // enemy count
    public static float GetSpaceMissionEnemyCountModifier()
    {
        float factor = 1;
        switch (difficulty)
        {
            case Difficulty.Easy: factor = 0.3333f; break;
            case Difficulty.Normal: factor = 0.5f; break;
            case Difficulty.Hard: factor = 1; break;
        }
        return factor;
    }

    // orb appearance frequency
    public static float GetSpaceMissionOrbFrequencyModifier()
    {
        float factor = 1;
        switch (difficulty)
        {
            case Difficulty.Easy: factor = 2; break;
            case Difficulty.Normal: factor = 1.7f; break;
            case Difficulty.Hard: factor = 1.4f; break;
        }
        return factor;
    }

    // Handling options

    // handle difficulty option
    public static void ToggleDifficulty()
    {
        difficulty = (Difficulty)difficulty.CycleEnum(1);
        Save();
    }

    // handle 3D option
    public static void ToggleEffect3D()
    {
        GameSettings.effect3D = !GameSettings.effect3D;
        Save();
    }

    // handle audio option
    public static void ToggleAudio()
    {
        GameSettings.audioMode = (AudioMode)audioMode.CycleEnum(1);
        Save();
        ApplyAudio();
    }


    // translator
    static Translator _trans = null;
    static Translator translator
    {
        get
        {
            if (_trans == null)
            {
                _trans = Languages.GetTranslator("interface");
            }
            return _trans;
        }
    }

    // value getters for translation

    public static string ValueAudio()
    {
        return translator.Translate(audioMode.ToString());
    }

    public static string ValueDifficulty()
    {
        return translator.Translate(difficulty.ToString());
    }

    public static string Value3DEffect()
    {
        return translator.Translate(effect3D.ToString().ToUpper());
    }
}
