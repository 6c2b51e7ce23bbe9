/*
 * Plays interface sounds by enum value. Initialize must run before Play; it fills clips so each
 * index matches the Sound value, with None at 0 and blank names left null, so those play nothing.
 */
using UnityEngine;

[System.Serializable]
public class InterfaceSounds {
	public enum Sound {
		None,
		Click,
		Close,
		Back,
		MoveFocus
	}

	public string click;
	public string close;
	public string back;
	public string moveFocus;
	
	protected ManagedClip[] clips;
	
	public void Play (Sound sound) {
		if (sound == Sound.None) {
			return;
		}
		ManagedClip clip = clips[(int)sound];
		if (clip != null) {
			clip.PlayOnce();
		}
	}
	
	protected ManagedClip LoadSound (string name) {
		if (name.Length > 0) {
			return ManagedAudio.GetClip(name);
		} else {
			return null;
		}
	}
	
	public void Initialize () {
		clips = new ManagedClip[]{null, LoadSound(click), LoadSound(close), LoadSound(back), LoadSound(moveFocus)};
	}
}
