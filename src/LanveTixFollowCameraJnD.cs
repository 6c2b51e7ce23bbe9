/*
 * Positions a third-person camera behind the player spawned by CharacterSpawner. Each call eases
 * the follow distance by viewing angle and damps height while the player is airborne. It then
 * either smooth-damps toward the player or, after a Focus or Fire1 press, swings behind the
 * player's yaw. The look direction is built next, and a line-of-sight check pulls the position in
 * last. The real* fields hold the values in use: Awake copies them from the inspector settings,
 * and ToggleTopView blends them toward the top-view set. velocity carries the SmoothDamp state
 * shared by snapping and damping, and is zeroed when a snap starts or ends.
 */
using UnityEngine;

public class LanveTixFollowCameraJnD: CameraScript
{
	public float nearDistance = 7.0f;
	public float farDistance = 9.0f;
	public float minimumY = -2f;
	public float height = 1.5f;
	public float smoothLag = 0.2f;
	public float maxSpeed = 10.0f;
	public float snapLag = 0.6f;
	public float verticalLag = 0.6f;
	public float focusSpeed = 5.0f;
	public float distanceSnapLag = 0.1f;
	public float lookOffset = 1.2f;
	public float cameraRangeSpeed = 3.0f;
	public LayerMask lineOfSightMask = 0;
	public float clampHeadPositionScreenSpace = 0.75f;

	public float topViewNearDistance = 3f;
	public float topViewFarDistance = 4f;
	public float topViewHeight = 4f;
	public float topViewLookOffset = 0.7f;
	public float topViewVerticalLag = 0.6f;

	private float realNearDistance;
	private float realFarDistance;
	private float realHeight;
	private float realLookOffset;
	private float realVerticalLag;
	private bool isSnapping = false;
	private Vector3 headOffset = Vector3.zero;
	private Vector3 centerOffset = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
	private CharacterController characterController;
	private Transform target;
	private bool running = false;
	private float targetHeight = 1000.0f;
	private float distance = 7.0f;
	private float targetAngle;
	private float snapStart;

	void Awake()
	{
		var spawner = Hierarchy.GetComponentWithTag<CharacterSpawner>();
		target = spawner.player;
		isSnapping = false;

		realNearDistance = nearDistance;
		realFarDistance = farDistance;
		realHeight = height;
		realLookOffset = lookOffset;
		realVerticalLag = verticalLag;

		characterController = target.GetComponent<CharacterController>();

		// Without a CharacterController both offsets stay zero, and the target's pivot serves as
		// both center and head.
		if (characterController != null)
		{
			centerOffset = characterController.bounds.center - target.position;
			headOffset = centerOffset;
			headOffset.y = characterController.bounds.max.y - target.position.y;
		}
	}

	public Coroutine ToggleTopView(bool to)
	{
		return StartCoroutine(ToggleImpl(to));
	}

