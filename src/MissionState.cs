using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parent object of all mission scripts. Provides mission script default behaviour.
/// For use in level scripting, see MissionScript objects.
/// </summary>
public abstract class MissionState : MonoBehaviour
{

	//Public vars.
	//Booleans representing whether or not the mission has been completed or failed.
	
	public bool completed
	{
		
		get
		{
			
			return _completed;
		}
		set
		{
			
			if (_completed != value)
			{
				
				_completed = value;
				
				if (_completed)
				{
					
					Complete();
					
				}
			}
		}
	}
	public bool failed
	{
		
		get
		{
			
			return _failed;
			
		}
		set
		{
			
			if (_failed != value)
			{
				
				_failed = value;
			
				if (_failed)
				{
					
					Fail();
					
				}
			}
		}
	}

	/// <summary>
	/// A list of MissionScripts that will be initiated when this one is completed.
	/// </summary>
	public List<MissionState> unlocks;

	/// <summary>
	/// A list of MissionScripts that will be deactivated when this one is completed.
	/// </summary>
	public List<MissionState> deactivates;

	/// <summary>
	/// A list of MissionScripts that will be initiated when this one fails.
	/// </summary>
	public List<MissionState> unlockOnFailure;

	//Private booleans.
	private bool _completed;
	private bool _failed;

	//Is true when the mission is active. Useful for triggers that
	//activation is different from OnTrigger.
	public bool _running;
	public bool running
	{
		get
		{
			
			return _running;
			
		}
		set
		{
			
			if (_running != value)
			{
				
				_running = value;
				
				UpdateRunning ();
				
			}
		}
		
	}
	private void UpdateRunning()
	{
		
		if (_running)
		{
			
			completed = false;
			failed = false;
			OnActivate();
			
		}
		else
		{
			
			OnDeactivate();
			
		}
		
	}

	/// <summary>
	/// Stops this mission, and runs OnCompleted.
	/// </summary>
	private void Complete()
	{

		running = false;
		
		OnCompleted();
		
		foreach (MissionState m in unlocks)
		{
			
			m.running = true;
			
		}
		foreach (MissionState m in deactivates)
		{
			
			m.running = false;
			
		}

	}
	/// <summary>
	/// Stops this mission, and runs OnFailure.
	/// </summary>
	private void Fail()
	{
		
		running = false;
		
		OnFailure();
		
		foreach (MissionState m in unlockOnFailure)
		{
			
			m.running = true;
			
		}
		
	}

	private void Awake()
	{

		Initialize();
		// A state set running in the scene starts once every object has had its Start.
		StartCoroutine(ActivateAfterStart());

	}

	private System.Collections.IEnumerator ActivateAfterStart()
	{

		yield return null;
		if (_running)
		{

			completed = false;
			failed = false;
			OnActivate();

		}
		if (_completed)
		{

			Complete();

		}

	}
	
	public virtual void Initialize() {}
	/// <summary>
	/// Called when the MissionScript is activated.
	/// </summary>
	public virtual void OnActivate() {}
	/// <summary>
	/// Called when the MissionScript is deactivated.
	/// </summary>
	public virtual void OnDeactivate() {}
	/// <summary>
	/// OVERRIDE THIS: This is called with the mission is set to true.
	/// </summary>
	public virtual void OnCompleted() {}
	/// <summary>
	/// OVERRIDE THIS: This function is called when the mission is set to failed.
	/// </summary>
	public virtual void OnFailure() {}

}
