/*
 * A reusable thrown object that damages a Player it strikes or plays an impact sound otherwise.
 * After Fired, it waits five seconds, then fades out, returns to its start pose and fades back in.
 */
using UnityEngine;
using System.Collections;

public class DesperoAmmo : MonoBehaviour {
	public Shader fadeShader;
	Shader shad;

	Vector3 pos;
	Quaternion rot;

	ParticleEmitter emitter;

	public float damage = 10.0f;

	void Start () {
		shad = renderer.material.shader;

		pos = transform.position;
		rot = transform.rotation;

		emitter = GetComponentInChildren<ParticleEmitter> ();
	}

	/// <summary>
	/// Swaps in fadeShader while alpha runs from the first argument to the second over one second,
	/// then restores the shader captured in Start.
	/// </summary>
	IEnumerator Fade(float from, float to) {
		Material material = renderer.material;

		material.shader = fadeShader;
		Color c = material.color;

		var t = new Timer (1f);
		while (t) {
			c.a = Mathf.Lerp (from, to, t.progress);
			material.color = c;

			yield return null;
		}

		material.shader = shad;
	}

	void OnCollisionEnter(Collision c) {
		if (c.gameObject.tag == "Player") {
			c.gameObject.GetComponent<CharacterStats>().Hit(damage);
		} else {
			ManagedAudio.GetClip("desperoobjectthrowhit").PlayOnce(transform.position, 1f, Random.Range(0.9f, 1.3f));
		}
	}

	public void Init() {
		emitter.emit = true;

	}


	public void Abort() {
		emitter.emit = false;
	}

	IEnumerator Run () {
		yield return new WaitForSeconds (5);

		yield return StartCoroutine(Fade(1f, 0f));

		// It is stopped and made kinematic before being moved back, so physics does not carry it
		// away from the restored spot.
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;

		transform.position = pos;
		transform.rotation = rot;

		yield return StartCoroutine(Fade(0f, 1f));
		
		emitter.emit = false;
	}

	public Coroutine Fired () {
		return StartCoroutine ("Run");
	}
}
