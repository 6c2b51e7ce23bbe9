using UnityEngine;
using System.Collections;

public class AIPatrol : MonoBehaviour, AIStateScript {
	
	public float		patrolRange		= 7.0f;
	AIObject			ai;
	Navigator			patrol;
	AILeash				leash;
	
	void Awake ()
	{
		ai = GetComponent<AIObject>();
		leash = GetComponent<AILeash>();
		
		patrol = SimpleWaypoint.Create(transform.position, "EnemyPatrolPoint");
	}
	
	public AIState implementsState { get { return AIState.idle; } }
	
	public void Enter ()
	{
	    ai.eyes.isActive = true;
		foreach (Renderer r in ai.renderers) { r.enabled = true; }
		if (gameObject.active)
		{	
			StartCoroutine("Patrol");	
		}
	}
	
	public void Exit ()
	{
		ai.eyes.isActive = false;
		StopCoroutine("Patrol");
	}
	
	IEnumerator Patrol ()
	{
		// wait a frame so that the leash has a chance to instantiate
		yield return null;
		
		Transform l = leash.leashSpot;
		// always try moving
		while(true)
		{
			bool success = false;
			// if by chance the leash is in an unreachable area, 
			// we need to reduce the area size until we don't land on unreachable.
			float rangeReducer = 1.0f;
			while(!success)
			{
				Vector2 v = Random.insideUnitCircle * patrolRange * rangeReducer;
				success = SimpleWaypoint.Relocate(patrol, new Vector3(v.x, 0.0f, v.y) + l.position);
				rangeReducer = Mathf.Clamp01(rangeReducer*0.97f);
				yield return null;
			}
			
			yield return ai.motion.SetWaypoint(patrol, AIMoveType.walk);
		}
	}
	void OnDrawGizmosSelected()
	{
		if(patrol != null)
		{
			Gizmos.color = Color.cyan; 
			Gizmos.DrawSphere(patrol.position, .4f);
		}
	}
}
