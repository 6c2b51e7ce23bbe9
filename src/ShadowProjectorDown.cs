/*
 * Holds the object at its starting world offset from its parent, unaffected by the parent's
 * rotation, and aims it straight down.
 */
using UnityEngine;

public class ShadowProjectorDown : MonoBehaviour {

	Transform trans;
	Transform parent;
	Vector3 offset;

	void Start() {
		trans = transform;
		parent = trans.parent;
		offset = trans.position - parent.position;
	}

	void Update() {
		trans.position = parent.position + offset;
		trans.rotation = Quaternion.LookRotation(-Vector3.up, trans.parent.forward);
	}
}
