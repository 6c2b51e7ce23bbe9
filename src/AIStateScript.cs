/*
 * Lists AI states, and an interface for per-state scripts that report their state and have Enter
 * and Exit hooks.
 */
using UnityEngine;

public enum AIState : int
{
    asleep,
    idle,
    hostile,
    dead,
    leash,
    disabled
    }
    ;

public interface AIStateScript {
	AIState implementsState { get; }
	void Enter();
	void Exit();
}
