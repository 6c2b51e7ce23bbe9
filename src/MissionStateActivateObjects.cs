using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Given a list of game objects with the <see cref="ActivatedObject"/>
/// script attached, upon completion will activate them all.
/// </summary>
public class MissionStateActivateObjects : MissionState
{
	/// <summary>
	/// The root game objects that contain the ActivatedObjects that this will activate.
	/// </summary>
	public List<GameObject> objectRoots;
	
	List<ActivatedObject> objects;

	public override void OnActivate()
	{

		objects = new List<ActivatedObject>();

		foreach (GameObject objectRoot in objectRoots)
		{
			objects.AddRange(objectRoot.GetComponentsInChildren<ActivatedObject>());
		}
		foreach (ActivatedObject obj in objects)
		{
			obj.Activate ();
		}

	}
	public override void OnDeactivate()
	{

		if (objects == null)
		{
			return;
		}

		foreach (ActivatedObject obj in objects)
		{
			
			obj.Deactivate();
			
		}

	}

}
