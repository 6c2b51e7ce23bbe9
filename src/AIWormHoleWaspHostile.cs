using UnityEngine;
using System.Collections;

/// <summary>
/// Hostile state for a wasp that emerges from a wormhole near its spawn point. Run picks a spot
/// near the target within fadeRange of basePosition and plays Appear. It then alternates
/// AttackModus, which shoots in place while turning toward the target, and MoveModus, which flies
/// in to sting and then moves to a new spot. This repeats until Exit sets interrupt or CheckRange
/// sets abort, after which Vanish plays and, unless the state was interrupted, the wasp returns to
/// idle.
/// </summary>
public class AIWormholeWaspHostile : MonoBehaviour, AIStateScript {
	AIObject							ai;
	
	public Transform					wormHole;
	public Transform					wasp;

	public Vector3						wormHoleStartScale;
	public Vector3						waspStartScale;

	public Vector3 						waspStartPos;
	
	public float 						wormHoleFadeTime 					= 0.5f;
	public float 						waspFadeTime 						= 0.6f;
	public float						interTiming 						= 0.35f;
	
	public float 						distanceToPlayer 					= 8.0f;
	public float 						rotateSpeed							= 5.0f;

	public float						minAttackTime						= 3.0f;
	public float						maxAttackTime						= 6.0f;
	
	public float 						timeBetweenShots			 		= 1.0f;
	public float 						stingDistance						= 1.0f;
	public float						flySpeed 							= 7.0f;
	public float						timeBeforeAttack					= 1.5f;
	
	/// <summary>
	/// Radius around basePosition in which the wasp appears, taken from the eyes' viewingRange. The
	/// fight is aborted once the target is more than 1.1 times this far from basePosition.
	/// </summary>
	float 								fadeRange;

	Vector3 							basePosition;
	
	/// <summary>
	/// interrupt is set only by Exit and suppresses the switch to idle after Vanish. abort is also
	/// set by CheckRange, and it cuts the attack and flight loops short.
	/// </summary>
	bool 								interrupt;
	bool								abort;
	
	MeleeWeapon							weapon;
	
	ManagedClip							appear;
	ManagedClip							vanish;
	ManagedClip							fly;
	AudioSource							flySrc;
	
	void Awake () 
	{
		ai = GetComponent<AIObject>();
		weapon = GetComponentInChildren<MeleeWeapon>();
		basePosition = transform.position;
		
		appear 		= ManagedAudio.GetClip("waspwormholeopens");
		vanish 		= ManagedAudio.GetClip("waspwormholecloses");
		fly 		= ManagedAudio.GetClip("waspfly");
	}
	
	void Start () 
	{
		fadeRange = GetComponent<AIEyes>().viewingRange;
		// The wasp stays hidden until Appear enables its renderers.
		foreach (Renderer r in ai.renderers) { r.enabled = false; }
		
		// the hole doesn't have an animator so we need to rmeove it here again
		var list = new System.Collections.Generic.List<Renderer>(ai.renderers);
		list.Remove(wormHole.renderer);
		ai.renderers = list.ToArray();
	}

	public AIState 		implementsState 
	{
		get { return AIState.hostile; } 
	}
	
	public void Enter ()
	{
		abort = false;
		interrupt = false;
		ai.eyes.isActive = false; // restore these properties because Navigator overwrites them.
		
		StartCoroutine(Run());
	}
	
	public void Exit ()
	{
		interrupt = true;
		abort = true;
		// Releases the looping fly sound that Appear started.
		fly.CleanUp(flySrc);
	}
	
	Vector3 ToTarget(Vector3 pos)
	{
		Vector3 tgt = ai.currentTarget.transform.position - pos;
		tgt.y = 0.0f;
		return tgt;
	}
	
	IEnumerator PickRandomLocation()
	{
		do
		{
			Vector2 v2 = Random.insideUnitCircle;
			// Picks a uniform point in a circle of radius fadeRange, trying one candidate per
			// frame until one lies within distanceToPlayer of the target or the fight is stopped.
			// A stop keeps the last candidate.
			randomLocation =  basePosition + new Vector3(v2.x, 0.0f, v2.y) * fadeRange;
			yield return null;	
		}
		while(Vector3.Distance(randomLocation, ai.currentTarget.transform.position) > distanceToPlayer && !abort && !interrupt);
	}
	
