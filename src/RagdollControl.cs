/*
 * Spawns a ragdoll copy of a skeleton and plays a zap death effect on it. Create instantiates the
 * prefab at the bone root, copies the bone pose and gives each rigidbody a random downward and
 * sideways velocity. AnimateDeath runs one fade per child renderer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RagdollControl : MonoBehaviour {
	public GameObject zap;

	public float fadeInTime = 0.4f;
	public float fadeOutTime = 0.4f;
	public float zapFade = 0.05f;

	public Material zapMaterial;

	/// <summary>
	/// Returns the handle of the last renderer's fade, or null when there are no renderers; the
	/// fades run in parallel with equal durations.
	/// </summary>
	public Coroutine AnimateDeath() {
		Coroutine a = null;

		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			a = StartCoroutine(AnimateDeathImpl(r));
		}

		return a;
	}

	IEnumerator AnimateDeathImpl(Renderer r) {
		var mats = new List<Material> (r.materials);
		mats.Add (zapMaterial);
		r.materials = mats.ToArray();

		// The zap material is read back from r.materials, so the tint changes act on the
		// renderer's own material instance.
		Material newMat = r.materials [r.materials.Length - 1];

		mats = new List<Material> (r.materials);

		Color newStart = newMat.GetColor ("_TintColor");
		Color newEnd = new Color (0f, 0f, 0f, 0f);

		var startTime = Time.time;
		while (Time.time - startTime < fadeInTime) {
			var frac = (Time.time - startTime) / fadeInTime;

			foreach (Material m in mats) {
				m.color = Color.Lerp (new Color(1f,1f,1f,0f), new Color(0.5f, 0.5f, 0.5f, 0f), frac);
			}

			newMat.SetColor("_TintColor", Color.Lerp(newEnd, newStart, frac));

			yield return null;
		}

		var go = (GameObject)Instantiate(zap, Vector3.zero, Quaternion.identity);
		var z = go.GetComponent<Zap> ();
		z.target = gameObject;

		// After the fade-in only the zap material remains, and it fades out while the Zap effect
		// runs.
		r.materials = new Material[]{ newMat };

		startTime = Time.time;
		while (Time.time - startTime < fadeOutTime) {
			var frac = (Time.time - startTime) / fadeOutTime;
			
			newMat.SetColor("_TintColor", Color.Lerp(newStart, newEnd, frac));

			yield return null;
		}

		z.Fade (zapFade);
	}

	static GameObject SpawnRagdoll(Transform source, GameObject prefab, string boneRoot) {
		var rootTransform = source.Find (boneRoot);
		GameObject d = (GameObject)Instantiate (prefab, rootTransform.position, rootTransform.rotation);
		RagdollUtils.CopyBones (rootTransform, d.transform);
		
		foreach (var r in d.GetComponentsInChildren<Rigidbody>()) {
			// Random.Range(-4f,-7f) gives a downward speed between 4 and 7; the sideways ranges
			// run from -2 to 2 on each axis.
			r.velocity = Vector3.up * Random.Range (-4f,-7f) + Vector3.forward * Random.Range (2f,-2f) + Vector3.right * Random.Range (2f,-2f);
		}

		return d; 
	}

	public static RagdollControl Create(Transform source, GameObject prefab, string boneRoot) {
		var go = SpawnRagdoll (source, prefab, boneRoot);
		return go.GetComponent<RagdollControl>();
	}
}
