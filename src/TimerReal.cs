/*
 * Times a duration against Time.realtimeSinceStartup, so pausing or scaling game time does not
 * affect it. Being a struct with readonly fields, a copy behaves exactly like the original. The
 * implicit bool conversion is true while the timer is still running, so "while (timer)" loops
 * until it expires. Execute and Wait drive the same expiry check from a coroutine started through
 * Coroutines.Run.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// A timer structure that uses Time.realtimeSinceStartup and never has pause issues. It's a struct
/// so you aren't run over by the GC.
/// Specify the duration in the constructor, then cast the timer to boolean to check if it's time or not.
/// Over/underflowing timers will return negative/over 1 values. You can keep checking afterwards.
/// </summary>
public struct TimerReal {
    public delegate bool TimedAnimation(float progress);

    public readonly float startTime;
    public readonly float duration;

    public TimerReal(float d) {
        startTime = Time.realtimeSinceStartup;
        duration = d;
    }

    public float time { get {
        return Time.realtimeSinceStartup - startTime;
    } }

    /// <summary>
    /// Always available in case you don't start the timer based on realtime!
    /// </summary>
    public float remaining { get {
        return duration - time;
    } }

    /// <summary>
    /// Unclamped: 3 seconds into a 2-second timer gives 1.5.
    /// </summary>
    public float progress { get {
        if (duration == 0) {
            // stops div by 0.. makes sense for completion time of 0 to be 100%
            return 1;
        }

        return time / duration;
    } }

    public bool expired { get {
        // A zero duration is expired from the moment the timer is made.
        return Time.realtimeSinceStartup >= startTime + duration;
    } }

    /// <summary>
    /// Start a coroutine to execute the provided function until the timer is expired.
    /// A reference is provided to the current timer if you want to stop the coroutine yourself.
    /// </summary>
    public Coroutine Execute(TimedAnimation animationFunc) {
        return Coroutines.Run(ExecuteImpl(animationFunc));
    }
    IEnumerator ExecuteImpl(TimedAnimation animationFunc) {
       // The callback's bool result is ignored. It is not called after expiry, so it may never see
       // progress 1.
       while (!expired) {
            animationFunc(progress);
            yield return null;
        }
    }

    public Coroutine Wait() {
        return Coroutines.Run(WaitImpl());
    }
    IEnumerator WaitImpl() {
        while (!expired) {
            yield return null;
        }
    }

    /// <summary>
    /// Implicit bool operator for the timer to reduce clutter in comparisons. Check if(!timer.expired) all you want!
    /// </summary>
    /// <param name="m">M.</param>
    public static implicit operator bool(TimerReal m) {
        return !m.expired;
    }
}
