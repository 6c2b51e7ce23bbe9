using UnityEngine;
using System.Collections;

public class LockElectronicDoor : LockBarrier {
	
	/// <summary>
	/// The left door of the pair.
	/// </summary>
	public GameObject leftDoor;
	
	/// <summary>
	/// The right door of the pair.
	/// </summary>
	public GameObject rightDoor;
	
	/// <summary>
	/// The distance the doors will slide, relative to their closed position.
	/// </summary>
	public float openOffset = 5.0f;
	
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
	
	void Start ()
	{
		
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

		float start = leftDoor.transform.localPosition.x;

		float target;

		if (opening)
		{

			target = openOffset;

		}
		else
		{

			target = 0;

		}

		Timer t = new Timer(Mathf.Abs(leftDoor.transform.localPosition.x - target) * timeToOpenOrClose / Mathf.Abs(openOffset));
		
		if (snd_opening != null)
		{
			
			snd_opening.PlayOnce();
			
		}

		while (t)
		{

			leftDoor.transform.localPosition = new Vector3(Mathf.Lerp(start, target, t.progress), leftDoor.transform.localPosition.y, leftDoor.transform.localPosition.z);
			rightDoor.transform.localPosition = new Vector3(Mathf.Lerp(-start, -target, t.progress), rightDoor.transform.localPosition.y, rightDoor.transform.localPosition.z);
			
			yield return null;
			
		}
		
		leftDoor.transform.localPosition = new Vector3(target, leftDoor.transform.localPosition.y, leftDoor.transform.localPosition.z);
		rightDoor.transform.localPosition = new Vector3(-target, rightDoor.transform.localPosition.y, rightDoor.transform.localPosition.z);
		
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
