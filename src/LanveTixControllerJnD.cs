/*
 * Moves a CharacterController relative to the main camera: input is mapped onto the camera's
 * flattened forward and right, speed eases toward the stick magnitude, and the body slerps to face
 * the travel direction. Each Update adds its own gravity and the decaying external pushes from
 * AddVelocity, applies an optional NavigationMesh clamp, and moves. The resulting collision flags
 * feed the grounded property read on the next frame. SetControls, Die and Respawn switch input off
 * and on while gravity and pushes keep acting, and a jump press is forwarded as a StartJump
 * message.
 */
using UnityEngine;

public class LanveTixControllerJnD : NavigatorBase
{
    public bool enableNavMeshCollision = false;
    public Transform model;
    public NavigationMesh navigationMesh;
    public float rotateSpeed = 500.0f;
    public float speedSmoothing = 10.0f;
    public float runSpeed = 6.0f;
    public float jumpSpeed = 0.3f;
    public float gravity = 10.0f;
    public float inAirControlAcceleration = 3.0f;
    public float turnAnimationSpeed = 10.0f;
    public bool enableJump = true;
    public bool enableGravity = true;

    private CharacterController controller;
    private CollisionFlags collisionFlags;
    private Transform cameraTransform;
    private Vector3 moveDirection = Vector3.zero;
    private Vector3 inAirVelocity = Vector3.zero;
    private bool hasControl = true;
    private bool isMoving = false;
    private float moveSpeed = 0f;
    private float upwardSpeed = 0f;
    private CharacterStats stats;

    // Sounds
    public string jumpSound = "playerjump";
    protected ManagedClip snd_jump;

    private Vector3 externalVelocity;

    /// <summary>
    /// Reflects the flags stored by the last Move made in Update.
    /// </summary>
    public bool grounded
    {
        get
        {
            return (collisionFlags & CollisionFlags.CollidedBelow) != 0;
        }
    }

    /// <summary>
    /// Expects a camera tagged as main and a CharacterStats on this object or a child; both are
    /// read on every controlled frame.
    /// </summary>
    void Awake()
    {
        Physics.gravity = Vector3.up * -9.81f;

        this.isActive = true;

        controller = this.GetComponent<CharacterController>();
        cameraTransform = Camera.main.transform;

        snd_jump = ManagedAudio.GetClip(jumpSound);

        stats = this.GetComponentInChildren<CharacterStats>();
    }

    void Start()
    {
        navigationMesh = NavigationMesh.RegisterNavigator(this);
    }

    void Die()
    {
        // Clears any pending push so it doesn't carry over past death or respawn.
        externalVelocity = Vector3.zero;

        SetControls(false);
    }
    void Respawn()
    {
        externalVelocity = Vector3.zero;

        SetControls(true);
    }
    public void SetControls(bool on)
    {
        hasControl = on;
    }

    private Vector3 ClampMoveVectorWithCollision(Vector3 moveVector, Vector3 yComponent, out CollisionFlags flags)
    {
        Vector3 oldPos = this.cachedTransform.position;

        flags = controller.Move(moveVector + yComponent);

        Vector3 clampedMoveVector = this.cachedTransform.position - oldPos;
        clampedMoveVector.y = 0;

        return clampedMoveVector;
    }

    void UpdateMovementDirection()
    {
        Vector3 cameraForward = cameraTransform.forward;
        cameraForward.y = 0;
        cameraForward = cameraForward.normalized;

        // Rotates the flat forward 90 degrees about up to get the right vector: forward (0,0,1)
        // gives (1,0,0).
        Vector3 right = new Vector3(cameraForward.z, 0, -cameraForward.x);

        float verticalAxis = Input.GetAxisRaw("Vertical");
        float horizontalAxis = Input.GetAxisRaw("Horizontal");

        isMoving = Mathf.Abs(horizontalAxis) > 0.1 || Mathf.Abs(verticalAxis) > 0.1;

        Vector3 newDirection = horizontalAxis * right + verticalAxis * cameraForward;

        // With no input the last direction is kept, so the character coasts along it while
        // moveSpeed eases to zero.
        if (newDirection != Vector3.zero)
        {
            moveDirection = newDirection.normalized;
        }

        float smoothing = speedSmoothing * Time.deltaTime;
        // Diagonal input has magnitude about 1.41 and is capped at 1. With runSpeed 6 and
        // stats.movementSpeed 0.5 the target is 9, and at speedSmoothing 10 and deltaTime 0.02
        // each frame closes 20 percent of the gap.
        float speed = Mathf.Min(newDirection.magnitude, 1) * runSpeed * (1 + stats.movementSpeed);

        moveSpeed = Mathf.Lerp(moveSpeed, speed, smoothing);
    }

    void Jump()
    {
        upwardSpeed = jumpSpeed;
        snd_jump.PlayOnce();
    }

    public void AddVelocity(Vector3 dir)
    {
        externalVelocity += dir;
    }

    void Update()
    {
        if (Time.timeScale == 0f)
        {
            return;
        }

        // While in-game control is off, nothing advances, including gravity and pushes.
        if (!ControlHandler.IngameControl) return;

        if (hasControl)
        {
            UpdateMovementDirection();
        }

        // Handle Turning animations
        Vector3 destForward;
        if (moveDirection != Vector3.zero && isMoving)
        {
            destForward = moveDirection;
        }
        else
        {
            destForward = transform.forward;
        }
        transform.forward = Vector3.Slerp(transform.forward, destForward, Time.deltaTime * turnAnimationSpeed);

        if(enableGravity)
            upwardSpeed -= gravity * Time.deltaTime;

        Vector3 moveVector = moveDirection * moveSpeed * Time.deltaTime;
        // Without control, only the character's own motion is dropped; gravity and external
        // velocity still move it.
        if (!hasControl)
        {
            moveVector = Vector3.zero;
        }

        if (externalVelocity != Vector3.zero)
        {
            moveVector += externalVelocity * Time.deltaTime;
            // Lerp by deltaTime keeps 1 − deltaTime of the push each frame, e.g. 98 percent at
            // 0.02, so it fades roughly exponentially.
            externalVelocity = Vector3.Lerp(externalVelocity, Vector3.zero, Time.deltaTime * 1.0f);
        }

        // The mesh clamp applies only when the character was grounded on the previous frame and a
        // current polygon is known. Airborne or off-mesh moves go straight to the controller.
        if (enableNavMeshCollision && grounded && currentPolygon != null)
        {
            if (moveVector != Vector3.zero)
            {
                moveVector = navigationMesh.ClampMoveVector(this, moveVector);
            }

            Vector3 clampedMoveVector = ClampMoveVectorWithCollision(moveVector, Vector3.up * upwardSpeed * Time.deltaTime, out collisionFlags);

            // A sideways slide off the intended step is undone horizontally; the flags kept are
            // those of the first move.
            if (Vector3.Project(clampedMoveVector, moveVector) != clampedMoveVector)
            {
                controller.Move(-1 * clampedMoveVector);
            }
        }
        else
        {
            collisionFlags = controller.Move(moveVector + Vector3.up * upwardSpeed * Time.deltaTime);
        }

        if (grounded)
        {
            upwardSpeed = 0.0f;
        }

        // Jumping is handed to whichever component receives StartJump; grounded is not tested
        // here.
        if (hasControl && enableJump && Input.GetButtonDown("Jump"))
        {
            this.SendMessage("StartJump");
        }
    }
}
