using UnityEngine;
using System.Collections;

public class LockDoor : LockBarrier {

	/// <summary>
	/// The left door of the pair.
	/// </summary>
	public GameObject leftDoor;

	/// <summary>
	/// The right door of the pair.
	/// </summary>
	public GameObject rightDoor;

	/// <summary>
	/// The number of degrees the doors will rotation, relative to their closed position.
	/// </summary>
	public float openRotation = 80.0f;

	/// <summary>
	/// The sound that plays when opening.
	/// </summary>
	public string openingSound;
	protected ManagedClip snd_opening;
	
	/// <summary>
	/// The sound that plays when finished.
	/// </summary>
	public string areaRevealedSound;
	protected ManagedClip snd_areaRevealed;

	//Stores the desired rotations of both doors.
	protected float lDoorClosedRot;
	protected float rDoorClosedRot;
	protected float lDoorOpenRot;
	protected float rDoorOpenRot;
	
	protected virtual void Start ()
	{

		//Save our closed and open rotations.
		lDoorClosedRot = Mathf.DeltaAngle(0, leftDoor.transform.localRotation.eulerAngles.y);
		rDoorClosedRot = Mathf.DeltaAngle(0, rightDoor.transform.localRotation.eulerAngles.y);
		
		lDoorOpenRot = lDoorClosedRot + openRotation;
		rDoorOpenRot = rDoorClosedRot - openRotation;
		
		locked = true;

		//Save our opening sound if we have one.
		if (openingSound.Length > 0)
		{
			
			snd_opening = ManagedAudio.GetClip(openingSound);
			
		}

		//Save our arealRevealedSound if we have one.
		if (areaRevealedSound.Length > 0)
		{
			
			snd_areaRevealed = ManagedAudio.GetClip(areaRevealedSound);
			
		}
		
	}
	private IEnumerator LerpDoors (bool opening)
	{

		float la = leftDoor.transform.localRotation.eulerAngles.y;
		float ra = rightDoor.transform.localRotation.eulerAngles.y;
		
		if (la > 180)
		{
			
			la -= 360;
			
		}
		if (ra > 180)
		{
			
			ra -= 360;
			
		}
		
		float lb;
		float rb;
		
		if (opening)
		{
			
			lb = lDoorOpenRot;
			rb = rDoorOpenRot;
			
		}
		else
		{
			
			lb = lDoorClosedRot;
			rb = rDoorClosedRot;
			
		}
		
		Timer t = new Timer(Mathf.Abs(leftDoor.transform.localRotation.eulerAngles.y - lb) * timeToOpenOrClose / Mathf.Abs(lDoorOpenRot - lDoorClosedRot));
		
		if (snd_opening != null)
		{
			
			snd_opening.PlayOnce();
			
		}
		
		while (t)
		{
			
			leftDoor.transform.localRotation = Quaternion.Euler(0, Mathf.Lerp (la, lb, t.progress), 0);
			rightDoor.transform.localRotation = Quaternion.Euler(0, Mathf.Lerp(ra, rb, t.progress), 0);
			
			yield return null;
			
		}
		
		leftDoor.transform.localRotation = Quaternion.Euler (0, lb, 0);
		rightDoor.transform.localRotation = Quaternion.Euler(0, rb, 0);
		
		if (snd_areaRevealed != null)
		{
			
			snd_areaRevealed.PlayOnce();
			
		}
		
	}

	public override void CloseLock ()
	{

		//Stop any already-happening lerping.
		StopCoroutine ("LerpDoors");
		StartCoroutine ("LerpDoors", false);

		locked = true;

	}
	public override void OpenLock ()
	{

		//Stop any already-happening lerping.
		StopCoroutine ("LerpDoors");
		StartCoroutine ("LerpDoors", true);

		locked = false;

	}
}
