/*
 * Hides its own renderer and acts as an invisible trigger. A Player-tagged collider outside the
 * Ignore Raycast layer is reset by SafetyNet when that is activated. Otherwise the player sees a
 * translated popup and is then sent a Die message.
 */
using UnityEngine;
using System.Collections;

public class DeathZone : MonoBehaviour {
	public float popupFadeTime = 0.15f;
	public float popupWaitTime = 1.2f;
	
	void Awake() {
		Renderer r = GetComponent<Renderer>();
		if(r != null) r.enabled = false;
	}
	
	void OnTriggerEnter(Collider c) {
		if(c.gameObject.tag == "Player" && c.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast")) {
			if(!SafetyNet.activated) {
				StartCoroutine(DeathImpl(c));
			}
			else {
				SafetyNet.ResetPlayer();
			}
		}
	}
	
	System.Collections.IEnumerator DeathImpl(Collider c) {
		Translator t;
		t = Languages.GetTranslator("interface");
		// Waits for the translator to be ready before Translate is called.
		yield return Languages.WaitForTranslator();
		yield return Popup.Pop(t.Translate("UnstableGravityMessage"), popupFadeTime, popupWaitTime);
		c.gameObject.SendMessageUpwards("Die", null, SendMessageOptions.DontRequireReceiver);
	}
}
