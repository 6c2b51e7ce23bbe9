/*
 * Gives the object a random orientation when it wakes.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour
{
	void Awake ()
	{
		transform.rotation = Random.rotation;
	}
}
