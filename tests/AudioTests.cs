// Audio by name, channels, music.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts with Host.Reset, so the clips, channels and settings it checks are set up
/// fresh.
/// </summary>
public class AudioTests
{
    [Fact]
    public void ClipsPlayWithinTheirLimitAndChannelsReachTheirSources()
    {
        Host.Reset();
        Engine.AddScene("level", () => { });
        Engine.AddScene("next", () => { });
        Engine.LoadScene(0);
        Engine.Compose(() =>
        {
            GameObject listener = new GameObject("Listener");
            listener.AddComponent<AudioListener>();
            // DontDestroyOnLoad keeps the listener alive through the load of "next" at the end of
            // the test.
            Object.DontDestroyOnLoad(listener);
            new GameObject("Music").AddComponent<Music>().clipName = "soundtrack";
        });

        ManagedClip boom = ManagedAudio.GetClip("explosion");
        // A second request for the same name returns the same ManagedClip, which is the object
        // that holds the limit and the list of sources checked below.
        Assert.Same(boom, ManagedAudio.GetClip("explosion"));
        AudioSource once = boom.PlayOnce();
        Assert.True(once.isPlaying);
        // After 40 frames the one-shot source is destroyed. Assert.False relies on Unity's Object
        // bool conversion, which is false for a destroyed object, and the clip no longer lists the
        // source.
        Engine.Run(40);
        Assert.False(once);
        Assert.Empty(boom.sources);

        boom.SetLimit(2);
        Assert.NotNull(boom.PlayOnce());
        Assert.NotNull(boom.PlayOnce());
        // With a limit of 2 the third PlayOnce returns null instead of a third source.
        Assert.Null(boom.PlayOnce());

        // The engine loop is not on the music channel: halving "music" sets the track to 0.5 and
        // leaves the engine at 1.
        AudioSource engine = ManagedAudio.GetClip("engine").PlayLooping();
        Engine.Run(2);
        Music music = (Music)Object.FindObjectOfType(typeof(Music));
        AudioSource track = music.musicClip.sources[0];
        Assert.Equal("music", music.musicClip.channel.name);
        Channels.SetVolumeForChannel("music", 0.5f);
        Assert.Equal(0.5f, track.volume);
        Assert.Equal(1, engine.volume);

        // The fade runs in real time, also while the game is paused.
        Time.timeScale = 0;
        Channels.FadeVolumeForChannel("music", 0, 1);
        // With timeScale at 0 the volume still falls, to between 0.1 and 0.4 after 15 frames and
        // to 0 after 35.
        Engine.Run(15);
        Assert.InRange(track.volume, 0.1f, 0.4f);
        Engine.Run(20);
        Assert.Equal(0, track.volume);
        Time.timeScale = 1;

        // The audio modes: off silences both channels, effects only keeps the effects.
        Channels.SetVolumeForChannel("music", 1);
        // The first toggle turns both sources down to 0. The second gives AudioMode.sfx, which
        // keeps music at 0 and puts the engine back at 1.
        GameSettings.Load();
        GameSettings.ToggleAudio();
        Assert.Equal(0, track.volume);
        Assert.Equal(0, engine.volume);
        GameSettings.ToggleAudio();
        Assert.Equal(AudioMode.sfx, GameSettings.audioMode);
        Assert.Equal(0, track.volume);
        Assert.Equal(1, engine.volume);

        // A looping sound that is not persistent is let go when the scene changes.
        ManagedClip hum = ManagedAudio.GetClip("hum");
        hum.PlayLooping();
        // Only the second call passes true. After the load and one Step so that it takes effect, a
        // single source is left.
        hum.PlayLooping(true);
        Application.LoadLevel("next");
        Engine.Step();
        Assert.Single(hum.sources);
        Host.NoExceptions();
    }

    [Fact]
    public void ALevelsMusicKeepsItsSourcesAfterTheLoadAndCrossFades()
    {
        Host.Reset();
        Engine.AddScene("interface_main", () =>
        {
            new GameObject("Listener").AddComponent<AudioListener>();
            new GameObject("MenuMusic").AddComponent<MenuMusic>().menumusic = "menu-theme";
        });
        Engine.AddScene("level", () =>
        {
            new GameObject("Listener").AddComponent<AudioListener>();
            GameMusic music = new GameObject("GameMusic").AddComponent<GameMusic>();
            music.levelMusicID = "level-theme";
            music.battleMusicID = "battle-theme";
        });
        Engine.LoadScene(0);
        // Each scene is given two frames so that its music components can start before the next
        // step.
        Engine.Run(2);
        Application.LoadLevel("level");
        Engine.Run(2);
        ManagedClip level = ManagedAudio.GetMusic("level-theme");
        // Assert.Single checks that the level track has exactly one source after the load and
        // returns it for the volume checks.
        AudioSource track = Assert.Single(level.sources);
        AudioSource battle = Assert.Single(ManagedAudio.GetMusic("battle-theme").sources);

        GameSettings.Load();
        GameSettings.ToggleAudio();
        Assert.Equal(AudioMode.off, GameSettings.audioMode);
        Assert.Equal(0, track.volume);
        GameSettings.ToggleAudio();
        // Three toggles go off, then sfx, then back to a mode in which the level track plays at
        // full volume again.
        GameSettings.ToggleAudio();
        Assert.Equal(1, track.volume);

        GameMusic.PlayMusic("battle-theme");
        Engine.Run(15);
        Assert.True(battle.isPlaying);
        // Partway into the cross-fade the battle track already plays while the level track is
        // between 0.1 and 0.9. Twenty frames later it is under 0.1 and stopped.
        Assert.InRange(track.volume, 0.1f, 0.9f);
        Engine.Run(20);
        Assert.InRange(track.volume, 0, 0.1f);
        Assert.False(track.isPlaying);

        // Switched back within the fade, the track now meant to play goes on.
        GameMusic.PlayMusic("level-theme");
        Engine.Run(10);
        GameMusic.PlayMusic("battle-theme");
        // The level track is asked for 10 frames into the fade and battle again straight after.
        // After 40 frames battle plays and level is stopped.
        Engine.Run(40);
        Assert.True(battle.isPlaying);
        Assert.False(track.isPlaying);
        Host.NoExceptions();
    }
}
