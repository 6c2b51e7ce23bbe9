/*
 * Runs the disabled state. The AI stops seeing and moving but stays visible, and a bullet that
 * hits it while still disabled makes it take the shooter's player eyes as its target.
 */
using UnityEngine;

public class AIDisabled : MonoBehaviour, AIStateScript
{
    AIObject ai;

	public AIState implementsState {
		get {
			return AIState.disabled;
		}
	}

	void Awake() {
        ai = GetComponent<AIObject>();
    }
    
    public void Enter()
    {
        ai.eyes.isActive = false;
        foreach(Renderer r in ai.renderers)
            r.enabled = true;
		if(ai.motion != null)
		    ai.motion.Freeze();
    }
    
    public void Exit()
    {
    }
    
	void HitByBullet(Bullet bullet) {
		if(ai.state == AIState.disabled)
			ai.OnTargetAcquired(bullet.source.GetComponentInChildren<PlayerEyesAndRange>());
	}
}
