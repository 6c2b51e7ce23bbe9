/*
 * Drives a CharacterController with tank-style input: the horizontal axis turns the body and the
 * vertical axis moves it along its facing. Each Update builds a horizontal step and a vertical
 * step from upwardSpeed, optionally clamps the step through the registered NavigationMesh, and
 * moves. It then reads the collision flags to set grounded, which gates jumping on the next frame.
 */
using UnityEngine;

public class LanveTixControllerAlternative : NavigatorBase
{
    public NavigationMesh navigationMesh;
    public float walkVelocity = 5.0f;
    public float runVelocity = 10.0f;
    public float rotateSpeed = 15.0f;
    public float jumpSpeed = 10.0f;
    public bool runMode = true;
    public bool enableNavMeshCollision = true;
    public bool enableGravity = true;
    public bool enableJump = false;

    private CharacterController controller;
    private float upwardSpeed = 0.0f;
    private bool grounded;

    void Awake()
    {
        // Sets the scene-wide gravity. Update reads only its y and scales it by 0.06 for this
        // character's fall.
        Physics.gravity = Vector3.up * -9.81f;

        this.isActive = true;

        controller = this.GetComponent<CharacterController>();
    }

    void Start()
    {
        // Unity runs Start before the first Update, so the mesh returned here is in place before
        // any clamping.
        navigationMesh = NavigationMesh.RegisterNavigator(this);
    }

    void Die()
    {
        this.enabled = false;
    }

    private void SetControls(bool on)
    {
        this.enabled = on;
    }

    /// <summary>
    /// Performs the real move, then returns only the horizontal distance actually travelled, which
    /// can differ from moveVector after collisions. The flags come from this move.
    /// </summary>
    private Vector3 ClampMoveVectorWithCollision(Vector3 moveVector, Vector3 yComponent, out CollisionFlags flags)
    {
        Vector3 oldPos = this.cachedTransform.position;

        flags = controller.Move(moveVector + yComponent);

        Vector3 clampedMoveVector = this.cachedTransform.position - oldPos;
        clampedMoveVector.y = 0;

        return clampedMoveVector;
    }

    void Update()
    {
        if (Time.timeScale == 0f)
        {
            return;
        }
        CollisionFlags collisionFlags;

        float rot = 0f;
        float trans = 0f;
        float moveSpeed = runMode ? runVelocity : walkVelocity;

        // grounded still holds the value left by the previous frame's move.
        if (this.enableJump && grounded)
        {
            if (Input.GetButtonDown("Jump"))
            {
                upwardSpeed = jumpSpeed;
            }
        }

        rot = Input.GetAxisRaw("Horizontal") * rotateSpeed * Time.deltaTime;
        trans = Input.GetAxis("Vertical") * moveSpeed * Time.deltaTime;

        if(enableGravity)
            upwardSpeed += Physics.gravity.y * Time.deltaTime * 0.06f;

        // rot is in degrees; full stick at rotateSpeed 15 turns 15 degrees per second.
        cachedTransform.Rotate(0f, rot, 0f);

        Vector3 moveVector = cachedTransform.forward * trans;

        if (enableNavMeshCollision)
        {
            if (moveVector != Vector3.zero)
            {
                moveVector = navigationMesh.ClampMoveVector(this, moveVector);
            }

            Vector3 clampedMoveVector = ClampMoveVectorWithCollision(moveVector, Vector3.up * upwardSpeed * Time.deltaTime, out collisionFlags);

            // A mismatch means the controller slid sideways of the intended step, e.g. along a
            // wall, so that horizontal slide is undone and only the vertical part remains. The
            // flags still come from the first move.
            if (Vector3.Project(clampedMoveVector, moveVector) != clampedMoveVector)
            {
                controller.Move(-1 * clampedMoveVector);
            }
        }
        else
        {
            collisionFlags = controller.Move(moveVector + Vector3.up * upwardSpeed * Time.deltaTime);
        }

        grounded = (collisionFlags & CollisionFlags.CollidedBelow) != 0;

        if (grounded)
        {
            upwardSpeed = 0.0f;
        }
    }
}
