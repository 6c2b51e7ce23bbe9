/*
 * Tracks which activators lie within each sleeper's range and calls OnEnterRange or OnExitRange
 * only when that changes. The system registers itself as the static instance in Awake, and Start
 * launches a coroutine that keeps re-checking all sleepers while spreading the work over several
 * frames. Subscribing a sleeper checks it against current activators at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RangeBase : MonoBehaviour, RangeEntity
{
    public float sleepRange;

    private Transform _cached;
    protected Transform cachedTransform
    {
        get
        {
            // Caches the Transform on first use so later position and gizmo reads reuse it.
            if (_cached == null) _cached = transform;
            return _cached;
        }
    }

    public Vector3 position { get { return cachedTransform.position; } }
    public float range { get { return sleepRange; } }

    public virtual void OnEnterRange(RangeEntity other)
    {
    }

    public virtual void OnExitRange(RangeEntity other)
    {
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0f, 0.2f, 0.8f, 0.5f);
        int steps = 25;
        Vector3 s = cachedTransform.forward * range;
        // Draws the range as a 25-segment circle on the XZ plane, starting and ending at the
        // forward direction.
        for (int i = 1; i <= steps; ++i)
        {
            Vector3 c = Quaternion.Euler(0, (float)i / steps * 360, 0) * cachedTransform.forward * range;
            Gizmos.DrawLine(position + s, position + c);
            s = c;
        }
    }
}



public class RangeSystem : MonoBehaviour
{
    public static RangeSystem instance;

    public int numberOfGroups = 5;

    List<RangeEntity> sleepers = new List<RangeEntity>();
    List<RangeEntity> activators = new List<RangeEntity>(1);

    /// <summary>
    /// Per sleeper, the activators currently inside its range; it is what lets callbacks fire on
    /// transitions rather than every check.
    /// </summary>
    Dictionary<RangeEntity, List<RangeEntity>> lookup = new Dictionary<RangeEntity, List<RangeEntity>>();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        StartCoroutine(UpdateRange());
    }

    public void SubscribeSleeper(RangeEntity s)
    {
        // Dictionary.Add throws if the same sleeper subscribes twice.
        lookup.Add(s, new List<RangeEntity>(1));
        sleepers.Add(s);
        UpdateDistance(s);
    }

    public void SubscribeActivator(RangeEntity a)
    {
        activators.Add(a);
    }

    public void UnsubscribeSleeper(RangeEntity s)
    {
        lookup.Remove(s);
        sleepers.Remove(s);
    }

    public void UnsubscribeActivator(RangeEntity a)
    {
        activators.Remove(a);
    }

    void UpdateDistance(RangeEntity sleeper)
    {
        foreach (RangeEntity a in activators)
        {
            float d = Vector3.Distance(a.position, sleeper.position);
            // Strictly less than range counts as inside; an activator exactly at range distance
            // counts as outside.
            if (d < sleeper.range)
            {
                if (!lookup[sleeper].Contains(a))
                {
                    lookup[sleeper].Add(a);
                    sleeper.OnEnterRange(a);
                }
            }
            else
            {
                if (lookup[sleeper].Contains(a))
                {
                    lookup[sleeper].Remove(a);
                    sleeper.OnExitRange(a);
                }
            }
        }
    }

    IEnumerator UpdateRange()
    {
        while (true)
        {
            // Sleepers are checked in chunks with a frame yield after each; 23 sleepers and 5
            // groups give chunks of 4, so a pass spans six frames.
            int groupSize = Mathf.Max(2, sleepers.Count / numberOfGroups);
            int cnt = 0;
            for (int idx = 0; idx < sleepers.Count; ++idx)
            {
                UpdateDistance(sleepers[idx]);
                if (++cnt % groupSize == 0) yield return null;
            }
            // in case there are no sleepers
            yield return null;
        }
    }
}
