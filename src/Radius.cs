/*
 * Tracks which path segment an object is in as it moves along the player's spline. Unless doNotAdd
 * is set, it keeps itself listed in the current segment's contains list. Every public accessor
 * initializes on first use, so other components can read it before Start runs. Initialization
 * finds the player's FollowSpline and the spawner, picks the parent segment or else the closest
 * one, and schedules UpdateSegments to repeat. UpdateSegments projects the position onto the
 * spline. Once the object is more than half a segment past the current one, it moves current and
 * next one segment in the direction of travel.
 */
using UnityEngine;

public class Radius : MonoBehaviour
{
	public float radius = 0;
	public Vector3 center = Vector3.zero;
	public float updateFrequency = 0.3f;
	FollowSpline _player;
	public FollowSpline player
	{
		get
		{
			if (!initialized)
			{
				Initialize ();
			}

			return _player;
		}
	}
	SpawnSegments spawner;
	PathSegment segment;
	PathSegment current;
	PathSegment next;
	bool _activated = true;
	Transform trans;
	Vector3 lastPosition;
	public bool doNotAdd = false;

	public PathSegment sourceSegment
	{
		get
		{
			if (!initialized)
			{
				Initialize ();
			}

			return segment;
		}
	}

	public PathSegment currentSegment
	{
		get
		{
			if (!initialized)
			{
				Initialize ();
			}

			return current;
		}
	}

	public PathSegment nextSegment
	{
		get
		{
			if (!initialized)
			{
				Initialize ();
			}

			return next;
		}
	}

	public Vector3 position
	{
		get
		{
			if (!initialized)
			{
				Initialize ();
			}

			return trans.position + center;
		}
	}

	public bool activated
	{
		get
		{
			if (!initialized)
			{
				Initialize ();
			}

			return _activated;
		}

		set
		{
			if (!initialized)
			{
				Initialize ();
			}

			_activated = value;
		}
	}

	private bool initialized = false;

	void Start ()
	{
		if (!initialized)
		{
			Initialize ();
		}
	}

	void Initialize ()
	{
		initialized = true;

		GameObject p = GameObject.FindWithTag ("Player");

		_player = Utils.GetComponentInParents<FollowSpline> (p.transform);
		spawner = GameObject.FindWithTag ("Spawner").GetComponent<SpawnSegments> ();

		trans = transform;
		lastPosition = trans.position;

		// A segment among the parents takes priority; the closest-segment search is only the
		// fallback.
		segment = Utils.GetComponentInParents<PathSegment> (transform);

		if (segment == null)
		{
			segment = spawner.FindClosestSegment (transform.position);
		}

		current = segment;
		next = spawner.GetNext (current);

		if (!doNotAdd)
		{
			current.contains.Add (this);
		}

		// Objects set up in the first 100 frames get a random first delay of 0.1 to 2 seconds;
		// later ones start at once. After that, every object repeats every updateFrequency
		// seconds.
		InvokeRepeating ("UpdateSegments", Time.frameCount > 100 ? 0f : Random.Range (0.1f, 2.0f), updateFrequency);
	}

	/// <summary>
	/// Signed distance from b to a along a looping curve, taking the wrap-around route when it is
	/// shorter. Example: with length 100, a 5 and b 95, simple is -90 and loop is 10, so 10 is
	/// returned.
	/// </summary>
	float GetDist (float a, float b)
	{
		float simple = a - b;
		float loop = a + player.curve.curve.length - b;
		return Mathf.Abs (loop) < Mathf.Abs (simple) ? loop : simple;
	}

	/// <summary>
	/// Moves this object's entry from the old current segment's list to the new one. Both steps use
	/// the same doNotAdd test, so membership stays in step.
	/// </summary>
	void SetCurrentAndNext (PathSegment c, PathSegment n)
	{
		if (!doNotAdd)
		{
			current.contains.Remove (this);
		}

		current = c;
		next = n;

		if (!doNotAdd)
		{
			current.contains.Add (this);
		}
	}

	/// <summary>
	/// Passing false resets current and next to the source segment; passing true changes nothing.
	/// </summary>
	void SetActive (bool to)
	{
		if (!to)
		{
			SetCurrentAndNext (segment, spawner.GetNext (segment));
		}
	}

	void UpdateSegments ()
	{
		float closenessThreshold = 0.5f;

		// If the object has not moved, delta is zero, the dot product below is 0, and the backward
		// branch is used.
		Vector3 delta = (trans.position - lastPosition).normalized;

		bool forward = Vector3.Dot (delta, current.transform.forward) > 0;

		float cd, time;
		player.curve.curve.ClosestPointOnCurve (trans.position, 25, out cd, out time);

		// The closest point's time value is used as a fraction of the curve length. The cd value
		// from the search is overwritten just below.
		float dist = time * player.curve.curve.length;

		cd = forward
		     ? GetDist (dist, current.curvePosition)
		     : GetDist (current.curvePosition, dist);

		// Example: a segment 20 long at curve position 100, with the object moving forward at 111.
		// cd is 11, which is above 10, so the next segment becomes current.
		if (cd > current.length * closenessThreshold)
		{
			if (forward)
			{
				SetCurrentAndNext (spawner.GetNext (current), spawner.GetNext (spawner.GetNext (current)));
			}
			else
			{
				// Going backward, next is set to the segment before the new current one, so next
				// always lies in the direction of travel.
				SetCurrentAndNext (spawner.GetPrev (current), spawner.GetPrev (spawner.GetPrev (current)));
			}
		}

		lastPosition = trans.position;
	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere (transform.position + center, radius);

		if (current != null)
		{
			Gizmos.color = new Color (0, 0, 1, 0.2f);
			Gizmos.matrix = current.transform.localToWorldMatrix;
			Gizmos.DrawCube (Vector3.zero, new Vector3 (current.radius, current.radius, current.length));
		}

		if (next != null)
		{
			Gizmos.color = new Color (1, 0, 1, 0.2f);
			Gizmos.matrix = next.transform.localToWorldMatrix;
			Gizmos.DrawCube (Vector3.zero, new Vector3 (next.radius, next.radius, next.length));
		}
	}
}