	IEnumerator Focus()
	{
		while(true)
		{
			Vector3 tgt = ToTarget(transform.position);
			// Each frame the wasp turns a fraction Time.deltaTime * rotateSpeed toward the
			// flattened direction to the target; at 60 fps and speed 5, that is about 8 percent.
			transform.forward = Vector3.Slerp(transform.forward, tgt, Time.deltaTime * rotateSpeed);
			yield return null;
		}
	}
	
	IEnumerator AttackModus ()
	{
		StartCoroutine("Focus");
		
		// Shoots once every timeBetweenShots for a random span between minAttackTime and
		// maxAttackTime. A shot whose wait ends after the span, or on abort, still plays.
		var t = new Timer(Random.Range(minAttackTime, maxAttackTime));
		while(t && !abort)
		{
			Timer t2 = new Timer(timeBetweenShots);
			while(t2 && !abort)
			{
				yield return null;
			}
			yield return Utils.PlayAndFadeOutAnimation(ai.anim, "shoot", ai.props.GetFadeInTime("shoot"), ai.props.GetFadeInTime("shoot"));
		}
		
		StopCoroutine("Focus");
	}
	
	IEnumerator StingPlayer ()
	{
		StartCoroutine("Focus");
		
		Utils.PlayAnimation(ai.anim, "fly", ai.props.GetFadeInTime("fly"));
		
		float distance;
		do
		{	
			// Aims one unit above the target's position.
			Vector3 targetVector	= (ai.currentTarget.transform.position + Vector3.up) - transform.position;
			float size = targetVector.magnitude;
			float speed = Time.deltaTime * flySpeed;
			transform.position += targetVector / size * speed;
			// size minus the step is the distance left after this frame's move, so the flight
			// stops once that distance is within stingDistance.
			distance = size - speed;
			yield return null;
			
		}while(distance > stingDistance && !abort);
				
		yield return Utils.FadeOutAnimation(ai.anim, "fly", ai.props.GetFadeInTime("fly"));
		
		if(!abort)
		{
			// The weapon is lethal only during the sting clip, and an aborted flight skips the
			// sting entirely.
			weapon.lethal = true;
			yield return Utils.PlayAndFadeOutAnimation(ai.anim, "sting", ai.props.GetFadeInTime("sting"), ai.props.GetFadeInTime("sting"));
			weapon.lethal = false;
		}
		
		StopCoroutine("Focus");
	}

	Vector3 randomLocation;
	IEnumerator MoveToRandomSpot ()
	{
		yield return StartCoroutine(PickRandomLocation());
		
		Vector3 target = randomLocation;
		Vector3 toTarget  = target - transform.position;
		toTarget.y = 0.0f;
		
		Utils.PlayAnimation(ai.anim, "fly", ai.props.GetFadeInTime("fly"));
		
		float distance;
		do
		{
			Vector3 targetVector	= target - transform.position;
			float size = targetVector.magnitude;
			float speed = Time.deltaTime * flySpeed;
			transform.position += targetVector / size * speed;
			// Turns toward the travel direction fixed at the start of the flight, not toward the
			// target.
			transform.forward = Vector3.Slerp(transform.forward, toTarget, Time.deltaTime * rotateSpeed);
			
			distance = size - speed;
			yield return null;
			
		}while(distance > 0.1f && !abort);
		
		yield return Utils.FadeOutAnimation(ai.anim, "fly", ai.props.GetFadeInTime("fly"));
	}
	
	IEnumerator MoveModus ()
	{
		yield return StartCoroutine(StingPlayer());
		yield return StartCoroutine(MoveToRandomSpot());
	}
	
	IEnumerator CheckRange ()
	{
		while(true)
		{
			float dist = Vector3.Distance(ai.currentTarget.transform.position, basePosition);
			// With a viewingRange of 20, the fight aborts once the target is more than 22 units
			// from basePosition.
			if (dist > fadeRange * 1.1f)
			{
				abort = true;
				yield break;
			}
			
			yield return null;
		}
	}
			

