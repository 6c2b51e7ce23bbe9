/*
 * Moves an agent toward a target navigator across a navigation mesh and keeps it on the ground.
 * Each Update asks GetVelocity for a path-following step, adds the forces queued since the last
 * frame, and lets PerformObstacleAvoidance bend the result around obstacles or clamp it to the
 * mesh. The step is then limited to one frame of speed, applied to the position, used to turn the
 * agent and grounded. The path is re-planned with the shared A* instance only when the target
 * moves into a different polygon. SetSpeeds must be called before anything moves, since
 * currentSpeed starts at zero.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class AINavigation : NavigatorBase, FlockMember {
	public LayerMask	surfaceLayers; 
	public NavigationMesh navigationMesh;
	public float baseSpeed = 6F;
	public float baseTurnSpeed = 3F;
	public float moveThreshold = 0.01F;
	public float slowDistance = 1F;
	public float groundRaycastDistance = 5F;
	private NavigationPolygon targetPolygon;
	private List<AStarNode> path;
	private Line currentLine;

	/// <summary>
	/// Index into path of the polygon last found under the agent, reused while the agent stands on
	/// a polygon that is not in the path.
	/// </summary>
	private int nodeStore;

	/// <summary>
	/// Sum of the queue and repulse forces applied since the last Update, which clears it after
	/// moving.
	/// </summary>
	private Vector3 externalForce;
	private float currentSpeed;
	private float currentTurnSpeed;
	private float distanceToTarget;
	public int lookAheadAmount = 3;

	private int stuckCounter;
	private Vector3 prevWaypoint = Vector3.zero;

	private Vector3 velocityVector;
	private Vector3 _actualVelocity;
	private Navigator target;
	private bool _blocked;

	private Transform focus;

	public bool stuck {
		get {
			// Becomes true after six consecutive frames in which Update saw a step shorter than
			// 0.05 while more than 0.3 from the line's end.
			return stuckCounter > 5;
		}
	}
	public Vector3 desiredVelocity {
		get {
			return velocityVector;
		}
	}
	public Vector3 actualVelocity {
		get {
			return _actualVelocity;
		}
	}
	public float influenceRadius = 2.5F;
	public float influenceRange {
		get {
			return influenceRadius;
		}
	}
	
	public Navigator targetNavigator {
		get {
			return target;
		}
		set {
			// Assigning a target switches navigation on, but assigning null leaves isActive as it
			// was.
			if(value != null) {
				isActive = true;
			}
			target = value;
		}
	}
	public bool destinationReached {
		get {
			if(target == null) return true;

			// Measured on the horizontal plane only, so a target above or below still counts as
			// reached within slowDistance.
			Vector3 test = cachedTransform.position - targetNavigator.position;
			test.y = 0;

			return test.magnitude <= slowDistance;
		}
	}
	public bool destinationBlocked {
		get {
			return _blocked;
		}
	}

	public bool ground = true;

	void Start () {
		navigationMesh = NavigationMesh.RegisterNavigator(this);

		if(currentPolygon == null) {
			Debug.LogWarning("Enemy outside mesh!", gameObject);
		}

	}

	public void SetSpeeds(float speedPercentage, float turnPercentage) {
		currentSpeed = baseSpeed * speedPercentage;
		currentTurnSpeed = baseTurnSpeed * turnPercentage;
	}

	public static AStar aStar = new AStar();
	private Vector3 GetVelocity(out Vector3 direction) {
		if(target != null) {
			// A* is rerun only when the target changes polygon and that polygon is known, so a
			// target briefly off the mesh keeps the old path.
			if(target.currentPolygon != targetPolygon && target.currentPolygon != null) {
				targetPolygon = target.currentPolygon;
				path = aStar.GetPath(currentPolygon, targetPolygon, this);
			}

			if(path != null) {
				int i = path.IndexOf(currentPolygon);
				if(i < 0) {
					i = nodeStore;
				}

				nodeStore = i;

				// Caps the look-ahead at the final node: with i = 2, lookAheadAmount 3 and 4
				// nodes, this gives min(5, 3) = 3.
				int lookAhead = Mathf.Min(i + lookAheadAmount, path.Count - 1);

				currentLine = FindLine(i, lookAhead);

				direction = currentLine.destination - currentLine.origin;
				direction.y = 0;
				distanceToTarget = direction.magnitude;

				if(distanceToTarget == 0) {
					direction = Vector3.zero;
					return Vector3.zero;
				}

				direction /= distanceToTarget;
				
				// Slows down near the line's end: with slowDistance 1 and 0.5 left, t = 0.5 gives
				// half speed, and at 1 or more it is full speed.
				float t = Mathf.Clamp01(distanceToTarget / slowDistance);
				_blocked = false;

				return direction * currentSpeed * Time.deltaTime * t;
			}
			else {
				// A target with no path marks the destination blocked, and the agent then moves
				// only by external forces.
				_blocked = true;
			}
		}
		
		direction = externalForce.normalized;
		return Vector3.zero;
	}
	
	private Vector3 PerformObstacleAvoidance(Vector3 moveVector, Vector3 direction) {
		RaycastHit hit;
		// Casts 10 units along the intended move on the Obstacle layer, and only reacts to hits
		// nearer than the end of the current line.
		if(Physics.Raycast(cachedTransform.position, moveVector, out hit, 10, Utils.GetLayer("Obstacle")) && currentLine != null) {
			if(hit.distance < currentLine.length) {
				Obstacle obstacle = hit.transform.GetComponent<Obstacle>();

				Vector3 w1, w2;
				Vector3 waypoint, other;

				try {
					Face currentFace = obstacle.GetFace(hit.normal);
					currentFace.GetWaypoints(out w1, out w2, influenceRange);
				}
				catch(Exception ex) {
					Debug.Log(ex, hit.transform.gameObject);
					// If the face or its waypoints can't be obtained, both candidates fall back to
					// the previous waypoint so the agent keeps its detour.
					w1 = prevWaypoint;
					w2 = prevWaypoint;
				}
				
				// Keeps the waypoint chosen on earlier frames so the agent does not flip between
				// the two sides of an obstacle; otherwise it takes the side nearer the line's
				// destination.
				if(prevWaypoint == w1) {
					waypoint = w1;
					other = w2;
				}
				else if(prevWaypoint == w2) {
					waypoint = w2;
					other = w1;
				}
				else if(Vector3.Distance(w1, currentLine.destination) < Vector3.Distance(w2, currentLine.destination)) {
					waypoint = w1;
					other = w2;
				}
				else {
					waypoint = w2;
					other = w1;
				}

				// If the mesh would cut the original move short, that side leads off the mesh, so
				// the other corner is used.
				if(navigationMesh.ClampMoveVector(this, moveVector) != moveVector) {
					waypoint = other;
				}

				moveVector = waypoint - cachedTransform.position;
				prevWaypoint = waypoint;

				// The detour always moves at full speed, without the slow-down applied near the
				// destination.
				return moveVector.normalized * currentSpeed * Time.deltaTime;
			}
		}
		
		// Clearing the remembered waypoint once no obstacle is in the way lets the next obstacle
		// pick its side afresh.
		prevWaypoint = Vector3.zero;
		return navigationMesh.ClampMoveVector(this, moveVector);
	}

	void OnDestroy() {
		navigationMesh.UnregisterNavigator(this);
	}

	void Update () {
		if(!isActive) return;

		Vector3 direction;
		velocityVector = GetVelocity(out direction);
		_actualVelocity = externalForce + velocityVector;
		_actualVelocity = PerformObstacleAvoidance(_actualVelocity, direction);

		float awayClamper = _actualVelocity.magnitude;
		// Caps one frame's move at currentSpeed * deltaTime: at speed 6 and 0.02 s this is 0.12,
		// however large the external force.
		if(awayClamper > currentSpeed * Time.deltaTime) {
			_actualVelocity = _actualVelocity / awayClamper * currentSpeed * Time.deltaTime;
		}
		// Compares the magnitude before the cap, so tiny drifts below moveThreshold are dropped
		// completely.
		if(awayClamper < moveThreshold) {
			_actualVelocity = Vector3.zero;
		}
		cachedTransform.position += _actualVelocity;

		// A focus overrides the facing direction, so the agent can turn toward something while
		// moving along its path.
		if(focus != null) {
			direction = focus.position - cachedTransform.position;
			direction.y = 0;
			direction = direction.normalized;
		}
		
		if(direction != Vector3.zero) {
			cachedTransform.forward = Vector3.Lerp(cachedTransform.forward, direction, Time.deltaTime * currentTurnSpeed);
		}

		if(ground) {
			Ground();
		}
		
		externalForce = Vector3.zero;
		
		if(distanceToTarget > 0.3F && _actualVelocity.magnitude < 0.05F) {
			stuckCounter++;
		}
		else {
			stuckCounter = 0;
		}

	}

	private void Ground() {
		RaycastHit hit;

		// Casts down from groundRaycastDistance above the agent, so it also finds ground a little
		// higher than its current height, and then copies only the hit's height.
		if(Physics.Raycast(cachedTransform.position + Vector3.up * groundRaycastDistance, -Vector3.up, out hit, 100F, surfaceLayers)) {
			Vector3 correct = cachedTransform.position;
			correct.y = hit.point.y;

			cachedTransform.position = correct;
		}
	}

	/// <summary>
	/// Builds the line for the final step of the look-ahead. It goes to the target itself when the
	/// last node is the path's end, and to the node's playerPosition otherwise.
	/// </summary>
	private Line FindLastStep(NavigationPolygon cur, NavigationPolygon last, bool lookingAtLastNode) {
		Line lastDistance = null;

		if(lookingAtLastNode == true) {
			lastDistance = new Line(cachedTransform.position, target.position);
		}
		else {
			lastDistance = new Line(cachedTransform.position, last.playerPosition);
		}
		
		PolygonEdge lastIntersect = cur.GetEdgeIntersect(lastDistance, this);

		if(lastIntersect != null) {
			// the last navigator is reachable
			return lastDistance;
		}
		else {
			// the last navigator is unneccesary, clamp to the shared edge
			PolygonEdge neighbour = NavigationPolygon.GetNeighbourEdge(cur, last);

			// Keeps the crossing point between 10% and 90% along the shared edge, so an
			// intersection at 0.95 becomes 0.9 and the agent stays clear of the corners.
			float percent = Mathf.Clamp(neighbour.GetEdgeIntersect(lastDistance), 0.1F, 0.9F);

			Vector3 onEdge = neighbour.from.position + (neighbour.to.position - neighbour.from.position) * percent;

			return new Line(cachedTransform.position, onEdge);
		}
	}

	/// <summary>
	/// Finds the farthest node within the look-ahead that a straight line can reach. It walks
	/// polygon to polygon along the line, and retries with one node less whenever the line leaves
	/// the mesh. The recursion ends at currentNode + 1 or when the look-ahead is not ahead of the
	/// current node.
	/// </summary>
	private Line FindLine(int currentNode, int lookAhead) {
		NavigationPolygon cur = (NavigationPolygon)path[currentNode];
		NavigationPolygon last = (NavigationPolygon)path[lookAhead];

		bool ourTarget = lookAhead == path.Count - 1;
		// True when the agent is already on the last node of the path, because lookAhead is capped
		// at the final index.
		bool backwards = lookAhead <= currentNode;

		if(lookAhead == currentNode + 1) {
			return FindLastStep(cur, last, ourTarget);
		}
		else {
			if(backwards == true) {
				return new Line(cachedTransform.position, (ourTarget ? target.position : cur.playerPosition));
			}
			else {
				Line check = new Line(cachedTransform.position, ourTarget ? target.position : last.playerPosition);

				while(cur != last) {
					PolygonEdge intersection = cur.GetEdgeIntersect(check, this);
					
					if(intersection == null) {
						return FindLine(currentNode, lookAhead - 1);
					}
					else {
						cur = intersection.polygon;
					}
				}

				return check;
			}
		}
	}
	
	public void FocusOn(GameObject go) {
		focus = go.transform;
	}
	public void FocusOn() {
		if(target != null) {
			focus = target.connectedTransform;
		}
	}
	public void FocusOff() {
		focus = null;
	}

	/// <summary>
	/// Both force kinds add to the same horizontal sum and last only until the next Update.
	/// </summary>
	public void ApplyQueueForce(Vector3 force) {
		force.y = 0;
		externalForce += force;
	}

	public void ApplyRepulseForce(Vector3 force) {
		force.y = 0;
		externalForce += force;
	}

	void OnDrawGizmosSelected () {
		Gizmos.color = Color.yellow;

		if(path == null) {
			if(Application.isPlaying) {
				Gizmos.DrawSphere(cachedTransform.position, 0.5F);
			}
			
			return;
		}

		for (int i = 0; i < path.Count - 1; i++) {
			int j = i + 1;
			Gizmos.DrawLine(((NavigationPolygon)path[i]).playerPosition, ((NavigationPolygon)path[j]).playerPosition);
		}

		if(currentLine == null) return;

		Gizmos.color = Color.red;
		Gizmos.DrawLine(currentLine.origin, currentLine.destination);
	}
}
