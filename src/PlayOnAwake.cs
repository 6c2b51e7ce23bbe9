/*
 * On awake, wraps each assigned audio clip in a managed clip and plays it once. The wrapped clips
 * are kept in audioClips.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayOnAwake : MonoBehaviour
{
	public List<AudioClip> clips;
	List<ManagedClip> audioClips;

	void Awake ()
	{
		audioClips = new List<ManagedClip> (clips.Count);

		if (clips.Count > 0)
		{
			foreach (var clip in clips)
			{
				ManagedClip audioClip = ManagedClip.CreateClip (clip, 1, 1);
				audioClips.Add (audioClip);
				audioClip.PlayOnce ();
			}
		}
	}
}
