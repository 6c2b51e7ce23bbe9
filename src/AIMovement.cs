/*
 * Drives an AIObject's navigation through movement modes. Each public mode method stops the
 * running coroutine and sets target, distance and speed. It then starts one polling coroutine
 * whose handle a caller can yield on until that mode ends. Melee modes steer straight at the
 * target and push away when closer than desiredDistance. Ranged and stumble modes steer to a
 * private waypoint placed near desiredDistance from the target. The two While modes switch
 * navigation off and record any unused time in remaining.
 */
using UnityEngine;
using System.Collections;

public class AIMovement : MonoBehaviour {
	
	AIMoveType _moveType;

	AIObject ai;

	/// <summary>
	/// The waypoint is created once in Awake and only ever relocated; target is the Navigator the
	/// current mode measures distance against.
	/// </summary>
	Navigator waypoint, target;
	[HideInInspector]
	public float remaining;

	float desiredDistance, duration;

	public float tolerance = 2f;
	/// <summary>
	/// Fraction of desiredDistance setting the band CheckRangedWait holds in: with 0.4 and distance
	/// 10 the AI waits while 4 &lt; dist &lt; 14.
	/// </summary>
	public float rerangeFactor = 0.4f;
	/// <summary>
	/// Set when the waypoint lands too close or fails to relocate, or when navigation reports
	/// stuck; only CheckRangedWait clears it.
	/// </summary>
	bool stuck;
	public float randomDirectionOffset = 25f;
	
	// Use this for initialization
	void Awake() {
		ai = GetComponent<AIObject>();
		waypoint = SimpleWaypoint.Create(transform.position, "DistancePoint");
	}

	void Start() {
		waypoint.travelLayers = ai.navigation.travelLayers;
		// Needed because the moveType setter pushes speeds only when the value changes, so the
		// initial type would otherwise never be applied.
		UpdateSpeed();
	}

	public AIMoveType moveType {
		get { return _moveType; }
		set {
			if(_moveType != value) {
				_moveType = value;
				UpdateSpeed();
			}
		}
	}

	public bool isStuck {
		get { return stuck; }
	}

	/// <summary>
	/// Walks straight to tgt; the coroutine ends within 0.4 units of it or when the destination is
	/// blocked.
	/// </summary>
	public Coroutine SetWaypoint(Navigator tgt, AIMoveType speed) {
		StopAllCoroutines();
		target = tgt;
		ai.navigation.targetNavigator = tgt;
		desiredDistance = 0f;
		moveType = speed;
		remaining = 0f;
		return StartCoroutine("UpdateWaypoint");
	}

	public Coroutine SetMeleeTarget(Navigator tgt, float dist, AIMoveType speed) {
		StopAllCoroutines();
		target = tgt;
		ai.navigation.targetNavigator = tgt;
		desiredDistance = dist;
		moveType = speed;
		remaining = 0f;
		return StartCoroutine("UpdateMelee");
	}

	/// <summary>
	/// Uses whatever desiredDistance the previous mode call left, since this method does not set
	/// it.
	/// </summary>
	public Coroutine WhileInMelee(Navigator tgt, float dur) {
		StopAllCoroutines();
		target = tgt;
		ai.navigation.isActive = false;
		ai.navigation.targetNavigator = tgt;
		moveType = AIMoveType.stand;
		duration = dur;
		remaining = 0f;
		return StartCoroutine("WhileMelee");
	}

	public Coroutine SetRangedTarget(Navigator tgt, float dist, AIMoveType speed) {
		return SetRangedTarget(tgt, dist, speed, true);
	}

	public Coroutine SetRangedTarget(Navigator tgt, float dist, AIMoveType speed, bool setNewWaypoint) {
		StopAllCoroutines();
		target = tgt;
		// Navigation heads for the waypoint rather than the target, so the AI stops at range
		// instead of closing in.
		ai.navigation.targetNavigator = waypoint;
		desiredDistance = dist;
		moveType = speed;
		remaining = 0f;
		// Passing false keeps the waypoint where the previous call placed it.
		if(setNewWaypoint)
			SetWaypointPosition();

		return StartCoroutine("UpdateRanged");
	}

	public Coroutine WhileAtRange(Navigator tgt, float dur) {
		StopAllCoroutines();
		target = tgt;
		ai.navigation.isActive = false;
		ai.navigation.targetNavigator = tgt;
		moveType = AIMoveType.stand;
		duration = dur;
		remaining = 0f;
		return StartCoroutine("WhileRanged");
	}

	/// <summary>
	/// Moves toward a freshly placed waypoint for exactly dur seconds, whether or not it arrives.
	/// </summary>
	public Coroutine Stumble(Navigator tgt, float dist, float dur, AIMoveType speed) {
		StopAllCoroutines();
		target = tgt;
		ai.navigation.targetNavigator = waypoint;
		desiredDistance = dist;
		moveType = speed;
		duration = dur;
		remaining = 0f;
		SetWaypointPosition();
		return StartCoroutine("WhileStumble");
	}

