/*
 * Hands out the game's sounds by name. Each name gives the one shared ManagedClip of its AudioClip
 * (through ManagedClip.CreateClip), so all plays of a sound share its concurrency limit and channel.
 * The clips themselves are the sound assets of that name. Music tracks are fetched through GetMusic,
 * which puts them into the "music" channel; every other sound stays in "sfx".
 */
using System.Collections.Generic;
using UnityEngine;

public static class ManagedAudio {

    public static ManagedClip GetClip(string id) {
        AudioClip clip = (AudioClip)Resources.Load(id, typeof(AudioClip));
        return ManagedClip.CreateClip(clip);
    }

    public static List<ManagedClip> GetClips(params string[] ids) {
        List<ManagedClip> clips = new List<ManagedClip>();
        foreach (string id in ids) {
            clips.Add(GetClip(id));
        }
        return clips;
    }

    public static ManagedClip GetMusic(string id) {
        ManagedClip clip = GetClip(id);
        Channels.GetChannel("music").Add(clip);
        return clip;
    }
}
