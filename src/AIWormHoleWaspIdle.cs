/*
 * Idle state for the wormhole wasp. If navigation exists, it disables navigation and freezes
 * motion while idle, keeps sight on, and re-enables navigation on exit.
 */
using UnityEngine;

public class AIWormholeWaspIdle : MonoBehaviour, AIStateScript {
	AIObject							ai;
	
	void Awake () { ai = GetComponent<AIObject>(); }
	
	public AIState implementsState { get { return AIState.idle; } }
	
	public void Enter ()
	{
		if( ai.navigation != null )
		{
			ai.navigation.enabled = false;
			ai.motion.Freeze();
		}
			
		ai.eyes.isActive = true;
	}
	
	public void Exit ()
	{
		if (ai.navigation != null)
		{
			ai.navigation.enabled = true;
		}
	}
}
