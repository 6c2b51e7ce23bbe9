/*
 * Scrolls the main texture vertically by speed units per second and sets the horizontal offset to
 * 0 every frame.
 */
using UnityEngine;

public class TextureAnimation : MonoBehaviour
{
	public float speed = 0.1f;

	void Update ()
	{
		transform.renderer.material.mainTextureOffset = new Vector2 (0, transform.renderer.material.mainTextureOffset.y - (Time.deltaTime * speed));
	}
}
