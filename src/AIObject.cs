/*
 * Ties together an AI's sibling components and runs its behaviour states. Each AIState maps to the
 * AIStateScript components that implement it, and a switch calls Exit on the old state's scripts
 * and then Enter on the new one's. The range system wakes an inactive AI into idle, or into dead
 * if it died meanwhile, and puts it to sleep when it leaves range. Acquiring a target sets the
 * eyes and navigator to follow, and goes hostile at once if the target is reachable. Otherwise it
 * polls each frame while the AI is idle or leashed. A static flag can hold every AI in the leash
 * state.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AIObject : RangeBase, Targeter {
	public AIState state;

	[HideInInspector]
	public AINavigation navigation;

	[HideInInspector]
	public AIMovement motion;

	[HideInInspector]
	public AICombat combat;

	[HideInInspector]
	public AIEyes eyes;

	[HideInInspector]
	public Renderer[] renderers;

	public GameObject currentTarget {
		get {
			return currentTargetEyes.objectRoot;
		}
	}

	[HideInInspector]
	public Eyes currentTargetEyes;

	[HideInInspector]
	public Eyes realTargetEyes;

	public Navigator targetNavigator;
	[HideInInspector]
	public Animation anim;

	[HideInInspector]
	public AnimationProperties props;

	void Awake() {
		anim = GetComponentInChildren<Animation> ();
		props = GetComponentInChildren<AnimationProperties> ();
		renderers = GetComponentsInChildren<Renderer> ();
		navigation = GetComponent<AINavigation>();
		motion = GetComponent<AIMovement>();
		combat = GetComponent<AICombat>();
		eyes = GetComponent<AIEyes>();
	}

	private Dictionary<AIState,List<AIStateScript>> _stateScripts;
	/// <summary>
	/// Built once on first use from the components on this object. States that no script implements
	/// get no key, so switches to them are ignored.
	/// </summary>
	private Dictionary<AIState,List<AIStateScript>> stateScripts {
		get {
			if(_stateScripts == null) {
				_stateScripts = new Dictionary<AIState,List<AIStateScript>>();
				var found = GetComponents(typeof(AIStateScript));
				foreach(AIStateScript a in found) {
					if(!_stateScripts.ContainsKey(a.implementsState)) {
						_stateScripts.Add(a.implementsState, new List<AIStateScript>(1));
					}
					_stateScripts[a.implementsState].Add(a);
				}
			}

			return _stateScripts;
		}
	}

	private bool switched;

	private RangeSystem rangeSystem;
	void Start () {
		eyes.RegisterTargeter(this);

		rangeSystem = RangeSystem.instance;
		rangeSystem.SubscribeSleeper(this);

		// Skips entering the initial state if a switch already ran before Start, since that switch
		// has already called Enter on the new state's scripts.
		if(!switched) {
			foreach(var script in stateScripts[state]) {
				script.Enter();
			}
		}
	}
	
	void OnDestroy() {
		rangeSystem.UnsubscribeSleeper(this);
	}

	protected static bool forceLeashed = false;
	public void AttemptStateSwitch(AIState s) {
		if(forceLeashed && s != AIState.leash) {
			return;
		}

		if(state != s && stateScripts.ContainsKey(s)) {
			switched = true;
			foreach(var script in stateScripts[state]) {
				MonoBehaviour mb = (MonoBehaviour)script;
				// Scripts whose components have been destroyed compare false here and are skipped.
				if(mb) {
					script.Exit();
				}
			}
			state = s;
			foreach(var script in stateScripts[state]) {
				MonoBehaviour mb = (MonoBehaviour)script;
				if(mb) {
					script.Enter();
				}
			}
		}
	}

	public static void ForceAllLeashed(bool leash) {
		if(leash == forceLeashed) return;

		// The flag is set first so that the switches below are let through. Coroutines are stopped,
		// and their poll marked as ended, so no pending BackToHostile switch can pull an AI out of
		// the leash state and a later unreachable target starts a new poll.
		forceLeashed = leash;
		AIObject[] found = (AIObject[])GameObject.FindObjectsOfType(typeof(AIObject));
		foreach(var a in found) {
			a.StopAllCoroutines();
			a.checkingHostile = false;
			if(leash) {
				a.AttemptStateSwitch(AIState.leash);
			}
			else {
				a.AttemptStateSwitch(AIState.idle);
			}
		}
	}

	private bool dead;
	private void Die() {
		// Recorded so that coming back into range later puts the AI straight into the dead state.
		dead = true;

		if(state != AIState.asleep) {
			AttemptStateSwitch(AIState.dead);
		}
	}

	public override void OnEnterRange(RangeEntity other) {
		if(dead) {
			AttemptStateSwitch(AIState.dead);
		}
		else if (state == AIState.asleep) {
			AttemptStateSwitch(AIState.idle);
		}
	}

	public override void OnExitRange(RangeEntity other) {
		AttemptStateSwitch(AIState.asleep);
	}

	public void SwitchToFakeEyes() {
		currentTargetEyes = ((PlayerEyesAndRange)realTargetEyes).GetFakeEyes();
		targetNavigator = (currentTarget == null ? null : (Navigator)currentTarget.GetComponent(typeof(Navigator)));
	}

	public void ReleaseFakeEyes() {
		((PlayerEyesAndRange)realTargetEyes).ReleaseFakeEyes();
		currentTargetEyes = realTargetEyes;
		targetNavigator = (currentTarget == null ? null : (Navigator)currentTarget.GetComponent(typeof(Navigator)));
	}
	
	public void OnTargetAcquired(Eyes target) {
		realTargetEyes = target;
		currentTargetEyes = target;
		// Called with non-null eyes, currentTarget reads the eyes set just above.
		targetNavigator = (target == null ? null : (Navigator)currentTarget.GetComponent(typeof(Navigator)));

		if(targetNavigator == null || targetNavigator.isReachable) {
			AttemptStateSwitch(AIState.hostile);
		}
		else if(!targetNavigator.isReachable && !checkingHostile) {
			StartCoroutine(BackToHostile(targetNavigator));
		}
	}

	private bool checkingHostile;
	public IEnumerator BackToHostile (Navigator n) {
		checkingHostile = true;
		// Polls once per frame. The loop ends without switching as soon as something else moves
		// the AI out of idle or leash.
		while(state == AIState.idle || state == AIState.leash) {
			if(n.isReachable) {
				checkingHostile = false;
				AttemptStateSwitch(AIState.hostile);
				yield break;
			}

			yield return null;
		}

		checkingHostile = false;
	}
}
