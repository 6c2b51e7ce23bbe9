/*
 * Plays a looping music clip, chosen by name, one frame after start. It can also fade the clip out
 * or swap to another clip. Before each new clip starts, the previous clip's audio source is
 * cleaned up.
 */
using UnityEngine;
using System.Collections;

public class Music : MonoBehaviour
{
	public ManagedClip musicClip;
	public string clipName = "soundtrack";
	AudioSource myAudio;

	/// <summary>
	/// Same steps as SwapAndPlay, except that Reset always reloads the clip named by clipName.
	/// </summary>
	public void Reset ()
	{
		if (musicClip != null && myAudio != null)
		{
			musicClip.CleanUp (myAudio);
		}

		musicClip = ManagedAudio.GetMusic (clipName);
		myAudio = musicClip.PlayLooping ();
	}
	
	IEnumerator Start ()
	{
		yield return null;
		Reset ();
	}

	public void FadeOut ()
	{
		musicClip.channel.FadeSingleSource (musicClip, myAudio, 1.0f, 0.0f, 2.0f);
	}

	public void SwapAndPlay (string newClipId)
	{
		if (musicClip != null && myAudio != null)
		{
			musicClip.CleanUp (myAudio);
		}

		musicClip = ManagedAudio.GetMusic (newClipId);
		myAudio = musicClip.PlayLooping ();
	}
}
