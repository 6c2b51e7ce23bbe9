/*
 * Bobs the player transform around its starting local position, sideways by a sine and vertically
 * by a cosine of time.
 */
using UnityEngine;

public class CharacterHover : MonoBehaviour {
	public Transform player;
	public float upAmpl = 0.1f;
	public float sideAmpl = 0.1f;

	public float upSpeed = 5f;
	public float sideSpeed = 6.0f;

	Vector3 center;

	void Start() {
		center = player.localPosition;
	}

	void Update () {
		player.localPosition = center + (Vector3.right * Mathf.Sin (Time.time * sideSpeed) * sideAmpl) + Vector3.up * Mathf.Cos(Time.time * upSpeed) * upAmpl;
	}
}
