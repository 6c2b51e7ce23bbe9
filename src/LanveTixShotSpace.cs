/*
 * An auto-targeting shooter. Each frame it picks, as its target, the closest activated
 * SelectionRadius within range that lies on the forward side of its parent. While Fire1 is held,
 * the Firing coroutine shoots bullets toward that target in time with the shoot animation. Each
 * change of target restarts ScaleIn, which shrinks the padding of the highlight box that OnGUI
 * draws around the target.
 */
using UnityEngine;
using System.Collections;

public class LanveTixShotSpace : MonoBehaviour {

	public GameObject shotPrefab;
	public Transform shotSource;
	public float repeatRate = 0.2f;
	public GUIStyle focusStyle;

	ManagedClip shotSound;
	float lastBulletTime;

	public float range = 50f;
	public float shootAnimFrac = 0.7f;
	public float power = 1000f;

	CharacterStats charStats;

	Vector3 aimDirection {
		get {
			return transform.forward;
		}
	}

	Vector3 aimVector;

	Vector3 targetDirection {
		get {
			if (_target != null) {
				return (aimVector);
			}
			else return aimDirection;
		}
	}

	/// <summary>
	/// Padding in pixels added around the target's screen box. It is set to 60 on each target
	/// change and eased toward 0.
	/// </summary>
	float scale = 0.8f;

	GameObject _target;
	GameObject target {
		get {
			return _target;
		}
		set {
			// ScaleIn is only restarted when the target actually changes, so setting the same
			// target every frame keeps the animation going.
			if (value != _target) {

				_target = value;
				StopCoroutine("ScaleIn");
				StartCoroutine("ScaleIn");
			}
		}
	}

	void Start() {
		shotSound = ManagedAudio.GetClip("shoot");
		props = GetComponentInChildren<AnimationProperties>();
		anim = GetComponentInChildren<Animation>();
		charStats = GetComponent<CharacterStats>();
	}

	void Die() {
		interrupt = true;
	}

	bool interrupt;
	bool running;

	IEnumerator Firing() {

		// The running flag keeps a single firing loop. A second Fire1 press while it runs does
		// nothing.
		if (running) yield break;
		running = true;
		interrupt = false;

		float transpired = Time.time - lastBulletTime;

		if (transpired < repeatRate) {
			yield return new WaitForSeconds(repeatRate - transpired);				
		}

		while (!interrupt) {

			anim.CrossFade("shoot", props.GetFadeInTime("shoot"));

			// Waits for the shootAnimFrac part of the clip's play time. Example: a 1 s clip at
			// speed 1 with 0.7 fires after 0.7 s, then waits the remaining 0.3 s.
			yield return new WaitForSeconds(shootAnimFrac * anim["shoot"].length/anim["shoot"].speed);

			GameObject go = (GameObject)Instantiate(shotPrefab, shotSource.position, Quaternion.identity);
			BulletControl c = go.GetComponent<BulletControl>();
			c.Ignore(gameObject);
			c.target = target;
			go.rigidbody.AddForce(targetDirection * power * GameSettings.speedFactor);
			go.transform.forward = targetDirection;

			lastBulletTime = Time.time;

			shotSound.PlayOnce();

			yield return new WaitForSeconds((1f - shootAnimFrac) * anim["shoot"].length/anim["shoot"].speed);

		}

		running = false;
		anim.Blend("shoot", 0f, props.GetFadeInTime("shoot"));
	}

	void Update() {

		if (GameSettings.gameOver || !charStats.alive) {
			interrupt = true;
			return;
		}

		if (Input.GetButtonDown("Fire1")) {

			StartCoroutine("Firing");

		}

		if (Input.GetButtonUp("Fire1")) {
			interrupt = true;
		}

		// Candidates are compared by the distance between this object's offset from its parent and
		// the position minus the path base that PathSegment reports.
		Vector3 x = transform.position - transform.parent.position;
		Vector3 normal = transform.parent.forward; 
		var plane = new Plane(normal, transform.parent.position);
		GameObject[] ens = GameObject.FindGameObjectsWithTag("SelectionRadius");

		float minDistance = float.PositiveInfinity;
		GameObject most = null;

		foreach (GameObject other in ens) {
			Transform t = other.transform;
			if (!plane.GetSide(t.position)) continue;
			if (Vector3.Distance(t.position, transform.parent.position) > range) continue;

			var radius = other.GetComponent<SelectionRadius>();
			if (!radius.activated) continue;

			PathSegment temp = Utils.GetComponentInParents<PathSegment>(t);
			Vector3 pathBase = t.position - temp.GetPathBase(t);

			float dist = Vector3.Distance(pathBase, x);

			if (dist < minDistance) {						
				minDistance = dist;
				most = other;
			}
		}

		// A target is only locked when the best candidate is closer than 8. Otherwise the target
		// is cleared.
		if (minDistance < 8f) {
			target = most;

			aimVector = (_target.transform.position - shotSource.position).normalized; 
		}
		else target = null;
	}

	AnimationProperties props;
	Animation anim;

	/// <summary>
	/// Solves |diff + targetDirection·targetSpeed·t| = sourceSpeed·t as a quadratic in t and uses
	/// the smallest positive root. The intercept point goes into sourceDirection, which becomes a
	/// unit direction from the source. It returns false when the speeds are equal (a = 0), when
	/// there is no real root, or when no root is positive. Example: a still target at (10,0,0),
	/// source at the origin with speed 5, gives roots -2 and 2; t = 2, direction (1,0,0).
	/// </summary>
	public static bool CalculateInterceptVector(Vector3 sourcePosition,
											out Vector3 sourceDirection,
											float sourceSpeed,
											Vector3 targetPosition,
											Vector3 targetDirection,
											float targetSpeed) {
		
		sourceDirection = Vector3.zero;

		Vector3 diff = targetPosition - sourcePosition;

		float a = (targetSpeed * targetSpeed - (sourceSpeed * sourceSpeed));
		float b = 2 * targetSpeed * Vector3.Dot(targetDirection, diff);
		float c = diff.sqrMagnitude;

		float disc = (b * b - (4 * a * c));

		if (a == 0 || disc < 0) {
			return false;
		}

		float root = Mathf.Sqrt(disc);

		float t1 = (-b + root) / (2 * a);
		float t2 = (-b - root) / (2 * a);

		if (t1 > 0 && (t1 < t2 || t2 <= 0)) {
			sourceDirection = targetPosition + (targetDirection * targetSpeed * t1);
		}
		else if (t2 > 0) {
			sourceDirection = targetPosition + (targetDirection * targetSpeed * t2);
		}		
		else {
			return false;
		}

		sourceDirection = (sourceDirection - sourcePosition).normalized;

		return true;
	}

	/// <summary>
	/// Runs until the target changes, easing scale toward 0 by deltaTime·3 each frame.
	/// </summary>
	IEnumerator ScaleIn() {
		
		GameObject myTarget = target;
		scale = 60f;

		while (target == myTarget) {

			scale = Mathf.Lerp(scale, 0f, Time.deltaTime * 3f);			
			yield return null;

		}
	}

	void OnGUI() {

		if (target != null && !GameSettings.gameOver) {

			Rect bounds = Utils.GetScreenBBX(target, 0.8f);

			bounds.x -= scale/2f;
			bounds.y -= scale/2f;
			bounds.width += scale;
			bounds.height += scale;

			GUI.Box(bounds, string.Empty, focusStyle);
		}
		else if (GameSettings.gameOver) {
			enabled = false;
		}
	}
}
