using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fails a level after a set amount of time,
/// unless another script is completed first.
/// </summary>
public class MissionStateTimer : MissionState
{

	/// <summary>
	/// How long the user has to complete the level.
	/// </summary>
	public float duration;

	/// <summary>
	/// The state used to cancel this timer; normally
	/// this is some kind of completion state.
	/// </summary>
	public MissionState stopCondition;

	public Timer timer;

	/// <summary>
	/// Gets the remaining time.
	/// </summary>
	/// <value>The remaining.</value>
	public float remaining
	{
		get
		{
			return duration - timer.progress * duration;
		}
	}

	public bool bindToDifficulty;
	public float duration_easy;
	public float duration_normal;
	public float duration_hard;

	public override void OnActivate ()
	{

		StartCoroutine("Run");

		if (bindToDifficulty)
		{
			switch(GameSettings.difficulty)
			{
				
			case GameSettings.Difficulty.Easy:
			{
				
				duration = duration_easy;
				
				break;
				
			}
			case GameSettings.Difficulty.Normal:
			{
				
				duration = duration_normal;
				
				break;
				
			}
			case GameSettings.Difficulty.Hard:
			{
				
				duration = duration_hard;
				
				break;
				
			}
				
			}
		}
	}
	public override void OnDeactivate ()
	{

		StopCoroutine("Run");

	}
	
	private IEnumerator Run()
	{
		
		yield return null;

		timer = new Timer(duration);
		
		while (timer)
		{
			
			if (stopCondition != null)
			{

				if (stopCondition.completed)
				{

					completed = true;
					yield break;

				}
				if (stopCondition.failed)
				{
					break;
				}
			}

			yield return null;
			
		}
		
		failed = true;

	}
	
}
