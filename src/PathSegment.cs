/*
 * A stretch of the level path that switches its children on and off as the player approaches or
 * leaves. Start finds the segment's position along the FollowSpline curve. Update compares that
 * position with the player's current curve position. Crossing the scaled activation distance
 * broadcasts SetActive true or false to the children. When hasOrb is set, it also spawns or cleans
 * up one randomly picked PossibleRingOrb. Children use its distance and path helpers, and obstacle
 * avoidance reads its list of Radius objects. Initialize runs from whichever of Awake, contains or
 * hasOrb comes first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathSegment : MonoBehaviour
{
    public float activationDistance = 20.0f;
    public float length = 15f;
    public float radius = 7f;
    /// <summary>
    /// The negative starting value makes Update return early until Start stores the real curve
    /// position.
    /// </summary>
    private float _curvePosition = -1.5f;

    public float curvePosition
    {
        get
        {
            return _curvePosition;
        }
        set
        {
            _curvePosition = value;
        }
    }

    private bool initialized = false;

    private List<Radius> _contains;
    /// <summary>
    /// The getter initializes on demand, so other components can read the list before this
    /// segment's Awake has run.
    /// </summary>
    public List<Radius> contains
    {
        get
        {
            if(!initialized)
            {
                Initialize();
            }
			return _contains;
		}
    }
    [HideInInspector]
    private bool _hasOrb;
	public bool hasOrb
	{
		get
		{
			if(!initialized)
			{
				Initialize();
			}
			return _hasOrb;
		}
		set
		{
			if(!initialized)
			{
				Initialize();
			}
			_hasOrb = value;
		}
	}
    private FollowSpline target;
    private Transform targetTransform;
    private bool activated = false;

    void Awake()
    {
        if(!initialized)
        {
            Initialize();
        }
    }

    void Initialize()
    {
        initialized = true;
        // The segment length is added once, so with the defaults the threshold becomes 20 + 15 =
        // 35 before speedFactor scaling.
        activationDistance += length;
        activated = false;
        _contains = new List<Radius>();
        targetTransform = GameObject.FindWithTag("Player").transform;
        target = (FollowSpline)FindObjectOfType(typeof(FollowSpline));
        orbs = GetComponentsInChildren<PossibleRingOrb>();
    }

    void Start()
    {
        float offset;
        float pos;
        target.curve.curve.ClosestPointOnCurve(transform.position, 75, out offset, out pos);
        // pos is scaled by the curve length to get a distance along the curve, the unit that
        // target.currentPosition is compared in.
        _curvePosition = pos * target.curve.curve.length;
    }

    /// <summary>
    /// Returns the absolute difference of the two positions in either order. For example, 40 and 25
    /// give 15.
    /// </summary>
    public float GetCyclicDistance(float to, float from)
    {
        if(to < from)
        {
            return from - to;
        }
        return to - from;
    }

    public float GetDistanceToPlayer()
    {
        return GetCyclicDistance(curvePosition, target.currentPosition);
    }

    public Vector3 GetPathOffsetPlayer()
    {
        // This is the player object's offset from the FollowSpline object, which ActiveMine adds
        // to its own path base point.
        return targetTransform.position - target.transform.position;
    }

    public Vector3 GetPathBase(Transform t)
    {
        float offset;
        float pos;
        return target.curve.curve.ClosestPointOnCurve(t.position, 75, out offset, out pos);
    }

    public Vector3 GetPathDirection(Transform t)
    {
        float offset;
        float pos;
        target.curve.curve.ClosestPointOnCurve(t.position, 75, out offset, out pos);
        // The curve derivative at the closest parameter gives the path direction at that point. It
        // is returned without normalizing.
        return target.curve.curve.Derivative(pos);
    }

    PossibleRingOrb[] orbs;
    PossibleRingOrb picked;

    void Update()
    {
        if(curvePosition < 0f)
        {
            return;
        }
        var dist = GetDistanceToPlayer();
        // Activation uses <= and deactivation uses >, so at any distance exactly one state is
        // stable.
        if(!activated && dist <= (activationDistance * GameSettings.speedFactor))
        {
            activated = true;
            BroadcastMessage("SetActive", true, SendMessageOptions.DontRequireReceiver);
            if(hasOrb && orbs != null && orbs.Length > 0)
            {
                // One orb is picked per activation. It is kept in picked so the deactivation
                // branch can clean up the same one.
                picked = (PossibleRingOrb)Utils.PickRandom(orbs);
                picked.Spawn();
            }
        }
        else if(activated && dist > (activationDistance * GameSettings.speedFactor))
        {
            // Unity's object test is false for both null and destroyed orbs.
            if(picked)
            {
                picked.Cleanup();
            }
            picked = null;
            activated = false;
            BroadcastMessage("SetActive", false, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 0f, 0.5f);
        // The gizmo matrix puts the box in the segment's local space, with its length along local
        // z.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(radius, radius, length));
    }

    void OnDrawGizmosSelected()
    {
        // The list itself is read, so that drawing in the editor does not initialize the segment.
        if(_contains != null)
        {
            Gizmos.color = new Color(1f, 1f, 0f, 0.5f);
            foreach(var c in _contains)
            {
                Gizmos.DrawSphere(c.position, c.radius);
            }
        }
        Gizmos.color = new Color(1f, 1f, 0f, 1f);

        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(radius, radius, length));
    }
}
