/*
 * Switches between stereo and normal components. SetMode stores the 3D flag, enables one list,
 * disables the other to match, and saves the settings. Start applies the loaded setting.
 */
using UnityEngine;

public class StereoSwitcher : MonoBehaviour {
	
	public MonoBehaviour[] onWhenStereo;
	public MonoBehaviour[] offWhenStereo;
	
	void Start () {
		GameSettings.Load();
		SetMode(GameSettings.effect3D);
	}
	
	public void Toggle() {
		SetMode(!GameSettings.effect3D);
	}
	
	private void SetMode(bool mode) {
		GameSettings.effect3D = mode;
		foreach(MonoBehaviour m in onWhenStereo)
			m.enabled = GameSettings.effect3D;
		
		foreach(MonoBehaviour m in offWhenStereo)
			m.enabled = !GameSettings.effect3D;
		
		GameSettings.Save();
	}
}
