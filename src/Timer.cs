/*
 * The game-time twin of TimerReal: times a duration against Time.time, so pausing (timeScale 0) or
 * slowing game time stops or slows it. A struct with readonly fields, so a copy behaves exactly like
 * the original. The implicit bool conversion is true while the timer is still running, so
 * "while (timer)" loops until it expires. default(Timer) has no duration and reads as expired.
 */
using UnityEngine;


/// <summary>
/// A timer structure that uses Time.time, so it follows the game's pause and time scale.
/// Specify the duration in the constructor, then cast the timer to boolean to check if it's time or not.
/// Over/underflowing timers will return negative/over 1 values. You can keep checking afterwards.
/// </summary>
public struct Timer {
    public readonly float startTime;
    public readonly float duration;

    public Timer(float d) {
        startTime = Time.time;
        duration = d;
    }

    /// <summary>
    /// Not clamped: a negative value is the time by which the timer has overrun.
    /// </summary>
    public float remaining { get {
        return duration - (Time.time - startTime);
    } }

    /// <summary>
    /// Unclamped: 3 seconds into a 2-second timer gives 1.5.
    /// </summary>
    public float progress { get {
        if (duration == 0) {
            // stops div by 0.. makes sense for completion time of 0 to be 100%
            return 1;
        }

        return (Time.time - startTime) / duration;
    } }

    public bool expired { get {
        // A zero duration is expired from the moment the timer is made.
        return Time.time >= startTime + duration;
    } }

    /// <summary>
    /// True while the timer is still running.
    /// </summary>
    public static implicit operator bool(Timer m) {
        return !m.expired;
    }
}
