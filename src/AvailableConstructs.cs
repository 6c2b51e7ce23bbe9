/*
 * Keeps five inspector lists of constructs and grants them to an inventory. GetConstructs
 * recalculates each construct's damage and adds those that cost no experience or are recorded as
 * unlocked in the game settings. BuyConstruct records a new unlock and adds the construct to the
 * Player-tagged inventory. Each construct it grants is marked owned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class AvailableConstructs : MonoBehaviour
{
	public List<LanveTixConstruct> plasma;
	public List<LanveTixConstruct> bat;
	public List<LanveTixConstruct> whip;
	public List<LanveTixConstruct> smoke;
	public List<LanveTixConstruct> thunder;

	private LanveTixInventory inv;
	
	public List<List<LanveTixConstruct>> _constructs = new List<List<LanveTixConstruct>>();
	/// <summary>
	/// The getter is lazy, so callers that run before Awake still see the five lists.
	/// </summary>
	public List<List<LanveTixConstruct>> constructs {
		get {
			if(!initialized) Initialize();
			return _constructs;
		}
	}
	private bool initialized = false;
	
	void Awake() {
		if(!initialized)
			Initialize();
	}
	
	void Initialize() {
		// The flag is set before the lists are added because Add goes through the constructs
		// getter, which would otherwise call Initialize again without end.
		initialized = true;
		constructs.Add(plasma);
		constructs.Add(bat);
		constructs.Add(whip);
		constructs.Add(smoke);
		constructs.Add(thunder);
	}

	public void GetConstructs(LanveTixInventory inv) {
		foreach(var constructList in constructs) {
			foreach(LanveTixConstruct c in constructList) {
				c.RecalculateDamage();
				if(c.experienceCost == 0
				|| GameSettings.GetConstructs().Contains(c.constructNameKey)) {
					inv.AddConstruct(c);
					c.owned = true;
				}
			}
		}
	}
	
	public void BuyConstruct(LanveTixConstruct c) {
		// Owned constructs are skipped, so the unlock and the inventory add happen only once.
		if(!c.owned) {
			GameSettings.UnlockConstruct(c.constructNameKey);
			LanveTixInventory inv = Hierarchy.GetComponentWithTag<LanveTixInventory>("Player");
			inv.AddConstruct(c);
			c.owned = true;
		}
	}
}
