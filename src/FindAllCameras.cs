/*
 * Logs the name of every active camera at start, linking each message to its object.
 */
using UnityEngine;

public class FindAllCameras : MonoBehaviour
{
	void Start()
	{
		foreach(Camera cam in FindObjectsOfType(typeof(Camera)))
		{
			Debug.Log("cam: " + cam.name,cam.gameObject);
		}
	}
}
