/*
 * Serializable reference to a public method chosen by index from a list of method names, invoked
 * by reflection on a MonoBehaviour with no arguments. Setting Method caches whether the name
 * resolves on obj, and MethodGoneMissing compares that cache against a fresh lookup.
 */
using UnityEngine;
using System.Reflection;

[System.Serializable]
public class InterfaceCallback
{
	public MonoBehaviour			obj;
	public string[]					methodList;
	public int						method;
	protected bool					methodExists;
	
	public InterfaceCallback()
	{

	}
	
	public object Invoke()
	{
		if (obj != null && methodList != null)
		{
			// The method is looked up by name on every call, and its return value is passed
			// through. Null obj or methodList, or an unresolved name, return null.
			MethodInfo mi = obj.GetType().GetMethod(methodList[method]);
			if (mi != null)
				return mi.Invoke(obj, null);
		}
		return null;
	}	
	
	public int Method
	{
		get {return method;}
		set
		{
			method = value;
			methodExists = MethodExists();
		}
	}
	
	/// <summary>
	/// Returns true only once, on the first check after a previously resolving method stops
	/// resolving. The cache is then cleared, so later calls return false.
	/// </summary>
	public bool MethodGoneMissing()
	{
		if (methodExists == true && MethodExists() == false)
		{
			methodExists = false;
			return true;
		}
		return false;
	}
	
	public bool MethodExists()
	{
		if (obj == null || methodList == null)
			return false;
		
		MethodInfo mi = obj.GetType().GetMethod(methodList[method]);
		
		return !(mi == null);
	}
}
