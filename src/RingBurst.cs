/*
 * Plays a one-shot ring flash. Burst unparents the ring so it stays where it was, shows it, and
 * grows it from scale 1 to 2 over 0.1 s while fading its alpha to 0 and keeping it facing the
 * camera. It then hides the ring and reattaches it at its original local position.
 */
using UnityEngine;
using System.Collections;

public class RingBurst : MonoBehaviour {

	Transform cam;
	Transform trans;
	Transform parent;

	Vector3 basePosition;

	void Start() {
		trans = transform;
		parent = trans.parent;
		basePosition = trans.localPosition;
		cam = Camera.main.transform;
		renderer.enabled = false;
	}

	public Coroutine Burst() {
		return StartCoroutine("Run");
	}

	IEnumerator ScaleTo(float from, float to, float time) {

		Color c = Utils.GetColor(renderer.material);
		c.a = 1f;
		Timer timer = new Timer(time);

		var src = Vector3.one * from;
		var dst = Vector3.one * to;

		trans.localScale = src;

		while (timer) {
			trans.up = -cam.forward;
			trans.localScale = Vector3.Lerp(src, dst, timer.progress);
			c.a = Mathf.Lerp(1f, 0f, timer.progress);
			Utils.SetColor(renderer.material, c);
			yield return null;
		}

		// Alpha is reset to 1 so the next burst starts fully opaque.
		c.a = 1f;
		Utils.SetColor(renderer.material, c);
	}

	IEnumerator Run() {

		trans.parent = null;
		renderer.enabled = true;
		yield return StartCoroutine(ScaleTo(1f, 2f, 0.1f));

		renderer.enabled = false;
		trans.parent = parent;
		trans.localPosition = basePosition;
	}
}
