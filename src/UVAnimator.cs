/*
 * Scrolls this object's main texture horizontally at speed units per second, starting from a
 * random offset so copies don't scroll in step.
 */
using System;
using UnityEngine;

public class UVAnimator : MonoBehaviour {
	private Material m;
	private Vector2 offset;
	
	public float speed = 0.3f;
	
	private void Start()
	{
		// renderer.material gives this object its own material, so the offset affects only this
		// object.
		m = renderer.material;
		offset = new Vector2(UnityEngine.Random.value, 0);
		m.mainTextureOffset = offset;
	}
	
	private void Update()
	{
		offset.x -= Time.deltaTime * speed;
		m.mainTextureOffset = offset;
		// Adds 1 once x drops below 0, so -0.05 becomes 0.95.
		if (offset.x < 0) offset.x = 1 + offset.x;
	}
}
