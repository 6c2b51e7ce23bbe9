/*
 * From Start onward, pulses the object from scale 0.01 to 1 and back, 0.2 s each way, without end.
 * Its up axis stays on the camera's forward direction.
 */
using UnityEngine;
using System.Collections;

public class RingShine : MonoBehaviour {

	Transform cam;
	Transform trans;

	void Start() {
		trans = transform;
		cam = Camera.main.transform;
		StartCoroutine("Run");
	}

	IEnumerator ScaleTo(float from, float to, float time) {

		Timer timer = new Timer(time);
		var src = Vector3.one * from;
		var dst = Vector3.one * to;

		trans.localScale = src;

		while (timer) {
			trans.up = cam.forward;
			trans.localScale = Vector3.Lerp(src, dst, timer.progress);
			yield return null;
		}
	}

	IEnumerator Run() {

		while (true) {
			yield return StartCoroutine(ScaleTo(0.01f,1f, 0.2f));
			yield return StartCoroutine(ScaleTo(1f, 0.01f, 0.2f));
		}
	}
}
