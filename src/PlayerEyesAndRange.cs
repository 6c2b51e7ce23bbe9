/*
 * Gives the player eyes that register, when those systems exist, as prey with the visibility
 * system and as an activator with the range system. At Start it creates an AimTarget waypoint that
 * carries FakeEyes. SetFakeEyes moves that waypoint to the player's AimTarget child. GetFakeEyes
 * and ReleaseFakeEyes switch those eyes on or off only when needed and return them.
 */
using System;
using UnityEngine;

public class PlayerEyesAndRange : EyesBase, RangeEntity
{
    VisibilitySystem visi;
    RangeSystem rsys;
	
	GameObject waypoint;
    
    void Start()
    {
        isActive = true;
		
		visi = (VisibilitySystem) FindObjectOfType(typeof(VisibilitySystem));
		if(visi != null)
			visi.SubscribePrey(this);

		rsys = (RangeSystem) FindObjectOfType(typeof(RangeSystem));
		if(rsys != null)
			rsys.SubscribeActivator(this);

        waypoint = SimpleWaypoint.Create(transform.position, "AimTarget").connectedGameObject;
        waypoint.AddComponent<FakeEyes>();
    }
    
    public float range {
        // Logs each request and always returns 0.
        get {
            Debug.Log("Range requested");
            return 0f;
        }
    }
	
    public void SetFakeEyes() {
        waypoint.transform.position = Utils.Find(objectRoot, "AimTarget").transform.position;
    }
	
    public Eyes GetFakeEyes() {
        FakeEyes eyes = waypoint.GetComponent<FakeEyes>();
        if(!eyes.isActive)
            eyes.Activate();
        return eyes;
    }
	
    public Eyes ReleaseFakeEyes () {
        FakeEyes eyes = waypoint.GetComponent<FakeEyes>();
        if(eyes.isActive)
            eyes.Deactivate();
        return eyes;
    }
	
	public void OnEnterRange(RangeEntity other) { 
		
	}
	
	public void OnExitRange(RangeEntity other) {
		
	}
}
