/*
 * Stops the particle emitter one second after the object starts.
 */
using System.Collections;
using UnityEngine;

public class CleanupDebris : MonoBehaviour {
	private float timeToDeath = 1;
	
	IEnumerator Start() {
		yield return new WaitForSeconds(timeToDeath);
		particleEmitter.emit = false;
	}
}
