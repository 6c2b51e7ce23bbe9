// The game's opening scenes, composed in code as their scene files would hold them: the boot scene
// (build index 0) that loads the translations, and interface_main (index 1), the main menu.
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Each scene is registered under its name together with the method that composes its objects.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("boot", Boot);
        Engine.AddScene("interface_main", MainMenu);
    }

    /// <summary>
    /// Only the Languages object is made here. The font is created in code with just a name, and
    /// LoadLanguages is given the three translation topics to load.
    /// </summary>
    public static void Boot()
    {
        GameObject go = new GameObject("Languages");
        go.AddComponent<Languages>().defaultFont = new Font { name = "GameFont" };
        go.AddComponent<LoadLanguages>().topics = new[] { "interface", "localization", "pausemenu" };
    }

    /// <summary>
    /// Adds the component T to the very object that Element2D builds, so a button always sits
    /// beside its Element2D. The level loop relies on this when it reads that Element2D back with
    /// GetComponent.
    /// </summary>
    static T Element<T>(Transform parent, string identifier, Rect rect, string text) where T : Component
    {
        return Element2D(parent, identifier, rect, text).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Rects are given against a 1024 by 768 reference screen. For example, the continue button at
    /// x 412 with width 200 has its middle at 512, half of 1024, so it sits centred.
    /// </summary>
    public static Element2D Element2D(Transform parent, string identifier, Rect rect, string text)
    {
        GameObject go = new GameObject(identifier);
        go.tag = "Element2D";
        go.transform.parent = parent;
        Element2D e = go.AddComponent<Element2D>();
        e.identifier = identifier;
        e.rect = rect;
        e.content.text = text;
        e.screenWidth = 1024;
        e.screenHeight = 768;
        return e;
    }

    /// <summary>
    /// Wraps a single method name on one object. The option toggles use it with the GameSettings
    /// object and the method names from the options table.
    /// </summary>
    static InterfaceCallback Callback(MonoBehaviour obj, string method)
    {
        return new InterfaceCallback { obj = obj, methodList = new[] { method } };
    }

    /// <summary>
    /// The background texture takes the style's name, so each style can be told apart by its
    /// texture.
    /// </summary>
    static GUIStyle Style(string name)
    {
        GUIStyle style = new GUIStyle { name = name };
        style.normal.background = new Texture2D(64, 32) { name = name };
        return style;
    }

    /// <summary>The main menu: a button for each level, the option toggles, and the loading screen.</summary>
    public static void MainMenu()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();

        new GameObject("Master2D") { tag = "Master2D" }.AddComponent<Master2D>();
        GameSettings settings = new GameObject("GameSettings").AddComponent<GameSettings>();
        new GameObject("Fader").AddComponent<Fader>();
        GameObject music = new GameObject("Music") { tag = "Music" };
        music.AddComponent<MenuMusic>().menumusic = "menumusic";
        music.AddComponent<PlayMusic>();
        Info info = new GameObject("Info").AddComponent<Info>();
        info.infoIndexes = new[] { "ExperienceCollected" };

        // The loading screen a level button opens; its continue button loads the level.
        GameObject loading = new GameObject("Loading Screen");
        // The continue button is meant to load the level rather than act on its own, hence
        // doNothing; Space presses it. The back button returns to the previous screen with a fade,
        // and Escape presses it.
        InterfaceScreenLoadScene loadScreen = loading.AddComponent<InterfaceScreenLoadScene>();
        InterfaceButton continueButton = Element<InterfaceButton>(loading.transform, "LOADING_CONTINUE", new Rect(412, 600, 200, 60), "");
        continueButton.labelID = "Next";
        continueButton.key = KeyCode.Space;
        continueButton.doNothing = true;
        loadScreen.continueButton = continueButton;
        InterfaceButton back = Element<InterfaceButton>(loading.transform, "LOADING_BACK", new Rect(50, 600, 200, 60), "");
        back.labelID = "Previous";
        back.previousScreen = true;
        back.key = KeyCode.Escape;
        back.transition = Interface.Transition.Fade;

        // The start screen: the level buttons with their captions, then the options.
        GameObject menu = new GameObject("Main Menu");
        InterfaceScreen start = menu.AddComponent<InterfaceScreen>();
        InterfaceAutoElements captions = menu.AddComponent<InterfaceAutoElements>();
        start.autoElements = new[] { captions };
        // The grid has one row per level plus a final row for the option toggles. With three
        // levels, rows 0 to 2 hold the level buttons and row 3 holds the toggles.
        InterfaceKeyGrid grid = menu.AddComponent<InterfaceKeyGrid>();
        string[] levels = GameSettings.levels;
        grid.rows = new ElementRow[levels.Length + 1];
        for (int i = 0; i < levels.Length; i++)
        {
            // Buttons are 60 high and placed 70 apart, leaving a gap of 10 between them. The third
            // level (i = 2) starts at y 200.
            GLInterfaceSceneLoadButton b = Element<GLInterfaceSceneLoadButton>(menu.transform, "LEVEL_" + i, new Rect(100, 60 + i * 70, 300, 60), levels[i]);
            b.sceneDetail = new InterfaceSceneDetail { scene = levels[i], nameTextID = levels[i], descriptionTextID = levels[i] };
            b.loadingScreen = loadScreen;
            b.lockBadge = new Texture2D(16, 16) { name = "lock" };
            b.checkBadge = new Texture2D(16, 16) { name = "check" };
            // The badge starts 10 to the right of the button's right edge at 400. Its y of 75 +
            // i*70 puts the 30-high badge 15 below the button's top, centring it on the 60-high
            // button.
            b.badgeElement = Element2D(menu.transform, "LEVEL_" + i + "_BADGE", new Rect(410, 75 + i * 70, 30, 30), "");
            // The caption is attached to the button's own Element2D and handed back to the button,
            // so the button can drive its text.
            AutoElement caption = captions.CreateAndAdd(b.GetComponent<Element2D>(), AutoElement.Type.Text);
            caption.highlightContent = new GUIContent();
            caption.disabledContent = new GUIContent();
            b.AutoElement = caption;
            grid.rows[i] = new ElementRow { elements = new InterfaceElement[] { b } };
        }
        // Each row holds the element identifier, the label text ID, the GameSettings method that
        // flips the option, and the method that reads its value.
        string[][] options = {
            new[] { "OPTION_DIFFICULTY", "Difficulty", "ToggleDifficulty", "ValueDifficulty" },
            new[] { "OPTION_AUDIO", "Sound", "ToggleAudio", "ValueAudio" },
            new[] { "OPTION_3D", "3D", "ToggleEffect3D", "Value3DEffect" },
        };
        InterfaceElement[] toggles = new InterfaceElement[options.Length];
        for (int i = 0; i < options.Length; i++)
        {
            // Toggles sit at x 500, 670 and 840, each 160 wide, so the last one ends at 1000,
            // inside the 1024 width.
            InterfaceToggleButton t = Element<InterfaceToggleButton>(menu.transform, options[i][0], new Rect(500 + i * 170, 620, 160, 60), "");
            t.labelID = options[i][1];
            t.actionCallback = Callback(settings, options[i][2]);
            t.valueCallback = Callback(settings, options[i][3]);
            toggles[i] = t;
        }
        // All toggles share the final row, so they can be reached side by side.
        grid.rows[levels.Length] = new ElementRow { elements = toggles };
        // Focus starts on the first level button. With no levels, row 0 is the toggle row, so
        // focus starts on the difficulty toggle.
        grid.defaultFocusElement = grid.rows[0].elements[0];

        GameObject ui = new GameObject("Interface");
        GLInterface iface = ui.AddComponent<GLInterface>();
        iface.startScreen = start;
        iface.info = info;
        iface.translatorSubjects = new[] { "interface" };
        iface.sounds.click = "click";
        iface.sounds.close = "close";
        iface.sounds.back = "back";
        iface.sounds.moveFocus = "movefocus";
        iface.styles.text = Style("text");
        iface.styles.title = Style("title");
        iface.styles.button = Style("button");
        iface.styles.buttonDisabled = Style("buttonDisabled");
        iface.styles.buttonPretendPressed = Style("buttonPretendPressed");
        iface.styles.textures.buttonFocusHighlight = new Texture2D(64, 32) { name = "buttonFocusHighlight" };
        iface.styles.textures.rectangleFocus = new Texture2D(72, 40) { name = "rectangleFocus" };
        iface.styles.textures.rectangleFocusCenterReference = new Texture2D(64, 32) { name = "rectangleFocusCenterReference" };

        // The loader is handed the interface and the same loading screen the level buttons open.
        StartLevelLoader loader = new GameObject("StartLevelLoader").AddComponent<StartLevelLoader>();
        loader.iface = iface;
        loader.victory = loadScreen;
    }
}
