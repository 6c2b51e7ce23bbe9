/*
 * Leash state that runs the enemy back to the position it held when Start ran. Start creates a
 * waypoint there, with LeashEyes copied from the enemy's eyes. CheckRange, polled once per second,
 * forces the leash state beyond leashRange and switches to idle within one unit of the spot.
 */
using UnityEngine;

public class AILeash : MonoBehaviour, AIStateScript {
	
	AIObject				ai;
	
	public float leashRange = 80.0f;
	Navigator				leash;
	LeashEyes				eyes;
	// Use this for initialization
	void Awake () { ai = GetComponent<AIObject>(); }
	
	public AIState implementsState { get { return AIState.leash; } }
	
	public Transform leashSpot
	{
		get { return leash.connectedTransform; }
	}
	
	void Start ()
	{
		leash = SimpleWaypoint.Create(transform.position, "EnemyLeashPoint");
		eyes = leash.connectedGameObject.AddComponent<LeashEyes>();
		eyes.CopyFrom(GetComponent<EyesBase>());
		
		// A random first delay of up to one second spreads the enemies' checks across different
		// frames.
		InvokeRepeating("CheckRange", Random.value, 1.0f);
	}
	
	public void Enter ()
	{
		foreach (Renderer r in ai.renderers) { r.enabled = true; }
		ai.motion.SetWaypoint(leash, AIMoveType.run);
		ai.navigation.FocusOff();
		eyes.StartLeash(ai);
		
		if (ai.anim != null) ai.anim.CrossFade(AnimationNames.run, ai.props.GetFadeInTime(AnimationNames.run));
	}
	
	public void Exit ()
	{
		eyes.StopLeash();
	}
	
	void CheckRange ()
	{
		float dist = Vector3.Distance(transform.position, leash.connectedTransform.position);
		if (dist > leashRange && ai.state != AIState.leash)
		{
			ai.AttemptStateSwitch(AIState.leash);
		}
			
		if (dist < 1.0f && ai.state == AIState.leash)
		{
			ai.AttemptStateSwitch(AIState.idle);
		}
	}
}
