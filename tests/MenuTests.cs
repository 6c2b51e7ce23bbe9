// Menu screens, options, character select, mission select and loading, campaign progress.
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static AudioSource Playing(string clip)
    {
        // Returns any AudioSource that is playing a clip of that name, or null if none is. Because
        // s.clip.name is read on each source, every source found needs a clip.
        return ((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource))).FirstOrDefault(s => s.clip.name == clip && s.isPlaying);
    }

    [Fact]
    public void MenuScreensSwitchByKeysAndClicksWithAFadeAndASound()
    {
        GLInterface iface = Host.OpenMainMenu();
        Assert.Equal("Main Menu", iface.Screen.name);
        InterfaceKeyGrid grid = iface.Screen.GetComponent<InterfaceKeyGrid>();

        // Two Down presses put the focus on LEVEL_1 and play the movefocus sound.
        Host.Press(KeyCode.DownArrow);
        Host.Press(KeyCode.DownArrow);
        Assert.Equal("LEVEL_1", grid.CurrentElement.name);
        Assert.NotNull(Playing("movefocus"));
        Host.PressButton("Jump");
        Assert.Equal("Loading Screen", iface.Screen.name);
        Assert.Equal("Planet_1", iface.Screen.Detail.scene);

        // Escape leaves the loading screen, and the return to Main Menu may take up to 30 frames.
        Host.Press(KeyCode.Escape);
        Assert.True(Engine.RunUntil(() => iface.Screen.name == "Main Menu", 30));

        // Thirty idle frames pass before the click. The click then draws the fader's black image
        // with an alpha above 0 and plays the click sound.
        Engine.Run(30);
        Host.Click(Host.Center("LEVEL_0"));
        Assert.Equal("Loading Screen", iface.Screen.name);
        Assert.Equal("Space_1", iface.Screen.Detail.scene);
        Assert.Contains(GUI.drawn, d => d.image == Fader.black && d.color.a > 0);
        Assert.NotNull(Playing("click"));
        Host.NoExceptions();
    }

    [Fact]
    public void OptionTogglesCycleShowAndSaveTheSettings()
    {
        Host.OpenMainMenu();
        AudioSource music = Playing("menumusic");
        Assert.NotNull(music);
        Assert.NotNull(Host.Drawn("Sound\nOn"));

        // Each click on OPTION_AUDIO moves one step through On, Off and Effects only. Off stores
        // "off" and silences both the music and the sfx channel; Effects only restores the sfx
        // channel to 1 while the music stays at 0.
        Host.Click(Host.Center("OPTION_AUDIO"));
        Engine.Step();
        Assert.NotNull(Host.Drawn("Sound\nOff"));
        Assert.Equal("off", PlayerPrefs.GetString("audio"));
        Assert.Equal(0, music.volume);
        Assert.Equal(0, Channels.GetChannel("sfx").masterVolume);

        Host.Click(Host.Center("OPTION_AUDIO"));
        Engine.Step();
        Assert.NotNull(Host.Drawn("Sound\nEffects only"));
        Assert.Equal(0, music.volume);
        Assert.Equal(1, Channels.GetChannel("sfx").masterVolume);
        Assert.Equal(1, Playing("click").volume);

        Host.Click(Host.Center("OPTION_DIFFICULTY"));
        Engine.Step();
        Assert.Equal(GameSettings.Difficulty.Hard, GameSettings.difficulty);
        Assert.NotNull(Host.Drawn("Difficulty\nHard"));

        Host.Click(Host.Center("OPTION_3D"));
        Engine.Step();
        Assert.True(GameSettings.effect3D);
        // The 3D setting is stored as the bool's text, "True".
        Assert.Equal("True", PlayerPrefs.GetString("stereo"));
        Assert.NotNull(Host.Drawn("3D\nOn"));
        Host.NoExceptions();
    }

    [Fact]
    public void LockedLevelsAreDisabledAndContinueLoadsTheChosenLevel()
    {
        GLInterface iface = Host.OpenMainMenu("", "Space_1");
        Engine.AddScene("Space_1", () => new GameObject("Space level"));
        Engine.Run(2);
        // Planet_1 starts locked here: its button shows the lock image, and a click on it leaves
        // the main menu in place.
        Assert.Equal(LevelStatus.locked, GameSettings.GetLevelStatus("Planet_1"));
        Assert.Contains(GUI.drawn, d => d.image != null && d.image.name == "lock");
        Host.Click(Host.Center("LEVEL_1"));
        Assert.Equal("Main Menu", iface.Screen.name);

        Host.Click(Host.Center("LEVEL_0"));
        Assert.Equal("Loading Screen", iface.Screen.name);
        Engine.Run(5);
        // Continue on the loading screen must load Space_1 within 100 frames, and the scene
        // registered above for it makes the "Space level" object.
        Host.Click(Host.Center("LOADING_CONTINUE"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Space_1", 100));
        Assert.NotNull(GameObject.Find("Space level"));
        Host.NoExceptions();
    }

    [Fact]
    public void AfterAVictoryTheNextLevelsLoadingScreenOpens()
    {
        GLInterface iface = Host.OpenMainMenu();
        StartLevelLoader.loadLevel = GameSettings.GetNextLevel("Space_1");
        Application.LoadLevel("interface_main");
        Engine.Run(3);
        // After LoadLevel, the GLInterface is looked up again instead of reusing the earlier
        // reference.
        iface = (GLInterface)Object.FindObjectOfType(typeof(GLInterface));
        Assert.Equal("Loading Screen", iface.Screen.name);
        Assert.Equal("Planet_1", iface.Screen.Detail.scene);

        // After the last level there is no next one: the main menu opens as usual.
        StartLevelLoader.loadLevel = GameSettings.GetNextLevel(GameSettings.levels[GameSettings.levels.Length - 1]);
        Application.LoadLevel("interface_main");
        Engine.Run(3);
        iface = (GLInterface)Object.FindObjectOfType(typeof(GLInterface));
        Assert.Equal("Main Menu", iface.Screen.name);
        Host.NoExceptions();
    }

    [Fact]
    public void AFocusChangeWhileAButtonActsDoesNotStopTheButton()
    {
        GLInterface iface = Host.OpenMainMenu();
        InterfaceScreen menu = iface.Screen;
        iface.SetScreen(GameObject.Find("Loading Screen").GetComponent<InterfaceScreen>(), Interface.Transition.Instant);
        InterfaceButton back = GameObject.Find("LOADING_BACK").GetComponent<InterfaceButton>();
        Engine.Step();

        // Escape starts the back button's action; the key grid moves the focus onto it while it waits.
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step();
        Input.SetKey(KeyCode.Escape, false);
        back.SetFocus(true, false);
        Assert.True(Engine.RunUntil(() => iface.Screen == menu, 20));
        Assert.False((bool)Host.Get(back, "ignoreInput"));
    }
}
