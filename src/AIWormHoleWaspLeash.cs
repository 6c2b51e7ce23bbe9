/*
 * Leash state for the wormhole wasp, which immediately requests the idle state instead of moving
 * back.
 */
using UnityEngine;

public class AIWormHoleWaspLeash : MonoBehaviour, AIStateScript {
	
	AIObject							ai;
	
	void Awake () { ai = GetComponent<AIObject>(); }
	
	public AIState implementsState { get { return AIState.leash; } }
	
	public void Enter ()
	{
		ai.AttemptStateSwitch(AIState.idle);
	}
	
	public void Exit ()
	{
	}
}
