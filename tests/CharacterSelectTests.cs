// Character select, then the chosen hero in a level.
using UnityEngine;
using Xunit;

public class CharacterSelectTests
{
    /// <summary>
    /// Each element is tagged "Element2D" and carries an identifier and a rect. Host.Center finds
    /// it by identifier: CHAR_BUTTON_0 at (200, 550, 200, 60) is centred on (300, 580).
    /// </summary>
    static void Element(string id, Rect rect)
    {
        GameObject go = new GameObject(id) { tag = "Element2D" };
        Element2D e = go.AddComponent<Element2D>();
        e.identifier = id;
        e.rect = rect;
    }

    static void SelectScene()
    {
        new GameObject("Master2D") { tag = "Master2D" }.AddComponent<Master2D>();
        GameObject music = new GameObject("Music") { tag = "Music" };
        music.AddComponent<MenuMusic>().menumusic = "menumusic";
        Element("LOGO_SCREEN", new Rect(0, 0, 1024, 768));
        CharacterSelectionScreen screen = new GameObject("Select").AddComponent<CharacterSelectionScreen>();
        screen.title = new GameObject("Title").AddComponent<GUIText>();
        screen.logo = new Texture2D(512, 256) { name = "logo" };
        screen.background = new Texture2D(8, 8);
        string[] heroes = { "hal", "kilowog" };
        screen.chars = new CharacterSelectionScreen.CharSelect[2];
        for (int i = 0; i < 2; i++)
        {
            // Each hero's column is shifted 450 to the right, so CHAR_1 starts at x 550.
            Element("CHAR_" + i, new Rect(100 + 450 * i, 100, 400, 400));
            Element("CHAR_BUTTON_" + i, new Rect(200 + 450 * i, 550, 200, 60));
            Element("CHAR_TITLE_" + i, new Rect(100 + 450 * i, 50, 400, 40));
            // selects is cast from the index, and the click below shows that 0 gives hal. This
            // matches the order of the heroes array.
            screen.chars[i] = new CharacterSelectionScreen.CharSelect
            {
                portrait = new Texture2D(8, 8), element = "CHAR_" + i, button = "CHAR_BUTTON_" + i, title = "CHAR_TITLE_" + i,
                titleTextID = heroes[i], selects = (CharacterSelectionScreen.Character)i
            };
        }
    }

    /// <summary>
    /// A Player-tagged prefab asset with a model child. The spawner clones it, which is why the
    /// name gets the "(Clone)" suffix.
    /// </summary>
    static GameObject Hero(string name)
    {
        return Engine.Asset(() =>
        {
            GameObject go = new GameObject(name) { tag = "Player" };
            new GameObject(name + " model").transform.parent = go.transform;
            return go;
        });
    }

    [Fact]
    public void TheLogoThenTheHeroesAndTheChosenOneIsSpawnedInALevel()
    {
        Host.Reset("", false);
        // firstTime set to true makes the logo show before the heroes.
        Host.SetStatic(typeof(CharacterSelectionScreen), "firstTime", true);
        // current starts as kilowog, so the check after the click proves that the click chose hal.
        CharacterSelectionScreen.current = CharacterSelectionScreen.Character.kilowog;
        BootTests.AddBootScene("localization");
        Engine.AddScene("interface_character_select", SelectScene);
        Engine.AddScene("interface_main", () => new GameObject("Menu"));
        Engine.AddScene("Planet_1", () =>
        {
            Transform start = new GameObject("Start").transform;
            start.position = new Vector3(5, 0, 5);
            CharacterSpawner spawner = new GameObject("Spawner").AddComponent<CharacterSpawner>();
            spawner.startPos = start;
            spawner.spawns.Add(new CharacterSpawner.CharacterSpawn { character = CharacterSelectionScreen.Character.hal, prefab = Hero("Hal") });
            spawner.spawns.Add(new CharacterSpawner.CharacterSpawn { character = CharacterSelectionScreen.Character.kilowog, prefab = Hero("Kilowog") });
            ModelSelector models = new GameObject("Models").AddComponent<ModelSelector>();
            foreach (string m in new[] { "hal", "kilowog" })
            {
                GameObject graphic = new GameObject(m + " graphic");
                graphic.AddComponent<MeshRenderer>();
                models.selected.Add(new ModelSelector.Selected { graphic = graphic, character = m == "hal" ? CharacterSelectionScreen.Character.hal : CharacterSelectionScreen.Character.kilowog });
            }
        });
        Engine.LoadScene(0);
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "interface_character_select", 100));

        Engine.Run(30);
        // After 30 frames the logo has been drawn but "Choose" has not. It appears within 200 more
        // frames.
        Assert.Contains(GUI.drawn, d => d.image != null && d.image.name == "logo");
        Assert.DoesNotContain(GUI.drawn, d => d.text == "Choose");
        Assert.True(Engine.RunUntil(() => Host.Drawn("Choose") != null, 200));
        Assert.NotNull(Host.Drawn("hal"));

        Host.Click(Host.Center("CHAR_BUTTON_0"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "interface_main", 10));
        Assert.Equal(CharacterSelectionScreen.Character.hal, CharacterSelectionScreen.current);

        Application.LoadLevel("Planet_1");
        Engine.Step();
        GameObject player = GameObject.FindWithTag("Player");
        // The spawner picks the Hal prefab for hal and places the clone at the start position (5,
        // 0, 5).
        Assert.Equal("Hal(Clone)", player.name);
        Assert.Equal(new Vector3(5, 0, 5), player.transform.position);
        // Of the model graphics, only hal's renderer stays enabled.
        Assert.True(GameObject.Find("hal graphic").renderer.enabled);
        Assert.False(GameObject.Find("kilowog graphic").renderer.enabled);
        Host.NoExceptions();
    }
}
