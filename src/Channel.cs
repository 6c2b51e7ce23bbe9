/*
 * Defines an audio channel that holds managed audio sets under a master volume, updates all of
 * them or one, and fades a single source toward a target over a duration, optionally from a given
 * start level; it also enumerates four aspect scaling options.
 */
using UnityEngine;

public interface Channel
{
    float masterVolume { get; set; }
    string name { get; }
    void Add(ManagedAudioSet clip);
    void Remove(ManagedAudioSet clip);
    void Update();
    void Update(ManagedAudioSet clip);
    Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration);
    Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration);
}
public enum AspectType : int
{
    scaleWithResolution,
    keepPixelSize,
    scaleHeight,
    scaleWidth
    }

    ;
