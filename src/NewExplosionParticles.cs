/*
 * Emits two particles: a large one placed length units back along -forward, lasting lightDuration.
 * The second sits at the origin at a third of the size and lasts half as long. The attached light
 * fades to zero over lightDuration.
 */
using UnityEngine;
using System.Collections;

public class NewExplosionParticles : MonoBehaviour {
	public float lightDuration, length;
	public float size = 40f;

	ParticleEmitter emitter;
	// Use this for initialization
	void Start () {
		StartCoroutine("AnimateLight");
		emitter = particleEmitter;
		emitter.Emit(2);
		Particle[] parts = emitter.particles;
		parts[0].position = -Vector3.forward * length;
		parts[0].size = size;
		parts[0].energy = lightDuration;
		parts[1].position = Vector3.zero;
		parts[1].size = size*0.333f;
		parts[1].energy = lightDuration*0.5f;
		emitter.particles = parts;
	}

	IEnumerator AnimateLight() {
		float start = light.intensity;
		Timer t = new Timer(lightDuration);
		while(t) {
			light.intensity = Mathf.Lerp(start, 0f, t.progress);
			yield return null;
		}
	}
}
