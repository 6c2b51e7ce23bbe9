/*
 * Shows the assigned mission timer's remaining seconds as an on-screen label.
 */
using UnityEngine;
using System.Collections;

public class DisplayTimeRemaining : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		StartCoroutine("GetTimeSinceStart");
	}
	
	IEnumerator GetTimeSinceStart(){
		TimerReal timer = new TimerReal(1f);
		while(timer)
		{
			yield return null;
		}
		StartCoroutine("GetTimeSinceStart");
	}
	
	public MissionStateTimer missionTimer;
	
	void OnGUI()
	{
		if(missionTimer != null)
		{
			// Rounds up, so 2.1 seconds shows as 3, and negative time shows as 0.
			float t = Mathf.Ceil(missionTimer.remaining);
			if(t<0)
				t = 0;
			GUI.Label(new Rect(10,80,200,20),"Time remaining: " + t);
		}
	}
}
