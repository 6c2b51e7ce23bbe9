/*
 * Maps limb names to bone transforms from an inspector-filled list. The dictionary is built lazily
 * on the first GetLimb call, so later edits to limbs are not seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class LimbLookup : MonoBehaviour
{
	[System.Serializable]
	public class Limb
	{
		public string		name;
		public Transform	bone;
	}
	
	public List<Limb>	limbs;
	
	bool initialized;
	
	Dictionary<string, Limb> limbLookup = new Dictionary<string, Limb>();

	void Initialize()
	{
		initialized = true;
		foreach(var limb in limbs)
		{
			limbLookup.Add(limb.name,limb);
		}
	}

	public Transform GetLimb(string name)
	{
		if (!initialized) 
			Initialize();
		// Duplicate names throw during the first lookup's initialization, and an unknown name
		// throws KeyNotFoundException.
		return limbLookup[name].bone;	
	}
}