	IEnumerator Run ()
	{
		yield return StartCoroutine(PickRandomLocation());
		// The wasp is moved to its spot and faced at the target before Appear makes it visible.
		transform.position = randomLocation;
		transform.forward = ToTarget(randomLocation);
		
		yield return StartCoroutine(Appear());
		
		StartCoroutine("CheckRange");
		// CheckRange now runs alongside the fight, so a target leaving the area sets abort and
		// ends the loop after the current AttackModus or MoveModus returns.
		yield return new WaitForSeconds(timeBeforeAttack);
		
		while(!interrupt && !abort)
		{
			yield return StartCoroutine("AttackModus");
			
			yield return StartCoroutine("MoveModus");
			yield return null;
		}
		
		StopCoroutine("CheckRange");
		
		yield return StartCoroutine(Vanish());
		
		// Only an end by abort, not by Exit, requests the idle state.
		if (!interrupt)
		{
			ai.AttemptStateSwitch(AIState.idle);
		}
		
		StopAllCoroutines();
	}
	
	IEnumerator ScaleWormHole(Vector3 start, Vector3 end, float duration)
	{
		wormHole.localScale = start;
		Timer timer = new Timer(duration);
		while (timer)
		{
			// The lerp follows timer.progress, and the assignment after the loop sets the exact
			// end scale.
			wormHole.localScale = Vector3.Lerp(start, end, timer.progress);
			yield return null;
		}
		wormHole.localScale = end;
	}
	
	IEnumerator MoveWasp (Vector3 startScale, Vector3 endScale, Vector3 startPosition, Vector3 endPosition, float duration)
	{
		wasp.localScale = startScale;
		wasp.localPosition = startPosition;
	
		Timer timer = new Timer(duration);
		while (timer)
		{
			wasp.localScale = Vector3.Lerp(startScale, endScale, timer.progress);
			wasp.localPosition = Vector3.Lerp(startPosition, endPosition, timer.progress);
			yield return null;
		}
		wasp.localScale = endScale;
		wasp.localPosition = endPosition;
	}
	
	IEnumerator Appear ()
	{
		// make the WormHole visible
		wormHole.renderer.enabled = true;
		
		appear.PlayOnce(transform.position);
		
		// start the scale animation: hole scales up
		StartCoroutine(ScaleWormHole( wormHoleStartScale, Vector3.one, wormHoleFadeTime));
		
		// The wasp shows up interTiming after the hole starts growing, while the hole is still
		// opening; with the defaults, that is 0.35 seconds into a 0.5-second grow.
		yield return new WaitForSeconds(interTiming);
		
		// make the Wasp visible
		foreach (Renderer r in ai.renderers) { r.enabled = true; }
		
		
		flySrc = fly.PlayLooping(gameObject);
		
		// wasp: move from y = waspStartPos.y to 0
		yield return StartCoroutine(MoveWasp(waspStartScale, Vector3.one, waspStartPos, Vector3.zero, waspFadeTime ));
			
		// The closing sound plays just as the hole starts to shrink behind the emerged wasp.
		vanish.PlayOnce(transform.position);

		// scale hole down
		yield return StartCoroutine(ScaleWormHole(Vector3.one, wormHoleStartScale, wormHoleFadeTime));
		
		wormHole.renderer.enabled = false;
	}      
	
	IEnumerator Vanish ()
	{
		wormHole.renderer.enabled = true;
		appear.PlayOnce(transform.position);
		// Mirror of Appear: the hole reopens, the wasp slides back to waspStartPos and shrinks,
		// and only then are its renderers hidden before the hole closes.
		StartCoroutine(ScaleWormHole(wormHoleStartScale, Vector3.one, wormHoleFadeTime));
				
		yield return new WaitForSeconds(interTiming);
					
		// wasp: move from y = 0 to startPosition.y
		yield return StartCoroutine(MoveWasp(Vector3.one, waspStartScale, Vector3.zero, waspStartPos, waspFadeTime));
		
		foreach (Renderer r in ai.renderers) { r.enabled = false; }
		vanish.PlayOnce(transform.position);
		
		// scale hole down
		yield return StartCoroutine(ScaleWormHole(Vector3.one, wormHoleStartScale, wormHoleFadeTime));
		
		wormHole.renderer.enabled = false;
	}
	
	void Die()
	{
		// Stops every coroutine of this state, including Run, and frees the fly sound source.
		StopAllCoroutines();
		fly.CleanUp(flySrc);
	}
	
	void OnDrawGizmosSelected()
	{
		// visualize the wasps crawl distance
		Gizmos.DrawLine(transform.position + transform.TransformDirection(waspStartPos), transform.position);
	}
}
