/*
 * On awake, pushes the rigidbody with the given force in a random direction. The force is applied
 * at a random point one unit from its position.
 */
using UnityEngine;

public class RandomForce : MonoBehaviour
{
	public float force = 200;

	void Awake ()
	{
		Vector3 direction = Random.onUnitSphere;
		rigidbody.AddForceAtPosition (direction * force, transform.position + Random.onUnitSphere);
	}
}
