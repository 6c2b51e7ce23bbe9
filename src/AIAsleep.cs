/*
 * Puts its AI object to sleep. Enter stops navigation and freezes motion if a navigation component
 * exists, turns the eyes off and hides every renderer. Exit only turns navigation back on.
 */
using UnityEngine;

public class AIAsleep : MonoBehaviour, AIStateScript
{
    AIObject ai;
	public AIState implementsState {
		get {
			return AIState.asleep;
		}
	}

	void Awake() {
        ai = GetComponent<AIObject>();
    }
    
    public void Enter()
    {
        if(ai.navigation != null) { 
            ai.navigation.isActive = false;
            ai.motion.Freeze();
        }
        ai.eyes.isActive = false;
        foreach(Renderer r in ai.renderers)
            r.enabled = false;
    }
    
    public void Exit()
    {
        if(ai.navigation != null) { 
            ai.navigation.isActive = true;
        }
    }
}
