/*
 * Idle state that turns on sight and renderers and freezes motion. A bullet that hits an idle
 * enemy makes it acquire the shooter's PlayerEyesAndRange as its target.
 */
using UnityEngine;

public class AIIdle : MonoBehaviour, AIStateScript
{
	AIObject ai;

	public AIState implementsState
	{
		get { return AIState.idle; }
	}
	
	void Awake () { ai = GetComponent<AIObject>(); }
	
	public void Enter ()
	{
		ai.eyes.isActive = true;
		foreach (Renderer r in ai.renderers) { r.enabled = true; }
	
		ai.motion.Freeze();
	}
	
	public void Exit ()
	{
		
	}
	
	void HitByBullet (Bullet bullet)
	{
		if (ai.state == AIState.idle)
		{
			ai.OnTargetAcquired( bullet.source.GetComponentInChildren<PlayerEyesAndRange>() );
		}
	}
}
