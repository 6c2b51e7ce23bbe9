/*
 * Contract for an audio set with its sources, one clip, and a settable desired volume and channel.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ManagedAudioSet
{
    List<AudioSource> sources { get; }
    float desiredVolume { set; get; }
    AudioClip clip { get; }
    Channel channel { get; set; }
}
