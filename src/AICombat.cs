/*
 * Base for AI combat behaviours that start and stop fighting as coroutines.
 */
using UnityEngine;

public abstract class AICombat : MonoBehaviour
{	
	public abstract Coroutine StartFighting(Navigator target);
	public abstract Coroutine StopFighting();
}
