// The pause menu.
using UnityEngine;
using Xunit;

public class PauseTests
{
    /// <summary>
    /// Builds a level that can pause: master elements for the pause and help buttons, a main camera
    /// with a color correction effect, a help screen and an interface; the effect and its starting
    /// ramp are handed back so tests can check the ramp swap and restore.
    /// </summary>
    static PauseScreen PausableLevel(out ColorCorrectionEffect effect, out Texture normalRamp)
    {
        PauseScreen pause = null;
        ColorCorrectionEffect cc = null;
        // Kept as the starting ramp, so resuming can be checked to restore this very object.
        Texture ramp = new Texture2D(256, 4) { name = "normal ramp" };
        Engine.Compose(() =>
        {
            Host.Master();
            Host.Elements("PAUSE_SCREEN", "PAUSE_TITLE", "PAUSE_RESUME", "PAUSE_RESUME_SEL", "PAUSE_HELP", "PAUSE_HELP_SEL",
                "PAUSE_MAINMENU", "PAUSE_MAINMENU_SEL", "PAUSE_AUDIO", "PAUSE_AUDIO_SEL", "HELP_BACK");
            GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<AudioListener>();
            cc = camera.AddComponent<ColorCorrectionEffect>();
            cc.textureRamp = ramp;
            GameObject help = new GameObject("Help");
            InterfaceScreen helpScreen = help.AddComponent<InterfaceScreen>();
            GameObject back = GameObject.Find("HELP_BACK");
            back.transform.parent = help.transform;
            // Escape presses the help screen's back button, the way out of help used below.
            back.AddComponent<InterfaceButton>().key = KeyCode.Escape;
            GLInterface iface = new GameObject("Interface").AddComponent<GLInterface>();
            iface.styles.button = new GUIStyle();
            iface.styles.button.normal.background = new Texture2D(8, 8);
            iface.styles.textures.buttonFocusHighlight = new Texture2D(8, 8);
            pause = new GameObject("Pause").AddComponent<PauseScreen>();
            pause.colorCorrectionEffect = cc;
            // Named so an assertion can tell the pause ramp is the active one.
            pause.pauseRamp = new Texture2D(256, 4) { name = "pause ramp" };
            pause.iface = iface;
            pause.help = helpScreen;
            pause.sounds.click = "click";
            pause.sounds.moveFocus = "movefocus";
        });
        // One step lets the new components start.
        Engine.Step();
        effect = cc;
        normalRamp = ramp;
        return pause;
    }

    [Fact]
    public void PauseFreezesTimeAndEachButtonDoesWhatItSays()
    {
        Host.Reset();
        GameSettings.Load();
        Engine.AddScene("Planet_1", () => { });
        Engine.AddScene("interface_main", () => new GameObject("Menu"));
        Engine.LoadScene(0);
        ColorCorrectionEffect effect;
        Texture normalRamp;
        PauseScreen pause = PausableLevel(out effect, out normalRamp);

        Host.PressButton("Pause");
        Assert.True(pause.paused);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("pause ramp", effect.textureRamp.name);
        float frozen = Time.time;
        Engine.Run(5);
        // With timeScale at 0, five steps leave Time.time unchanged.
        Assert.Equal(frozen, Time.time);
        foreach (string text in new[] { "Paused", "Resume", "Help", "Main menu", "Audio: On" })
            Assert.Contains(GUI.drawn, d => d.text == text);

        // The arrows move over the four buttons; Jump presses the one in focus (here Audio).
        Host.Press(KeyCode.DownArrow);
        // From Resume, three downs pass Help and Main menu to reach Audio, the fourth button.
        Host.Press(KeyCode.DownArrow);
        Host.Press(KeyCode.DownArrow);
        Host.PressButton("Jump");
        Assert.Equal(AudioMode.off, GameSettings.audioMode);
        Assert.Contains(GUI.drawn, d => d.text == "Audio: Off");

        Host.Click(Host.Center("PAUSE_HELP_SEL"));
        Assert.Equal("Help", pause.iface.Screen.name);
        // While help is open the pause buttons are not drawn.
        Assert.DoesNotContain(GUI.drawn, d => d.text == "Resume");
        Host.Press(KeyCode.Escape);
        // Up to 20 steps for help to close and the pause menu to draw again.
        Assert.True(Engine.RunUntil(() => pause.iface.Screen == null && GUI.drawn.Exists(d => d.text == "Resume"), 20));

        Host.Click(Host.Center("PAUSE_RESUME_SEL"));
        Assert.False(pause.paused);
        Assert.Equal(1, Time.timeScale);
        Assert.Same(normalRamp, effect.textureRamp);

        Host.PressButton("Pause");
        Host.Click(Host.Center("PAUSE_MAINMENU_SEL"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "interface_main", 60));
        // Leaving for the main menu also brings time back to normal speed.
        Assert.Equal(1, Time.timeScale);
        Host.NoExceptions();
    }
}
