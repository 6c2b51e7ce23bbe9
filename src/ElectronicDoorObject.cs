using UnityEngine;
using System.Collections;

public class ElectronicDoorObject : ActivatedObject
{

    public GameObject leftDoor;
    public GameObject rightDoor;
	
	public float openOffset = 5f;
	
	public string shutSound = "metaldoorshut";
	public string moveSound = "metaldoorclosing";
	
	public string areaRevealedSound;
	
	
	// Store Managed Audio Clips
	protected ManagedClip snd_opening;
	protected ManagedClip snd_areaRevealed;
	protected ManagedClip snd_activate;
	protected ManagedClip snd_door_closing;
	protected ManagedClip snd_door_shut;
	
	public float doorMoveSoundVolume = 0.6f; // Volume of the "door opening/closing" noise
	public float doorMoveSoundFadeinTime = 1f; // Time it takes to fadein the door noise
	
	public bool startOpen = false;
	
	// Time it takes for the doors to hit new position
	public float timeToOpenOrClose = 5f; 
	
	private bool isOpen = false;

	protected LockElectronicDoor lockDoor;
	
	protected override void Initialize()
	{
		// play sounds from ManagedAudio
		if(moveSound.Length > 0)
		{
			snd_opening = ManagedAudio.GetClip(moveSound);
			snd_opening.desiredVolume = 0;
			snd_opening.PlayLooping(gameObject);
		}
		
		if(areaRevealedSound.Length > 0)
			snd_areaRevealed = ManagedAudio.GetClip(areaRevealedSound);
		
		if(shutSound.Length > 0)
			snd_door_shut = ManagedAudio.GetClip(shutSound);
		
		if(startOpen)
			ForceDoors(true);
	}
	
	public void ForceDoors(bool open)
	{
		StopCoroutine("LerpDoors");
		isOpen = open;
		float p;
		if(open)
			p = openOffset;
		else
			p = 0;
		leftDoor.transform.localPosition = new Vector3(p,leftDoor.transform.localPosition.y,leftDoor.transform.localPosition.z);
		rightDoor.transform.localPosition = new Vector3(-p,rightDoor.transform.localPosition.y,rightDoor.transform.localPosition.z);
	}
	
	protected override void OnActivate()
	{
		if(!isOpen)
			OpenLock();
		
		else
			CloseLock();
	}
	
	void Start(){
		
	}
	
	IEnumerator StartMoveSound(){
		if(snd_opening == null)
			yield break;
		
		snd_opening.desiredVolume = 0;
		
		Timer timerIn = new Timer(doorMoveSoundFadeinTime);
		
		while(timerIn)
		{
			snd_opening.desiredVolume = timerIn.progress*doorMoveSoundVolume;
			yield return null;
		}
	}
	
	IEnumerator LerpDoors(bool opening){
		isOpen = opening;
		
		float start = leftDoor.transform.localPosition.x;
		float target;
		if(opening)
			target = openOffset;
		else
			target = 0f;
		
		// Determine time it should take to get to other end(they open at the same rate)
		Timer timer = new Timer(Mathf.Abs(leftDoor.transform.localPosition.x-target)*timeToOpenOrClose/Mathf.Abs(openOffset));
		
		StartCoroutine("StartMoveSound");
		
		// Lerp doors until done
		while(timer)
		{
			leftDoor.transform.localPosition = new Vector3(Mathf.Lerp(start,target,timer.progress),leftDoor.transform.localPosition.y,leftDoor.transform.localPosition.z);
			rightDoor.transform.localPosition = new Vector3(Mathf.Lerp(-start,-target,timer.progress),rightDoor.transform.localPosition.y,rightDoor.transform.localPosition.z);
			yield return null;
		}
		
		// Make sure the position is exact
		leftDoor.transform.localPosition = new Vector3(target,leftDoor.transform.localPosition.y,leftDoor.transform.localPosition.z);
		rightDoor.transform.localPosition = new Vector3(-target,rightDoor.transform.localPosition.y,rightDoor.transform.localPosition.z);
		
		// Do doorhit sound if closing or revealing new area
		if(!opening && snd_door_shut != null)
			snd_door_shut.PlayOnce(gameObject);
		if(snd_opening != null)
			// stop opening door noise
			snd_opening.desiredVolume = 0;
		if(opening && snd_areaRevealed != null)
			snd_areaRevealed.PlayOnce();
	}
	
	public void CloseLock()
	{
		StopCoroutine("LerpDoors");
		StartCoroutine("LerpDoors",false);
	}
	
	public void OpenLock()
	{
		StopCoroutine("LerpDoors");
		StartCoroutine("LerpDoors",true);
	}
}
