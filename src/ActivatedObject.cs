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
		bool wasActivated = activated;
		OnActivate();
		
		// OnActivate may switch the object off again (a strobe light toggles): keep what it left.
		if (activated == wasActivated)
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
