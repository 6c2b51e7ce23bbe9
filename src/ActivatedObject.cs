using UnityEngine;

public class ActivatedObject : MonoBehaviour
{
	public bool		activated = false;

	public void Awake()
	{
		Initialize();
		
		if (activated)
			Activate();
		else
			OnDeactivate();
	}
	
	public void Activate()
	{
		OnActivate();
		
		activated = true;
	}

	public void Deactivate()
	{
		OnDeactivate();
		
		activated = false;
	}
	
	protected virtual void Initialize()
	{
	}
	
	protected virtual void OnActivate()
	{
	}

	protected virtual void OnDeactivate()
	{
	}	
}
