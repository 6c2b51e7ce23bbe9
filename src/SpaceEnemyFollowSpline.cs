/*
 * Computes a spline position a fixed distance ahead of the player for an enemy to follow. Awake
 * turns distanceFromPlayer into a fraction of the player's curve length, and OnActivate starts
 * Blend, which raises blend from 0 to 1 over blendTime so the enemy eases from where it is onto
 * the spline.
 */
using System.Collections;
using UnityEngine;

public class SpaceEnemyFollowSpline : MonoBehaviour {
	public float distanceFromPlayer = 10;
	public float blendTime = 3;
	
	private float distanceStep;
	private Radius radius;
	private float blend;
	
	void Awake() {
		radius = GetComponentInChildren<Radius>();
		// A distance of 10 on a curve of length 200 gives a step of 0.05.
		distanceStep = distanceFromPlayer / radius.player.curve.curve.length;
	}
	
	void OnActivate() {
		StartCoroutine(Blend(blendTime));
	}
	
	void OnDeactivate() {
	}
	
	IEnumerator Blend(float duration) {
		Timer timer = new Timer(duration);
		while (timer) {
			blend = timer.progress;
			yield return null;
		}
		blend = 1;
	}
	
	public void GetSplinePosition(out float time, out Vector3 position, out Vector3 direction) {
		// The modulo wraps past the end of the curve: progress 0.97 plus a step of 0.05 gives
		// 0.02.
		time = radius.player.curve.curve.Reparameterize((radius.player.currentProgress + distanceStep) % 1, 15);
		position = radius.player.curve.curve.Evaluate(time);
		direction = radius.player.curve.curve.Derivative(time);
		if (blend < 1) {
			position = Vector3.Lerp(transform.position, position, blend);
		}
	}
}
