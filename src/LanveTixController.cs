/*
 * Moves the player from input, in world axes. Horizontal input is scaled to walk or run speed,
 * upwardSpeed carries the jump and the gravity, and the navigation mesh can clamp the horizontal
 * move before the CharacterController applies it. The character then turns toward the direction it
 * moves, and the collision flags decide whether it is grounded. Die and SetControls disable the
 * component, which stops Update.
 */
using UnityEngine;

public class LanveTixController : NavigatorBase
{
    // used for navigation
    public NavigationMesh navigationMesh;

    public bool enableJump = false;

    public float walkVelocity = 5.0f;
    public float runVelocity = 10.0f;
	public float rotateSpeed = 15.0f;
    public float jumpSpeed = 10.0f;

    public bool runMode = true;

    public bool enableNavMeshCollision = true;
    public bool enableGravity = true;
    
    CharacterController controller;
    float upwardSpeed = 0.0f;
    bool grounded = false;

    // Use this for initialization
    void Awake()
    {

        // Sets the global physics gravity, which affects every rigidbody in the scene.
        Physics.gravity = Vector3.up * -9.81f;

        // Add at the beginning... to have no problems
        this.isActive = true;

        controller = GetComponent<CharacterController>();
    }

    void Start()
    {
        // Registration happens in Start, after Awake has set isActive and cached the controller.
        navigationMesh = NavigationMesh.RegisterNavigator(this);
    }

	void Die()
	{
		this.enabled = false;
	}

    void SetControls(bool on)
    {
        enabled = on;
    }

    /// <summary>
    /// Performs the move and returns only the horizontal displacement actually achieved, with y
    /// zeroed.
    /// </summary>
    Vector3 ClampMoveVectorWithCollision(Vector3 moveVector, Vector3 yComponent, out CollisionFlags flags)
    {
        Vector3 oldPos = cachedTransform.position;

        flags = controller.Move(moveVector + yComponent);

        Vector3 actuallyMoved = cachedTransform.position - oldPos;
        actuallyMoved.y = 0;

        return actuallyMoved;
    }


    // Update is called once per frame
    void Update()
    {

        // pause game with timeScale = 0
        if (Time.timeScale == 0f)
        {
            return;
        }



        CollisionFlags flags;


        // cached movement values
        float x = 0.0f;
        float z = 0.0f;


        // get horizontal movement
        float speed = runMode ? runVelocity : walkVelocity;

        // jump button pressed
        if (enableJump && grounded && Input.GetButtonDown("Jump"))
        {
            // start jump
            upwardSpeed = jumpSpeed;
        }

        // calculate movement
        Vector2 move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        // Normalizes diagonal input: (1, 1) has magnitude 1.414 and becomes (0.707, 0.707), so
        // moving diagonally is no faster.
        if (move.magnitude > 1.0f)
            move /= move.magnitude;

        x = move.x * speed * Time.deltaTime;
        z = move.y * speed * Time.deltaTime;

        if (enableGravity)
        {
            // Apply gravity
            upwardSpeed += Physics.gravity.y * Time.deltaTime * 0.06f;
        }


        // vector3 required as argument
        // if staying still, this.transform.forward returns 0 because vector length is 0

        Vector3 moveVector = Vector3.forward * z + Vector3.right * x;

        if (enableNavMeshCollision)
        {
            if (moveVector != Vector3.zero)
                moveVector = navigationMesh.ClampMoveVector(this, moveVector);

            Vector3 realMove = ClampMoveVectorWithCollision(moveVector, 
                                                            Vector3.up * upwardSpeed * Time.deltaTime, 
                                                            out flags);

            // Try sliding by projecting vector of v on wall
            if (Vector3.Project(realMove, moveVector) != realMove)
            {
                controller.Move(-realMove);
            }
        }
        else
        {
            flags = controller.Move(moveVector + Vector3.up * upwardSpeed * Time.deltaTime);
        }

        // With no input, the character keeps its current facing, and a zero vector is never
        // normalized.
        if (moveVector == Vector3.zero)
            moveVector = cachedTransform.forward;

        moveVector.y = 0f;
        // Turns a share of rotateSpeed × deltaTime toward the move direction each frame: 15 ×
        // 0.016 is about 0.24 of the remaining angle.
        cachedTransform.forward = Vector3.Slerp(
            cachedTransform.forward, moveVector.normalized, rotateSpeed * Time.deltaTime);


        // Clearing upwardSpeed on ground contact stops gravity from building up while the
        // character stands still.
        grounded = (flags & CollisionFlags.CollidedBelow) != 0;
        if (grounded)
        {
            upwardSpeed = 0f;
        }
    }
}
