// Campaign progress kept by GameSettings.
using UnityEngine;
using Xunit;

public class CampaignTests
{
    /// <summary>
    /// Builds a hero asset with the given experience for FinishLevel to add to the campaign.
    /// </summary>
    internal static CharacterStats Stats(float experience)
    {
        CharacterStats stats = Engine.Asset(() => new GameObject("Hero").AddComponent<CharacterStats>());
        stats.experience = experience;
        return stats;
    }

    static GameSettings StartSettings()
    {
        // auto_unlock is set before the component is created so that Space_1 is open. The Step
        // lets the component start.
        GameSettings.auto_unlock = new[] { "Space_1" };
        GameSettings settings = null;
        Engine.Compose(() => settings = new GameObject("GameSettings").AddComponent<GameSettings>());
        Engine.Step();
        return settings;
    }

    [Fact]
    public void FinishingALevelAddsExperienceUnlocksTheNextAndPersists()
    {
        Host.Reset();
        StartSettings();
        Assert.Equal(LevelStatus.locked, GameSettings.GetLevelStatus("Space_2"));

        GameSettings.UnlockConstruct("ConstructShield");
        GameSettings.FinishLevel("Space_1", Stats(120));
        Assert.Equal(120, GameSettings.GetTotalExperience());
        Assert.Equal(LevelStatus.finished, GameSettings.GetLevelStatus("Space_1"));
        Assert.Equal(LevelStatus.available, GameSettings.GetLevelStatus("Planet_1"));

        // Clearing state and calling Load reads everything back from PlayerPrefs, which shows that
        // the progress was stored.
        GameSettings.state = null;
        GameSettings.Load();
        Assert.Equal(120, GameSettings.GetTotalExperience());
        Assert.Equal(LevelStatus.finished, GameSettings.GetLevelStatus("Space_1"));
        Assert.Contains("ConstructShield", GameSettings.GetConstructs());

        // Planet_1 unlocks the side quests; a later level does not unlock a side quest by order.
        GameSettings.FinishLevel("Planet_1", Stats(10));
        Assert.True(GameSettings.unlockedBonus);
        Assert.Equal(LevelStatus.available, GameSettings.GetLevelStatus("sidequest_ringrace"));
        Host.NoExceptions();
    }

    [Fact]
    public void ATamperedValueIsIgnored()
    {
        Host.Reset();
        StartSettings();
        GameSettings.FinishLevel("Space_1", Stats(50));

        // Stored values take the form "value;hash". Both entries here change the value without a
        // matching hash: the forged Planet_2 stays locked, and the experience drops to 0 rather
        // than back to 50.
        PlayerPrefs.SetString("NormalPlanet_2", "0;forged");
        string xp = PlayerPrefs.GetString("Normal");
        PlayerPrefs.SetString("Normal", "9999,0;" + xp.Split(';')[1]);
        GameSettings.state = null;
        GameSettings.Load();
        Assert.Equal(LevelStatus.locked, GameSettings.GetLevelStatus("Planet_2"));
        Assert.Equal(0, GameSettings.GetTotalExperience());

        // An entry that is missing altogether is as good as none.
        PlayerPrefs.DeleteAll();
        // The hash is taken over the value followed by the difficulty name, so this entry passes.
        // With no constructs entry at all, the constructs list comes out empty.
        PlayerPrefs.SetString("Easy", "5,0;" + Support.GetHash("5,0Easy"));
        GameSettings.state = null;
        GameSettings.Load();
        Assert.Empty(GameSettings.state[GameSettings.Difficulty.Easy].constructs);
    }

    [Fact]
    public void KeyKUnlocksEveryLevelAndKeyOWipesTheProgress()
    {
        Host.Reset();
        StartSettings();
        Host.Press(KeyCode.K);
        Assert.Equal(LevelStatus.available, GameSettings.GetLevelStatus("Planet_3"));
        // After K the stored entry for Planet_3 is the value 0 with a hash taken over the level
        // name, "0,0", the difficulty and the value.
        Assert.Equal("0;" + Support.GetHash("Planet_3" + "0,0" + "Normal" + "0"), PlayerPrefs.GetString("NormalPlanet_3"));
        Host.Press(KeyCode.O);
        Assert.Equal(LevelStatus.locked, GameSettings.GetLevelStatus("Planet_3"));
        // O removes the key rather than writing a locked value.
        Assert.False(PlayerPrefs.HasKey("NormalPlanet_3"));
    }
}
