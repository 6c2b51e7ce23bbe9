using UnityEngine;

/// <summary>
/// HUD label helper.
/// </summary>
public class HUDLabels : MonoBehaviour {
	private bool current = false;

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	void Start() {
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		current = ControlHandler.IngameControl;
		SetStates();
	}

	/// <summary>
	/// Update this component once per frame.
	/// </summary>
	void Update() {
		if (current != ControlHandler.IngameControl) {
			current = ControlHandler.IngameControl;
			SetStates();
		}
	}

	/// <summary>
	/// Sets the states.
	/// </summary>
	private void SetStates() {
		GUIText[] gts = GetComponentsInChildren<GUIText>();
		foreach (GUIText gt in gts) {
			gt.enabled = ControlHandler.IngameControl;
		}
	}
}
