/*
 * Starts a coroutine in Start that polls a Timer built from duration once per frame until it
 * evaluates false, then logs a message.
 */
using UnityEngine;
using System.Collections;

public class ActivateObjectsAfterTime: MonoBehaviour {

	public float	duration = 5;
	
	// Use this for initialization
	void Start () {
	
		StartCoroutine("StartCountdown");
	}
	
	IEnumerator StartCountdown()
	{
		
		// create countdown timer
		Timer countDown = new Timer(duration);
		while (countDown)
		{
			yield return null;
		}
		
		Debug.Log("Time's up!");
		
		yield return null;
	}
}
