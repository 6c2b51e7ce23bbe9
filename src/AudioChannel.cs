/*
 * A named group of ManagedAudioSets sharing one master volume. Setting the master volume updates the
 * volume of every source of every clip in the channel; fades run in real time as coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioChannel : Channel {

    string _name;
    /// <summary>
    /// The factor applied to every source's own desired volume.
    /// </summary>
    float _masterVolume = 1.0f;
    List<ManagedAudioSet> clips = new List<ManagedAudioSet>();

    public AudioChannel(string name) {
        _name = name;
    }

    public string name { get { return _name; } }

    public float masterVolume {
        get { return _masterVolume; }
        set {
            _masterVolume = value;
            // Re-applies the volume to every source of every clip, so a change is heard at once.
            Update();
        }
    }

    public void Add(ManagedAudioSet clip) {
        // A clip lives in only one channel's list: it is first taken out of any other channel.
        // Adding a clip twice to the same channel does not list it twice.
        if (clip.channel != null && clip.channel != (Channel)this) {
            clip.channel.Remove(clip);
        }
        if (!clips.Contains(clip)) {
            clips.Add(clip);
        }
        clip.channel = this;
        // Applies this channel's master volume to the clip's sources straight away.
        Update(clip);
    }

    public void Remove(ManagedAudioSet clip) {
        clips.Remove(clip);
    }

    public void Update() {
        foreach (ManagedAudioSet clip in clips) {
            Update(clip);
        }
    }

    public void Update(ManagedAudioSet clip) {
        foreach (AudioSource aus in clip.sources) {
            if (aus) {
                // Destroyed sources are skipped. For example, a master of 0.5 and a desired volume
                // of 0.8 give a source volume of 0.4.
                aus.volume = _masterVolume * clip.desiredVolume;
            }
        }
    }

    public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration) {
        return Coroutines.Run(FadeImpl(aus, src, tgt, duration));
    }

    public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration) {
        // Recovers the starting level by dividing the source's volume by the master. A volume of
        // 0.4 under a master of 0.5 gives 0.8. With a master of 0 or no source, the fade starts at
        // the target.
        float src = aus && _masterVolume > 0 ? aus.volume / _masterVolume : tgt;
        return Coroutines.Run(FadeImpl(aus, src, tgt, duration));
    }

    IEnumerator FadeImpl(AudioSource aus, float src, float tgt, float duration) {
        TimerReal timer = new TimerReal(duration);
        // The master is read every frame, so a change made during the fade takes effect at once.
        // The loop ends early if the source is destroyed.
        while (timer && aus) {
            aus.volume = _masterVolume * Mathf.Lerp(src, tgt, timer.progress);
            yield return null;
        }
        if (aus) {
            // Sets the exact target, since the last frame inside the loop stops short of a
            // progress of 1.
            aus.volume = _masterVolume * tgt;
        }
    }
}
