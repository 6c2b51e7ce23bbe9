/*
 * Sizes a disk to the viewing range of the AIEyes found in its parents and shows its renderer only
 * after a selected gizmo pass.
 */
using UnityEngine;

public class DiskGizmo : MonoBehaviour {
	
	private bool select;
	
	private void Awake() {
		gameObject.active = false;
	}
	
	private void OnDrawGizmos() {
		renderer.enabled = select;
		float scale = Utils.GetComponentInParents<AIEyes>(transform).viewingRange;
		transform.localScale = new Vector3(scale, scale, 0);
		select = false;
	}
	
	private void OnDrawGizmosSelected() {
		select = true;
	}
}
