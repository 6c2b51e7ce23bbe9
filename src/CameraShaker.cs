/*
 * Produces a shake offset along the camera's view axis. Shake starts a timed pulse, and GetOffset
 * returns its current value each frame.
 */
using UnityEngine;
using System.Collections;

public class CameraShaker : MonoBehaviour {
	
	const float shakeAmplitude = 0.7f;
	const float shakeDuration  = 0.4f;
	float shakeMagnitude = 0.0f;
	
	public int shocks = 5;
	
	//------------------------------------------------------------------------------------------
	public void Shake(float power) {
		StartCoroutine(ShakeIt(power));
	}
	
	//------------------------------------------------------------------------------------------
	IEnumerator ShakeIt(float power) {
		
		float startTime = Time.time;
		while(Time.time - startTime < shakeDuration) {
			// The amplitude 0.7 × power is multiplied by a square wave of shocks cycles over 0.4 s
			// and by a linear fall-off. At 0.2 s that fall-off factor is 0.5.
			shakeMagnitude = shakeAmplitude * power
				* Utils.SquareWave(((Time.time-startTime) / shakeDuration)*shocks)
				* (1-(Time.time-startTime) / shakeDuration);
			yield return 1;
		}
		shakeMagnitude = 0.0f;
		
	}
	
	//------------------------------------------------------------------------------------------
	public Vector3 GetOffset() {
		return -transform.forward * shakeMagnitude;	
	}
	
}
