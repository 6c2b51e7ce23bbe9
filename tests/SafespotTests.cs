// The safespot shop.
using UnityEngine;
using Xunit;

public class SafespotTests
{
    /// <summary>
    /// Makes a 32 by 32 texture carrying only a name, so drawn images can be found by that name
    /// later, as with "unavailable".
    /// </summary>
    static Texture2D Tex(string name) { return new Texture2D(32, 32) { name = name }; }

    static SafespotMenu Shop()
    {
        // Creates the named 2D elements the shop draws into. The constructs table is made
        // separately as a 3 by 3 grid, with UpdateArrays called after rows and columns are set.
        Host.Elements("SAFESPOT_AREA", "SAFESPOT_CLOSE_BUTTON", "SAFESPOT_EXPERIENCE_POINTS", "SAFESPOT_NEXT_BUTTON", "SAFESPOT_PAGE_INDICATORS",
            "SAFESPOT_PREV_BUTTON", "SAFESPOT_TAB_AREA", "SAFESPOT_TITLE", "TAB_CONSTRUCTS", "TAB_RING",
            "CONSTRUCTS_CONFIRM_CONTENT", "CONSTRUCTS_CONFIRM_ICON", "CONSTRUCTS_CONFIRM_NO", "CONSTRUCTS_CONFIRM_YES",
            "RING_CREATE_BAR", "RING_CREATE_BUTTON", "RING_CREATE_CAPTION", "RING_CREATE_DESCRIPTION", "RING_CREATE_HIGHLIGHT", "RING_CREATE_STATUS",
            "RING_IMAGE", "RING_SPEEDUP_BAR", "RING_SPEEDUP_BUTTON", "RING_SPEEDUP_CAPTION", "RING_SPEEDUP_DESCRIPTION", "RING_SPEEDUP_HIGHLIGHT", "RING_SPEEDUP_STATUS");
        Element2D table = Scenes.Element2D(null, "CONSTRUCTS_TABLE", new Rect(500, 100, 400, 300), "");
        table.tableSettings.rows = 3;
        table.tableSettings.columns = 3;
        table.tableSettings.UpdateArrays();
        // The constructs page reads AvailableConstructs from the object named "Constructs". That
        // object must exist before GetComponent is called, which is why Shop runs after
        // Levels.Planet.
        SafespotMenu menu = new GameObject("Safespot Menu").AddComponent<SafespotMenu>();
        ConstructMenu constructs = new GameObject("Constructs Page").AddComponent<ConstructMenu>();
        constructs.constructs = GameObject.Find("Constructs").GetComponent<AvailableConstructs>();
        constructs.highlightNormalTex = Tex("highlight");
        constructs.unavailableIcon = Tex("unavailable");
        constructs.ownedIcon = Tex("owned");
        ChargeRing ring = new GameObject("Ring Page").AddComponent<ChargeRing>();
        ring.selection = Tex("selection");
        // The tab order is constructs first, then ring energy; the Switch presses later move
        // between these two pages.
        menu.tabPages = new[]
        {
            new TabSetup { pageObject = constructs, textArea = GameObject.Find("TAB_CONSTRUCTS").GetComponent<Element2D>(), textID = "Constructs", areaTexture = Tex("area"), selectionTexture = Tex("sel") },
            new TabSetup { pageObject = ring, textArea = GameObject.Find("TAB_RING").GetComponent<Element2D>(), textID = "RingEnergy", areaTexture = Tex("area"), selectionTexture = Tex("sel") },
        };
        menu.sounds.click = "click";
        menu.sounds.close = "close";
        menu.pageIndicatorOn = Tex("on");
        menu.pageIndicatorOff = Tex("off");
        return menu;
    }

