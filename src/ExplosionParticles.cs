/*
 * Plays a short explosion flash: StopParticles ends emission after particleDuration, while Start
 * fades the light linearly to zero over flashDuration.
 */
using System.Collections;
using UnityEngine;

public class ExplosionParticles : MonoBehaviour {
	public float particleDuration = 0.4f;
	public float flashDuration = 1;
    
	IEnumerator Start () {
		StartCoroutine(StopParticles());
		float startTime = Time.time;
		float start = light.intensity;
		while (Time.time - startTime < flashDuration) {
			// With flashDuration 1, half a second in the light is at half its starting intensity.
			light.intensity = Mathf.Lerp(start, 0, (Time.time - startTime) / flashDuration);
			yield return 1;
		}
		// Sets exactly zero because the last loop step stops short of full progress.
		light.intensity = 0;
	}
	
	IEnumerator StopParticles() {
		yield return new WaitForSeconds(particleDuration);
		particleEmitter.emit = false;
	}
}