	public void Freeze() {
		StopAllCoroutines();
		target = null;
		ai.navigation.isActive = false;
		ai.navigation.targetNavigator = null;
		moveType = AIMoveType.stand;
		remaining = 0f;
	}

	IEnumerator UpdateWaypoint() {
		while(true) {
			Vector3 v = dirToTarget;
			float dist = v.magnitude;

			if(dist < 0.4f || ai.navigation.destinationBlocked) {
				moveType = AIMoveType.stand;
				break;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}
	Vector3 dirToTarget {
		get {
			Vector3 v = target.position - transform.position;
			v.y = 0f;
			return v;
		}
	}

	Vector3 waypointToTarget {
		get {
			Vector3 v = target.position - waypoint.position;
			v.y = 0f;
			return v;
		}
	}

	/// <summary>
	/// Puts the waypoint desiredDistance from the target on the AI's side, turned by a random yaw
	/// of up to randomDirectionOffset degrees. The offset is clamped by the target's mesh; if it
	/// shrinks below 60%, e.g. 10 clamped to 5, stuck is set.
	/// </summary>
	void SetWaypointPosition() {
		Vector3 dirN = dirToTarget.normalized;

		// With no mesh under the target the waypoint and stuck flag stay as they were.
		if(target.currentMesh == null)
			return;


		if(randomDirectionOffset > 0f)
			dirN = Quaternion.Euler(0f, Random.Range(-randomDirectionOffset, randomDirectionOffset), 0f) * dirN;

		dirN = target.currentMesh.ClampMoveVector(target, -dirN * desiredDistance, ai.navigation.travelLayers);
		if(dirN.magnitude < desiredDistance*0.6f)
			stuck = true;
		if(!SimpleWaypoint.Relocate(waypoint, target.position + dirN)) {
			stuck = true;
		}
	}


	/// <summary>
	/// Returns true once within desiredDistance; with repulse it also pushes the AI away from the
	/// target on each check.
	/// </summary>
	bool CheckRange(bool repulse) {
		Vector3 v = dirToTarget;
		float dist = v.magnitude;
		v /= dist;
		
		if(repulse) {
			Range(-v, dist);
		}

		return (dist < desiredDistance);
	}

	bool CheckWaypointRange() {
		return ai.navigation.destinationReached;
	}

	bool CheckRangedWait() {
		Vector3 v = dirToTarget;
		float dist = v.magnitude;
		v /= dist;
		// Distance 10 and factor 0.4 give a waiting band of 4 to 14.
		bool isFar = dist > desiredDistance*rerangeFactor;
		bool isNear = dist < desiredDistance*(1f + rerangeFactor);
		if(!isNear)
			stuck = false;
		return isFar && isNear;
	}

	void Range(Vector3 dirN, float dist) {
		// Strength is (1 - dist/desired)^2 clamped at zero: desired 4 and dist 2 give 0.25, and at
		// or beyond desired it is 0.
		float strength = Mathf.Pow(1f - Mathf.Clamp01(dist / desiredDistance), 2f);
		ai.navigation.ApplyRepulseForce(dirN * strength);
	}

	IEnumerator UpdateMelee() {
		while(!CheckRange(true) && target.isReachable) {
			yield return new WaitForSeconds(0.1f);
		}
	}

	IEnumerator WhileMelee() {
		Timer timer = new Timer(duration);
		// A duration of 0 means no time limit, so only leaving range ends the wait.
		while(CheckRange(true) && (duration == 0f || timer)) {
			yield return new WaitForSeconds(0.1f);
		}

		remaining = duration == 0f? 0f : timer.remaining;
	}

	IEnumerator UpdateRanged() {
		// Ends on arrival or when stuck; navigation's stuck flag is read after each wait.
		while(!CheckWaypointRange() && !stuck) {
			yield return new WaitForSeconds(0.1f);
			if(ai.navigation.stuck) {
				stuck = true;
				break;
			}
		}
	}

	IEnumerator WhileRanged() {
		Timer timer = new Timer(duration);
		// Since && binds before ||, CheckRangedWait runs every tick even while stuck, so the wait
		// ends once the target moves past the near bound and clears stuck.
		while(CheckRangedWait() && (duration == 0f || timer) || stuck) {
			yield return new WaitForSeconds(0.1f);
		}

		remaining = duration == 0f? 0f : timer.remaining;
	}

	IEnumerator WhileStumble() {
		yield return new WaitForSeconds(duration);
	}

	void UpdateSpeed() {
		if(moveType == AIMoveType.walk) {
			ai.navigation.SetSpeeds(0.25f, 0.55f);
		} else if(moveType == AIMoveType.run) {
			ai.navigation.SetSpeeds(1f, 1f);
		} else {
			// Stand and any other type get the pair (0, 1).
			ai.navigation.SetSpeeds(0f, 1f);
		}
	}

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.magenta;
		if(waypoint != null)
			Gizmos.DrawSphere(waypoint.position, 0.4f);
	}
}