    [Fact]
    public void EnteringSavesTheRespawnPointAndXPBuysConstructsAndRingEnergy()
    {
        Host.Reset();
        GameSettings.Reset();
        Engine.AddScene("Planet_1", () => { });
        Engine.LoadScene(0);
        GameObject hero = null;
        Safespot spot = null;
        SafespotMenu menu = null;
        Engine.Compose(() =>
        {
            NavigationMesh mesh;
            hero = Levels.Planet(out mesh);
            menu = Shop();
            spot = new GameObject("Safespot").AddComponent<Safespot>();
            // The safespot trigger sits at (0,1,15). Holding Vertical at 1 moves the hero until
            // its spawn point becomes this safespot.
            spot.transform.position = new Vector3(0, 1, 15);
            spot.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        });
        Engine.Run(3);
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        stats.experience = 150;
        // A construct of a later level may come without an icon.
        ((AvailableConstructs)Object.FindObjectOfType(typeof(AvailableConstructs))).smoke[0].icon = null;

        Input.SetAxis("Vertical", 1);
        Assert.True(Engine.RunUntil(() => stats.spawnAt == spot, 200));
        Input.SetAxis("Vertical", 0);
        // On entering, in-game control is taken away and "Link to planet" is drawn before the menu
        // reports itself open.
        Assert.False(ControlHandler.IngameControl);
        Assert.NotNull(Host.Drawn("Link to planet"));
        Assert.True(Engine.RunUntil(() => SafespotMenu.AnyOpen(), 100));
        Engine.Run(10);
        // With 150 XP the whip's price of 100 is affordable, so it is offered for sale.
        Assert.NotNull(Host.Drawn("150 XP"));
        Assert.NotNull(Host.Drawn("ConstructWhip"));
        Assert.NotNull(Host.Drawn("Obtain for 100 XP"));

        // A click on an affordable construct asks first; yes buys it.
        Host.Click(Master2D.RectangleRow("CONSTRUCTS_TABLE", 2).center);
        Assert.NotNull(Host.Drawn("Create ConstructWhip for 100 XP?"));
        Assert.DoesNotContain("ConstructWhip", GameSettings.GetConstructs());
        Host.Click(Host.Center("CONSTRUCTS_CONFIRM_YES"));
        // Confirming takes 100 of the 150 XP, leaving 50. The construct is then listed both in the
        // saved settings and in the hero's inventory.
        Assert.Equal(50, stats.experience);
        Assert.Contains("ConstructWhip", GameSettings.GetConstructs());
        Assert.Contains(hero.GetComponent<LanveTixInventory>().constructs, c => c.constructNameKey == "ConstructWhip");
        // The next page holds a construct of a later level: not for sale here.
        Host.Click(Host.Center("SAFESPOT_NEXT_BUTTON"));
        Assert.Contains(GUI.drawn, d => d.image != null && d.image.name == "unavailable");
        // With 50 XP left, that page also draws "Not enough XP".
        Assert.NotNull(Host.Drawn("Not enough XP"));

        // The other page sells ring energy, at a price for the part the ring can still take.
        stats.energy = 50;
        stats.experience = 10;
        Host.PressButton("Switch");
        Engine.Run(3);
        Assert.NotNull(Host.Drawn("Ring energy: 50 / 100"));
        Assert.NotNull(Host.Drawn("Ring energy costs 42 XP"));
        // The ring's bars leave the game's skin as it was.
        Assert.NotNull(GUI.skin.FindStyle("verticalscrollbar"));
        // With 200 XP and two more Switch presses, a click on the create button fills energy to
        // 100 and takes the 42 XP shown: 200 - 42 = 158.
        stats.experience = 200;
        Host.PressButton("Switch");
        Host.PressButton("Switch");
        Engine.Run(3);
        Host.Click(Host.Center("RING_CREATE_BUTTON"));
        Assert.Equal(100, stats.energy);
        Assert.Equal(158, stats.experience);

        // Cancel closes the shop; in-game control comes back within 200 steps and no safespot menu
        // stays open.
        Host.PressButton("Cancel");
        Assert.True(Engine.RunUntil(() => ControlHandler.IngameControl, 200));
        Assert.False(SafespotMenu.AnyOpen());
        Host.NoExceptions();
    }
}
