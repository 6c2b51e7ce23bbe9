/*
 * The named audio channels ("sfx" and "music"). Every ManagedClip registers into "sfx" when it is
 * made; music tracks are moved into "music". A channel's master volume multiplies the volume of
 * every source of its clips, so the audio modes can silence one channel and not the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Channels {

    static Dictionary<string, Channel> channels = new Dictionary<string, Channel>();

    public static Channel GetChannel(string name) {
        if (!channels.ContainsKey(name)) {
            channels.Add(name, new AudioChannel(name));
        }
        return channels[name];
    }

    public static void SetVolumeForChannel(Channel channel, float volume) {
        channel.masterVolume = volume;
    }

    public static void SetVolumeForChannel(string name, float volume) {
        SetVolumeForChannel(GetChannel(name), volume);
    }

    /// <summary>
    /// Fades the channel's master volume in real time, so it also runs while the game is paused.
    /// </summary>
    public static Coroutine FadeVolumeForChannel(string name, float target, float duration) {
        return Coroutines.Run(FadeImpl(GetChannel(name), target, duration));
    }

    static IEnumerator FadeImpl(Channel channel, float target, float duration) {
        float start = channel.masterVolume;
        TimerReal timer = new TimerReal(duration);
        while (timer) {
            channel.masterVolume = Mathf.Lerp(start, target, timer.progress);
            yield return null;
        }
        channel.masterVolume = target;
    }

    public static void Register(ManagedAudioSet clip) {
        GetChannel("sfx").Add(clip);
    }

    public static void Update(ManagedAudioSet clip) {
        if (clip.channel != null) {
            clip.channel.Update(clip);
        }
    }

    /// <summary>
    /// The volume for a new source of the clip: the channel's master volume times the given one.
    /// </summary>
    public static float VolumeForClip(ManagedAudioSet clip, float volume) {
        return clip.channel != null ? clip.channel.masterVolume * volume : volume;
    }
}
