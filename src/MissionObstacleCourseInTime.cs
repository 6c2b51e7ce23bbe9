using UnityEngine;

public class MissionObstacleCourseInTime : MissionState
{
	
	//This script's override of MissionScript's activation function,
	//fading out the HUD timer and playing the success sound effect.
	
	private HUD Hud;

	public string successSoundId;
	private ManagedClip successClip;
	
	public float hudFadeTime = 1;

	public override void Initialize ()
	{

		Hud = 										GameObject.Find ("HUD").GetComponent<HUD>();

		if (successSoundId.Length > 0)
		{
			successClip = ManagedAudio.GetClip(successSoundId);
		}

	}
	//Called when this mission script is activated.
	public override void OnActivate ()
	{
		
		Hud.FadeOutTimer (hudFadeTime);

		if (successClip != null)
		{
			successClip.PlayOnce();
		}
	}
	

	
}
