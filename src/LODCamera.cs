/*
 * Replaces this camera's rendering of each layer in lodLayers with its own child camera. Each
 * child draws the non-LOD layers plus its one layer over a slice of the distance range, and clears
 * only depth. The first layer's camera gets the highest depth, so it draws last. This camera then
 * culls every layer. Initialize runs only once, either from Start or when called directly after
 * setting lodLayers.
 */
using UnityEngine;
using System.Collections.Generic;

public class LODCamera : MonoBehaviour {
	public bool autoInitialize = true;
	public int lodPower = 2;
	public LayerMask lodLayers;
	private bool initialized;
	private List<Camera> cameras;
	private LayerMask originalLayers;

	void AddMaskCamera (LayerMask mask, float start, float end, int count) {
		camera.cullingMask = camera.cullingMask & ~(mask.value);

		GameObject go = new GameObject("LOD Camera: " + Utils.ToLayerName(mask));
		Camera m = go.AddComponent<Camera>();
		m.CopyFrom(camera);
		// Draws everything this camera showed except the other LOD layers.
		m.cullingMask = (int)originalLayers & ~(int)lodLayers | mask.value;
		m.depth = camera.depth + 100 - count;
		m.clearFlags = CameraClearFlags.Depth;

		// Clip planes are placed as fractions of far + near beyond the near plane. With two layers
		// and lodPower 2, the first slice spans fractions 0 to 0.25 and the second 0.125 to 1.
		float distance = camera.farClipPlane + camera.nearClipPlane;
		m.nearClipPlane = camera.nearClipPlane + distance * start;
		m.farClipPlane = camera.nearClipPlane + distance * end;

		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	void Start () {
		if(autoInitialize) {
			Initialize();
		}
	}

	public void Initialize() {
		if(initialized) return;
		initialized = true;

		LayerMask[] masks = Utils.EnumerateLayers(lodLayers);

		float start = 0;
		float amount = 1F / masks.Length;

		int c = 0;
		originalLayers = camera.cullingMask;
		camera.cullingMask = 0;
		foreach(var m in masks) {
			AddMaskCamera(m, Mathf.Pow(start, 3), Mathf.Pow(start + amount, lodPower), c++);
			start += amount;
		}
	}
}
