/*
 * Keeps the camera at offset expressed in the player's local frame, easing the current offset
 * toward it on each call so the camera swings behind the player as it turns.
 */
using UnityEngine;

public class LanveTixFollowCameraAlternative : CameraScript
{
    private Transform target;
    public Vector3 offset = new Vector3(0.0f, 5.0f, -20.0f);
    public Vector3 farOffset = new Vector3(0.0f, 5.0f, -20.0f);
    public Vector3 lookOffset = new Vector3(0.0f, 3.0f, 0.0f);
    public float rotateSpeed = 5.0f;

    public Vector3 oldOffset;

    void Start()
    {
        target = GameObject.FindWithTag("Player").transform;

        oldOffset = this.transform.position - target.position;
    }

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward)
    {
        // At rotateSpeed 5 and deltaTime 0.02, each call closes 10 percent of the gap.
        oldOffset = Vector3.Lerp(oldOffset, target.TransformDirection(offset), Time.deltaTime * rotateSpeed);

        pos = target.position + oldOffset;
        forward = (target.position + lookOffset) - pos;
    }
}
