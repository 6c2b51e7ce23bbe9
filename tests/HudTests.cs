// HUD and texts.
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests
{
    /// <summary>
    /// Finds the scroll view drawn at an element's top-left corner; the HUD bars are drawn this
    /// way, and their width shows how full they are.
    /// </summary>
    static GUIDrawn Bar(string element)
    {
        Rect r = Master2D.Rectangle(element);
        return GUI.drawn.FirstOrDefault(d => d.kind == "ScrollView" && d.rect.x == r.x && d.rect.y == r.y);
    }

    [Fact]
    public void TheHudAndTheTextsShowWhatTheGameTellsThem()
    {
        Host.Reset();
        GameSettings.Reset();
        GameObject hero = null;
        GUIText missionText = null;
        Engine.Compose(() =>
        {
            NavigationMesh mesh;
            hero = Levels.Planet(out mesh);
            // Stacked in a column so the StoryPopup can find its pages and prompt by name.
            Host.Elements("INTRO_STORY_TEXT", "INTRO_STORY_TEXT_STORY", "INTRO_STORY_TEXT_HELP", "INTRO_STORY_PRESS_SPACE");
            GameObject.Find("INTRO_STORY_TEXT_STORY").GetComponent<Element2D>().content.text = "StoryPage";
            GameObject.Find("INTRO_STORY_TEXT_HELP").GetComponent<Element2D>().content.text = "HelpPage";
            new GameObject("Story").AddComponent<StoryPopup>();
            missionText = new GameObject("Mission Text").AddComponent<GUIText>();
            SimpleMissionText mission = new GameObject("Mission").AddComponent<SimpleMissionText>();
            mission.entry = "MissionCompleted";
            mission.missionText = missionText;
            mission.duration = 2;
        });
        Engine.Run(3);
        CharacterStats stats = hero.GetComponent<CharacterStats>();

        // The story pages come first and hold the game until a key moves past the last one.
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Host.Drawn("StoryPage"));
        Assert.NotNull(Host.Drawn("Press space"));
        // Each Space press moves to the next page; after the last one, an extra frame lets the
        // time scale return to 1.
        Host.Press(KeyCode.Space);
        Assert.NotNull(Host.Drawn("HelpPage"));
        Host.Press(KeyCode.Space);
        Engine.Step();
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Host.Drawn("Press space"));

        // Energy, orbs and the construct slot.
        stats.energy = 40;
        Engine.Step();
        // The factor 0.4 means 40 energy out of a maximum of 100, so the bar is 40 percent of its
        // element's width.
        Assert.Equal(Master2D.Rectangle("ENERGY BAR").width * 0.4f, Bar("ENERGY BAR").rect.width, 2);
        stats.AddOrb();
        Engine.Step();
        // The orb bar scales the same way, by orbPercentage after one orb is added.
        Assert.Equal(Master2D.Rectangle("MAPCOORDS_BAR").width * stats.orbPercentage, Bar("MAPCOORDS_BAR").rect.width, 2);
        Host.NoExceptions();
        Assert.Contains(GUI.drawn, d => d.image != null && d.image.name == "ConstructPlasma");
        Assert.Contains(GUI.drawn, d => d.image != null && d.image.name == "mugshot");
        // The entry MissionCompleted is shown as its text "Mission completed".
        Assert.Equal("Mission completed", missionText.text);
        Engine.Run(8);
        // The text is close to fully visible after 8 frames and has almost faded out 75 frames
        // later.
        Assert.True(missionText.material.color.a > 0.9f);
        Engine.Run(75);
        Assert.True(missionText.material.color.a < 0.1f);

        // Warnings, intro texts and popups.
        HUD.instance.CooldownWarning("Overheated");
        Engine.Run(5);
        Assert.NotNull(Host.Drawn("Overheated"));
        HUD.instance.SetIntroText("Find the core", 1, 0.2f);
        Engine.Run(10);
        GUIText intro = GameObject.FindWithTag("IntroText").GetComponent<GUIText>();
        Assert.Equal("Find the core", intro.text);
        Popup.Pop("Welcome", 0.1f, 0.5f);
        Engine.Run(5);
        Host.NoExceptions();
        Assert.NotNull(Host.Drawn("Welcome"));
        Engine.Run(30);
        // Thirty frames after showing, the popup is no longer visible.
        Assert.False(Popup.Visible);
        // With no popup in the scene, the first Pop makes one on the main camera, and it shows.
        Object.Destroy(Object.FindObjectOfType(typeof(Popup)));
        // The step lets the destroy take effect before Pop looks for a popup in the scene.
        Engine.Step();
        Popup.Pop("Careful", 0.1f, 0.5f);
        Engine.Run(5);
        Assert.NotNull(Host.Drawn("Careful"));
        Host.NoExceptions();
    }
}
