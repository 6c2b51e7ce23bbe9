// Death, game over and planet victory.
using UnityEngine;
using Xunit;

public class DeathAndVictoryTests
{
    /// <summary>
    /// Static because the scene builders assign it; reloading Planet_1 builds a new hero, which is
    /// how the reload is detected.
    /// </summary>
    static GameObject hero;

    /// <summary>
    /// Registers four scenes by name with Planet_1 first, so LoadScene(0) starts on the planet; the
    /// game-over screen waits and fades for only half a second each to keep runs short.
    /// </summary>
    static void Level()
    {
        Host.Reset();
        GameSettings.Reset();
        // Cleared so a value left by another test does not change where the hero spawns.
        SaveDesperoStatus.spawnAtEnd = false;
        Engine.AddScene("Planet_1", () => { NavigationMesh mesh; hero = Levels.Planet(out mesh); });
        Engine.AddScene("interface_gameover", () =>
        {
            GameObject go = new GameObject("Game Over") { tag = "GameOver" };
            GameOver over = go.AddComponent<GameOver>();
            over.secondsToWait = 0.5f;
            over.fadeoutTime = 0.5f;
        });
        Engine.AddScene("interface_main", () => new GameObject("Menu"));
        Engine.AddScene("interface_character_select", () => new GameObject("Select"));
        Engine.LoadScene(0);
        Engine.Run(3);
    }

    [Fact]
    public void DeathShowsGameOverThenRespawnsAtTheSafespotOrReloads()
    {
        Level();
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        Safespot spot = new GameObject("Safespot").AddComponent<Safespot>();
        spot.transform.position = new Vector3(0, 0, 30);
        stats.spawnAt = spot;
        stats.experience = 200;

        stats.Hit(30);
        // Damage is scaled by the difficulty's modifier, so a hit of 30 takes 30 times
        // GetDamageModifier from maxEnergy; the comparison uses three decimal places.
        Assert.Equal(stats.maxEnergy - 30 * GameSettings.GetDamageModifier(), stats.energy, 3);
        stats.Hit(500);
        Assert.False(stats.alive);
        Assert.True(Engine.RunUntil(() => GameObject.FindWithTag("GameOver") != null, 120));
        // Game over freezes time; respawning sets the time scale back to 1.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Engine.RunUntil(() => stats.alive, 200));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(spot.transform.position, hero.transform.position);
        Assert.Equal(stats.maxEnergy, stats.energy);
        // Respawning at the safespot halves the experience here: 200 before the death, 100 after.
        Assert.Equal(100, stats.experience);
        Assert.Null(GameObject.FindWithTag("GameOver"));

        // Without a safespot the level starts again.
        stats.spawnAt = null;
        GameObject first = hero;
        stats.Hit(500);
        // The new hero comes from the Planet_1 scene builder, so the static field points to a
        // different object once the level has reloaded.
        Assert.True(Engine.RunUntil(() => hero != first && hero != null, 400));
        Assert.Equal("Planet_1", Application.loadedLevelName);
        Host.NoExceptions();
    }

    [Fact]
    public void VictoryShowsTheEndCameraAndTheVictoryScreenThenTheNextLevel()
    {
        Level();
        CharacterStats stats = hero.GetComponent<CharacterStats>();
        stats.experience = 80;
        // Victory marks the level finished at once, before any frame runs.
        hero.SendMessage("Victory");
        Assert.Equal(LevelStatus.finished, GameSettings.GetLevelStatus("Planet_1"));
        Assert.True(Engine.RunUntil(() => GUI.drawn.Exists(d => d.text == "Play next mission"), 200));
        Assert.False(hero.transform.Find("Model").renderer.enabled);
        Transform cam = Camera.main.transform;
        // The end camera sits on the model's CameraBone, within 0.01 units, while the model itself
        // is hidden.
        Assert.True(Vector3.Distance(cam.position, hero.transform.Find("Model/CameraBone").position) < 0.01f);
        // The 80 experience points appear as drawn text on the victory screen.
        Assert.NotNull(Host.Drawn("80"));

        // The keys move between the buttons; Jump presses only the one in focus.
        Host.Press(KeyCode.RightArrow);
        Host.Press(KeyCode.RightArrow);
        Host.Press(KeyCode.RightArrow);
        Host.PressButton("Jump");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName != "Planet_1", 200));
        Assert.Equal("interface_main", Application.loadedLevelName);
        Assert.Equal("Space_2", StartLevelLoader.loadLevel);
        Host.NoExceptions();
    }
}
