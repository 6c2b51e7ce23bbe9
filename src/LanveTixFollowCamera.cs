/*
 * Supplies the camera pose in one of two states: following the player at an offset blended by the
 * player's facing, or using the pose a SlerpTo coroutine computes each frame. SlerpTo retargets
 * the camera and leaves the state at SlerpTo when its timer ends. FollowPlayer must be called to
 * resume following, and it then tracks the new target.
 */
using UnityEngine;
using System.Collections;

public class LanveTixFollowCamera : CameraScript
{
    //! Camera state identifiers.
    public enum State
    {
        FollowPlayer, //!< Follows the player in outside forward offset. The default state. 
        SlerpTo       //!< Slerps to a moving target. 
    };

    //! Current camera state.
    public State state = State.FollowPlayer;

    private Transform target;
    public Vector3 offset = new Vector3(0.0f, 5.0f, -20.0f);
    public Vector3 farOffset = new Vector3(0.0f, 5.0f, -20.0f);
    public Vector3 lookOffset = new Vector3(0.0f, 3.0f, 0.0f);

    // Used in Slerp state only.
    private Vector3 lerpPos;
    private Vector3 lerpForward;

    /// <summary>
    /// Must be run as a coroutine after Start has set target, since the old look point is read from
    /// target.
    /// </summary>
    public IEnumerator SlerpTo(Vector3 relativePos, GameObject newTarget, float duration)
    {
        Timer t = new Timer(duration);
        Vector3 startPos = transform.position;
        Vector3 originalLookat = target.position;
        target = newTarget.transform;

        // Set state to slerp.
        state = State.SlerpTo;

        while (t)
        {
            if (newTarget.tag == "Player")
            {
                relativePos = Vector3.Lerp(farOffset, offset,
                    (2 * Vector3.Dot(Vector3.forward, target.forward) + 1) / 3);
            }

            // sin(progress·π/2) eases out: at half time the camera has covered about 71 percent of
            // the way.
            lerpPos = Vector3.Lerp(startPos, newTarget.transform.position + relativePos,
                Mathf.Sin(t.progress * 0.5f * Mathf.PI));

            lerpForward = Vector3.Lerp(originalLookat, newTarget.transform.position, t.progress) +
                lookOffset - lerpPos;

            yield return null;
        }
    }

    public void FollowPlayer()
    {
        state = State.FollowPlayer;
    }

    void Start()
    {
        target = GameObject.FindWithTag("Player").transform;
        FollowPlayer();
    }

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward)
    {
        switch (state)
        {
            case State.FollowPlayer:
                // The factor (2·dot + 1)/3 is 1 when the target faces world +Z and 1/3 side-on.
                // Facing −Z gives −1/3, which Lerp clamps to 0, selecting farOffset.
                pos = target.position + Vector3.Lerp(farOffset, offset,
                    (2 * Vector3.Dot(Vector3.forward, target.forward) + 1) / 3);
                forward = (target.position + lookOffset) - pos;
                break;
            case State.SlerpTo:
                pos = lerpPos;
                forward = lerpForward;
                break;
        }
    }
}
