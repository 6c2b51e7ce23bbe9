using UnityEngine;

public class WhipSound : MonoBehaviour {
	ManagedClip sound;
	// Use this for initialization
	void Start () {
		sound = ManagedAudio.GetClip("playerwhip");
	}

	void Whip() {
		sound.PlayOnce();
	}
}
