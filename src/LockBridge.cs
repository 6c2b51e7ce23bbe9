using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Represents a lockable bridge.
/// </summary>
public class LockBridge : LockBarrier
{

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

	/// <summary>
	/// The initial Z rotation of the bridge.
	/// </summary>
	public float closedRotation = 90;

	/// <summary>
	/// The final Z rotation of the bridge.
	/// </summary>
	public float openRotation;

	private void Start() {

		//Put the bridge platforms in their closed rotation.
		List<GameObject> bridges = Utils.FindAllTagged(gameObject, "BridgePlatform");

		foreach(GameObject g in bridges)
		{
			
			g.transform.localRotation = Quaternion.Euler(0, 0, closedRotation);
			
		}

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
	private IEnumerator LerpBridge(float rotationTarget)
	{
		
		List<GameObject> bridges = Utils.FindAllTagged(gameObject, "BridgePlatform");
		
		float[] start = new float[bridges.Count];
		
		for (int i = 0; i < bridges.Count; i++)
		{
			
			start[i] = bridges[i].transform.localRotation.eulerAngles.z;
			
		}
		
		Timer t = new Timer(Mathf.Abs(bridges[0].transform.localRotation.eulerAngles.z - rotationTarget) * timeToOpenOrClose / Mathf.Abs(openRotation - closedRotation));
		
		if (snd_opening != null)
		{
			
			snd_opening.PlayOnce();
			
		}
		
		while (t)
		{
			
			for (int i = 0; i < bridges.Count; i++)
			{
				
				bridges[i].transform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(start[i], rotationTarget, t.progress));
				
			}
			
			yield return null;
			
		}
		
		for (int i = 0; i < bridges.Count; i++)
		{
			
			bridges[i].transform.localRotation = Quaternion.Euler(0, 0, rotationTarget);
			
		}
		
		if (snd_areaRevealed != null)
		{
			
			snd_areaRevealed.PlayOnce();
			
		}

	}

	public override void CloseLock ()
	{

		StopCoroutine("LerpBridge");
		StartCoroutine("LerpBridge", closedRotation);
		locked = true;

	}
	public override void OpenLock ()
	{

		StopCoroutine("LerpBridge");
		StartCoroutine("LerpBridge", openRotation);
		locked = false;
		
	}

}
