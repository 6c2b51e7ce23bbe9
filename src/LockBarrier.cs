using UnityEngine;

/// <summary>
/// Abstract representation of something that can be locked and unlocked.
/// </summary>
[RequireComponent(typeof(CameraPoint))]
public class LockBarrier : MonoBehaviour {

	public CameraPoint cameraPoint;

	/// <summary>
	/// If the object is locked/closed or unlocked/open.
	/// </summary>
	protected bool locked;

	/// <summary>
	/// The time it takes to open or close the barrier.
	/// </summary>
	public float timeToOpenOrClose = 1.4f;

	private void Start ()
	{

		locked = true;

	}

	/// <summary>
	/// Implementation of closing the lock.
	/// </summary>
	public virtual void CloseLock()
	{

		locked = true;

	}
	
	/// <summary>
	/// Implementation of opening the lock.
	/// </summary>
	public virtual void OpenLock()
	{

		locked = false;

	}

}
