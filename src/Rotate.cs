/*
 * Spins this object every frame by axis times speed degrees per second, about its local axes.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
	public Vector3 axis;
	public float speed = 2;

	// Update is called once per frame
	void Update () {
		transform.Rotate(axis * speed * Time.deltaTime);
	}
}
