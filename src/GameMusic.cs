/*
 * Loops two music tracks, level and battle, stored by ID in static dictionaries, and cross-fades
 * between them. Awake on any instance rebuilds the tables; after that, static PlayMusic switches
 * tracks from anywhere by fading each clip's desiredVolume over fadeTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameMusic : MonoBehaviour
{
    public string levelMusicID = "glplanet1";
    public string battleMusicID = "soundtrack";
    
    public static string levelMusic;
    public static string battleMusic;
    public static float fadeTime = 1.0f;

    private static Dictionary<String, AudioSource> tracks;
    private static Dictionary<String, ManagedClip> clips;

    private static string currentTune;

    void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        levelMusic = levelMusicID;
        battleMusic = battleMusicID;
        clips = new Dictionary<String,ManagedClip>();
        // If both IDs are equal, the second Add throws on the duplicate key.
        clips.Add(levelMusic,ManagedAudio.GetMusic(levelMusic));
        clips.Add(battleMusic,ManagedAudio.GetMusic(battleMusic));
        tracks = new Dictionary<String, AudioSource>();
        tracks.Add(levelMusic,(AudioSource) clips[levelMusic].PlayLooping());
        tracks.Add(battleMusic,(AudioSource) clips[battleMusic].PlayLooping());
        // Both sources are created looping and stopped at once, so CrossFade only has to call Play
        // on the target.
        tracks[levelMusic].Stop();
        tracks[battleMusic].Stop();
        currentTune = levelMusic;

        // currentTune already equals levelMusic, so this only starts the level track, with no
        // fade.
        PlayMusic(levelMusic);
    }

    public static void PlayMusic(string trackname)
    {
        Coroutines.Run(CrossFade(currentTune, trackname));
        // Updated before the fade finishes, so a later call fades out from this track.
        currentTune = trackname;
    }

    private static IEnumerator CrossFade(string currentT, string targetT)
    {
        tracks[targetT].Play();
        // Switching to the track already current only makes sure it plays.
        if (currentT == targetT)
            yield break;
        Timer timer = new Timer(fadeTime);
        
        // The fade starts from the current desired volumes, e.g. a track at 0.4 rises to 1.0 over
        // fadeTime.
        var targetTsrcVol = clips[targetT].desiredVolume;
        var currentTsrcVol = clips[currentT].desiredVolume;

        while (timer)
        {
            clips[targetT].desiredVolume = Mathf.Lerp(targetTsrcVol, 1.0f, timer.progress);
            clips[currentT].desiredVolume = Mathf.Lerp(currentTsrcVol, 0.0f, timer.progress);
            yield return null;
        }
        // A track that was switched back to meanwhile plays on.
        if (currentT != currentTune)
            tracks[currentT].Stop();
    }
}
