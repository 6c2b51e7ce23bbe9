/*
 * On awake, loads a managed sound by id and plays it looping on this object.
 */
using UnityEngine;

public class PlayLooping : MonoBehaviour
{
	public string soundId;
	ManagedClip soundClip = null;

	void Awake ()
	{
		soundClip = ManagedAudio.GetClip (soundId);
		soundClip.PlayLooping (gameObject);
	}
}
