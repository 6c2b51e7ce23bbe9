using UnityEngine;
using System.Collections.Generic;

public class CrusherPush : MonoBehaviour
{
	bool activated;
	
	// put objects in to stand still on top
	
	List<Collider> pushees = new List<Collider>();

	void OnTriggerEnter(Collider other)
	{
		// is a pushee?
		if (other.gameObject.layer == LayerMask.NameToLayer("StickToPlatform") && !pushees.Contains(other))
		{
			if (activated)
				Apply(other.gameObject);
			
			pushees.Add(other);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("StickToPlatform"))
		{
			pushees.Remove(other);
			other.transform.parent = null;
		}
	}
	
	public void Activate()
	{
		activated = true;
		foreach(Collider other in pushees)
		{
			Apply(other.gameObject);
		}
	}
	
	public void Apply(GameObject go)
	{
		go.transform.parent = transform;
		go.SendMessage("AddVelocity", (transform.forward + transform.up * .01f) * 10);
	}

	public void Deactivate()
	{
		activated = false;
		foreach(Collider other in pushees)
		{
			other.transform.parent = null;
		}
		
		// Those still inside are pushed again by the next crush; destroyed ones are dropped.
		pushees.RemoveAll(c => !c);
	}
}