	/// <summary>
	/// Waits for any running toggle so blends never overlap, then blends over one second. Each
	/// blend starts from the opposite preset, not from the current values. The final block pins the
	/// exact endpoint in case the last frame stopped short of progress 1.
	/// </summary>
	System.Collections.IEnumerator ToggleImpl(bool top)
	{
		while (running) yield return null;
		running = true;
		Timer timer = new Timer(1.0f);

		while (timer)
		{
			var prog = top ? timer.progress : 1.0f - timer.progress;
			realNearDistance = Mathf.Lerp(nearDistance, topViewNearDistance, prog);
			realFarDistance = Mathf.Lerp(farDistance, topViewFarDistance, prog);
			realHeight = Mathf.Lerp(height, topViewHeight, prog);
			realLookOffset = Mathf.Lerp(lookOffset, topViewLookOffset, prog);
			realVerticalLag = Mathf.Lerp(verticalLag, topViewVerticalLag, prog);
			yield return null;
		}

		{
			var prog = top ? 1.0f : 0.0f;
			realNearDistance = Mathf.Lerp(nearDistance, topViewNearDistance, prog);
			realFarDistance = Mathf.Lerp(farDistance, topViewFarDistance, prog);
			realHeight = Mathf.Lerp(height, topViewHeight, prog);
			realLookOffset = Mathf.Lerp(lookOffset, topViewLookOffset, prog);
			realVerticalLag = Mathf.Lerp(verticalLag, topViewVerticalLag, prog);
		}

		running = false;
	}

	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd)
	{
		// Lerp clamps dot + 0.55: when fwd matches the target's facing (dot 1) the near distance
		// is used, and at dot −0.55 or below the far one. distance then eases toward it at
		// cameraRangeSpeed.
		float currentDistance = Mathf.Lerp(realFarDistance, realNearDistance, Vector3.Dot(fwd, target.forward) + 0.55f);
		distance = Mathf.Lerp(distance, currentDistance, Time.deltaTime * cameraRangeSpeed);
		Vector3 targetCenter = target.position + centerOffset;
		Vector3 targetHead = target.position + headOffset;

		// Damp the height
		if (!characterController.isGrounded)
		{
			var currentTargetHeight = targetCenter.y + realHeight;
			// Reset the height if the player falls below the camera level, or the player jumps too high.
			if (currentTargetHeight < targetHeight || currentTargetHeight - targetHeight > 5.0f) 
				targetHeight = targetCenter.y + realHeight;
		}
		else // Directly use the object's height (AKA No Damping on the Y axis)
		{
			targetHeight = targetCenter.y + realHeight;
		}


		// Fire1 can't restart a snap in progress, but Focus can.
		if (Input.GetButtonDown("Focus") || (Input.GetButtonDown("Fire1") && !isSnapping))
		{
			snapStart = Time.time;
			targetAngle = target.eulerAngles.y;
			velocity = Vector3.zero;
			isSnapping = true;
		}

		if (isSnapping)
		{
			pos = ApplySnapping(targetCenter, pos);
		}
		else
		{
			pos = ApplyPositionDamping(new Vector3(targetCenter.x, targetHeight, targetCenter.z), pos);
		}

		if (pos.y < minimumY)
		{
			pos.y = minimumY;
		}

		// The look direction is built from the position before the line-of-sight check; only the
		// position is then pulled in.
		fwd = SetUpRotation(targetCenter, targetHead, pos, fwd);
		pos = AdjustLineOfSight(pos, targetHead);
	}

	/// <summary>
	/// Uses velocity.x as the yaw damping state, velocity.z for distance and velocity.y for height.
	/// Yaw starts from the camera's own and moves toward the player yaw captured at snap start,
	/// placing the camera that distance behind the player.
	/// </summary>
	Vector3 ApplySnapping(Vector3 targetCenter, Vector3 position)
	{
		Vector3 offsetToCenter = position - targetCenter;
		offsetToCenter.y = 0;
		float currentDistance = offsetToCenter.magnitude;
		float currentAngle = transform.eulerAngles.y;
		currentAngle = Mathf.SmoothDampAngle(currentAngle, targetAngle, ref velocity.x, snapLag);
		currentDistance = Mathf.SmoothDamp(currentDistance, distance, ref velocity.z, distanceSnapLag);
		Vector3 newPosition = targetCenter;

		newPosition += (Quaternion.Euler(0, currentAngle, 0) * (-Vector3.forward * currentDistance));
		newPosition.y = Mathf.SmoothDamp(
			position.y, targetCenter.y + realHeight, ref velocity.y, realVerticalLag, maxSpeed);

		// The snap ends within 3 degrees of the target yaw or after 3 seconds.
		if (AngleDistance(currentAngle, targetAngle) < 3
			|| Time.time - snapStart > 3.0f)
		{
			isSnapping = false;
			velocity = Vector3.zero;
		}

		return newPosition;
	}

	Vector3 AdjustLineOfSight(Vector3 newPosition, Vector3 target)
	{
		Debug.DrawLine(target, newPosition);
		RaycastHit hit;

		// Only hits on objects tagged MeshCombine move the camera to the hit point. With the
		// default mask of 0, the linecast tests no layers.
		if (Physics.Linecast(target, newPosition, out hit, lineOfSightMask.value)
		&& hit.collider.gameObject.tag == "MeshCombine")
		{
			return hit.point;
		}

		return newPosition;
	}

	/// <summary>
	/// Keeps the current horizontal bearing from the target and pulls the camera to distance along
	/// it; the target y passed in is the damped targetHeight. When the camera is straight above,
	/// the bearing is zero and the camera heads for the target point itself.
	/// </summary>
	Vector3 ApplyPositionDamping(Vector3 targetCenter, Vector3 position)
	{
		Vector3 offsetToCenter = position - targetCenter;
		offsetToCenter.y = 0;
		Vector3 lookAtDir = offsetToCenter.normalized * distance + targetCenter;
		Vector3 newPosition;

		newPosition.x = Mathf.SmoothDamp(
			position.x, lookAtDir.x, ref velocity.x, smoothLag, maxSpeed);
		newPosition.z = Mathf.SmoothDamp(
			position.z, lookAtDir.z, ref velocity.z, smoothLag, maxSpeed);
		newPosition.y = Mathf.SmoothDamp(
			position.y, targetCenter.y, ref velocity.y, realVerticalLag, maxSpeed);

		return newPosition;
	}

	Vector3 SetUpRotation(Vector3 centerPos, Vector3 headPos, Vector3 pos, Vector3 fwd)
	{
		Vector3 controlledPosition = pos;
		Vector3 offsetToCenter = centerPos - controlledPosition;

		// Aims horizontally at the center, raised by realLookOffset. The result is then tilted by
		// a second look rotation along the slope given by distance and realHeight.
		Vector3 vec = new Vector3(offsetToCenter.x, realLookOffset, offsetToCenter.z);
		if (!vec.IsNormalizable()) vec = Vector3.forward;
		Quaternion relativeLookatRotation = Quaternion.LookRotation(vec);

		Vector3 selfDeterminedLook = Vector3.forward * distance + Vector3.down * realHeight;
		Quaternion lookatRotation;

		if (!selfDeterminedLook.IsNormalizable()) selfDeterminedLook = Vector3.forward;

		lookatRotation = relativeLookatRotation * Quaternion.LookRotation(selfDeterminedLook);
		// Measures the angle between the view centre and the ray at clampHeadPositionScreenSpace
		// and turns it into degrees per unit of height at distance. Only the part of the resulting
		// angle beyond that limit is applied as extra pitch.
		Ray centerRay = camera.ViewportPointToRay(new Vector3(0.5f, 0.5F, 1));
		Ray topRay = camera.ViewportPointToRay(new Vector3(0.5f, clampHeadPositionScreenSpace, 1));
		Vector3 centerRayPos = centerRay.GetPoint(distance);
		Vector3 topRayPos = topRay.GetPoint(distance);
		float centerToTopAngle = Vector3.Angle(centerRay.direction, topRay.direction);
		float heightToAngle = centerToTopAngle / (centerRayPos.y - topRayPos.y);
		float extraLookAngle = heightToAngle * (centerRayPos.y - centerPos.y);

		if (extraLookAngle < centerToTopAngle)
		{
			extraLookAngle = 0;
		}
		else
		{
			extraLookAngle = extraLookAngle - centerToTopAngle;
			lookatRotation *= Quaternion.Euler(-extraLookAngle, 0, 0);
		}

		// While snapping, the direction is applied at once; otherwise it turns by focusSpeed ×
		// deltaTime of the way each call.
		if (!isSnapping)
		{
			return Vector3.Slerp(fwd,
			(lookatRotation * Vector3.forward),
			Time.deltaTime * focusSpeed);
		}
		else
		{
			return lookatRotation * Vector3.forward;
		}
	}

	/// <summary>
	/// Example: 350 and 10 give 20.
	/// </summary>
	float AngleDistance(float a, float b)
	{
		a = Mathf.Repeat(a, 360);
		b = Mathf.Repeat(b, 360);

		return Mathf.Abs(Mathf.DeltaAngle(a, b));
	}
}
