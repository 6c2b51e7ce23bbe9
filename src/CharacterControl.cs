/*
 * Moves the player's parent within limits around the spline transform from the horizontal and
 * vertical input axes, blending directional animations to match, and runs the game-over slowdown
 * when Die is received.
 */
using UnityEngine;
using System.Collections;

public class CharacterControl : MonoBehaviour {
	public float speed = 10f;
	public float maxHeight = 7.0f;

	FollowSpline spline;

	float maxWidth;

	Transform splineTransform;

	AnimationProperties props;
	Animation anim;

	Transform parent;

	void Start () {
		spline = Utils.GetComponentInParents<FollowSpline> (transform);
		props = GetComponentInChildren<AnimationProperties> ();
		anim = GetComponentInChildren<Animation> ();
		// The width limit follows the screen shape: with maxHeight 7 and a 16:9 camera, maxWidth
		// is about 12.4.
		maxWidth = maxHeight * Camera.main.aspect;

		splineTransform = spline.transform;

		anim.Blend ("straight", 1f, props.GetFadeInTime("straight"));
		parent = transform.parent;
	}

	void Die() {
		StartCoroutine("SlowDown");
	}

	/// <summary>
	/// Eases spline following to a stop over 2.5 seconds while the music fades, then fades the
	/// screen to black before calling CharacterStats.GameOver.
	/// </summary>
	IEnumerator SlowDown() {
		Channels.FadeVolumeForChannel ("music", 0f, 4.5f);

		gameObject.GetComponentInChildren<Animation> ().CrossFade ("gameover", 0.3f);

		var timer = new Timer (2.5f);
		while (timer) {
			spline.followFactor = 1f-timer.progress;
			yield return null;
		}

		Fader.color = Color.black;
		Fader.Clear();
		yield return Fader.FadeOut(2f);

		gameObject.GetComponent<CharacterStats>().GameOver();
	}
	
	void Update () {
		if (GameSettings.gameOver) {
			return;
		}

		var right = splineTransform.right;
		var up = splineTransform.up;

		var sPos = splineTransform.position;
		var pPos = parent.position - sPos;

		// Each axis step is clamped on its own, against maxWidth or maxHeight, and only the two
		// resulting deltas are added to the parent position.
		var newPos = pPos + Input.GetAxis("Horizontal") * right * Time.deltaTime * speed;
		var vertPos = pPos + Input.GetAxis("Vertical") * up * Time.deltaTime * speed;

		newPos = Utils.ClampVector (newPos, maxWidth);
		vertPos = Utils.ClampVector(vertPos, maxHeight);

		var delta = newPos - pPos;
		var vert = vertPos - pPos;

		if (Input.GetAxis ("Horizontal") > 0) {
						anim.Blend ("right", Input.GetAxis ("Horizontal"), props.GetFadeInTime ("right"));
		}

		if (Input.GetAxis ("Horizontal") < 0) {
			anim.Blend ("left", -Input.GetAxis ("Horizontal"), props.GetFadeInTime ("left"));
		}

		if (Input.GetAxis ("Vertical") > 0) {
			anim.Blend ("up", Input.GetAxis ("Vertical"), props.GetFadeInTime ("up"));
		}
		
		if (Input.GetAxis ("Vertical") < 0) {
			anim.Blend ("down", -Input.GetAxis ("Vertical"), props.GetFadeInTime ("down"));
		}

		parent.position += delta + vert;
	}
}
