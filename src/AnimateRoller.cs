/*
 * Spins the object about its local x axis each frame, by an amount proportional to how far it
 * moved since the previous frame.
 */
using UnityEngine;

public class AnimateRoller : MonoBehaviour
{
	Vector3 lastPosition;
	
	void Start ()
	{
		lastPosition = transform.position;
	}
	
	void Update ()
	{
		transform.Rotate(Vector3.Distance(transform.position, lastPosition ) * Time.deltaTime * 30.0f, 0, 0);
		lastPosition = transform.position;
	}
}
