// Job 23: audio by name, channels, music.
using UnityEngine;
using Xunit;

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
            Object.DontDestroyOnLoad(listener);
            new GameObject("Music").AddComponent<Music>().clipName = "soundtrack";
        });

        ManagedClip boom = ManagedAudio.GetClip("explosion");
        Assert.Same(boom, ManagedAudio.GetClip("explosion"));
        AudioSource once = boom.PlayOnce();
        Assert.True(once.isPlaying);
        Engine.Run(40);
        Assert.False(once);
        Assert.Empty(boom.sources);

        boom.SetLimit(2);
        Assert.NotNull(boom.PlayOnce());
        Assert.NotNull(boom.PlayOnce());
        Assert.Null(boom.PlayOnce());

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
        Engine.Run(15);
        Assert.InRange(track.volume, 0.1f, 0.4f);
        Engine.Run(20);
        Assert.Equal(0, track.volume);
        Time.timeScale = 1;

        // The audio modes: off silences both channels, effects only keeps the effects.
        Channels.SetVolumeForChannel("music", 1);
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
        hum.PlayLooping(true);
        Application.LoadLevel("next");
        Engine.Step();
        Assert.Single(hum.sources);
        Host.NoExceptions();
    }
}
