/*
 * Plays a looping menu music track through one static AudioSource shared by all instances, and
 * fades it out on request. FadeInMusic only starts playback when no shared source exists.
 * FadeOutMusic clears that reference before fading, so a new track can start while the old one
 * fades.
 */
using UnityEngine;
using System.Collections;

public class MenuMusic : MonoBehaviour
{
	ManagedClip 			track;
	public string 			menumusic;
	static AudioSource		menuAudio;
	
	void Awake()
	{
		track = ManagedAudio.GetMusic (menumusic);
	}
	
	public Coroutine FadeInMusic(float volume, float crossfadeDuration)
	{
		// Returns without doing anything while a track is already playing from any instance.
		if (menuAudio != null)
			return null;
		
		menuAudio = track.PlayLooping(new GameObject("music"), true);
		return null;
	}
	
	IEnumerator FadeImpl(float crossfadeDuration)
	{
		// The source is detached from the static field first, so FadeInMusic during the fade
		// starts a fresh source. The old one is cleaned up after reaching zero volume.
		AudioSource fadingSource = menuAudio;
		menuAudio = null;
		yield return track.FadeVolumeFor(fadingSource, 0, crossfadeDuration);
		track.CleanUp(fadingSource);
	}
	
	public Coroutine FadeOutMusic(float crossfadeDuration)
	{
		return StartCoroutine("FadeImpl", crossfadeDuration);
	}


}
