/*
 * Moves the transform by one CameraScript at a time. Each LateUpdate it asks the current script
 * for a position and look vector and applies them. CrossFadeTo blends linearly toward a second
 * script over a duration and then makes that script current. HardSwitchTo swaps at once.
 */
using UnityEngine;
using System.Collections;

public class CameraControl : MonoBehaviour {
	public CameraScript currentScript {
		get {
			return cam;
		}
	}

	public CameraScript startScript = null;
	private CameraScript cam = null;
	private CameraScript xFader = null;
	private float xFadeFrac = 0f;
	
	void Start () {
		// With no start script, the first enabled CameraScript among the children is used. If none
		// is enabled, cam stays null.
		if(startScript == null) {
			var scripts = GetComponentsInChildren<CameraScript>();
			foreach(CameraScript s in scripts) {
				if(s.enabled) {
					cam = s;
					return;
				}
			}
		} else {
			cam = startScript;
		}
	}
	
	public void HardSwitchTo(CameraScript c) {
		cam = c;
	}
	
	public Coroutine CrossFadeTo(CameraScript c, float duration) {
		xFader = c;
		// Stopping the running fade first lets a new cross-fade replace an unfinished one.
		// Starting it by name is what lets StopCoroutine find it.
		StopCoroutine("XFade");
		return StartCoroutine("XFade", duration);
	}
	
	IEnumerator XFade(float duration) {
		Timer t = new Timer(duration);
		while(t) {
			xFadeFrac = t.progress;
			yield return null;
		}
		xFadeFrac = 0;
		cam = xFader;
		xFader = null;
	}
	
	void LateUpdate () {
		Vector3 pos = transform.position;
		Vector3 fwd = transform.forward;
		
		// At a fraction of 0.25, the pose is three quarters cam and one quarter xFader.
		if(xFadeFrac == 0)
			cam.GetPositionAndLookVector(ref pos, ref fwd);
		else {
			Vector3 tmpPos = pos;
			Vector3 tmpFwd = fwd;
			cam.GetPositionAndLookVector(ref pos, ref fwd);
			xFader.GetPositionAndLookVector(ref tmpPos, ref tmpFwd);
			pos = Vector3.Lerp(pos, tmpPos, xFadeFrac);
			fwd = Vector3.Lerp(fwd, tmpFwd, xFadeFrac);
		}
		
		transform.position = pos;
		// A zero look vector is not a usable forward, so the rotation is kept as it is.
		if(fwd.magnitude != 0)
			transform.forward  = fwd;
	}
}
