/*
 * Subscribes to the shared VisibilitySystem on Start and passes each enter-view event to every
 * registered Targeter; exit events do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIEyes : EyesBase {
	VisibilitySystem visi;
	/// <summary>
	/// Targeters are notified in registration order, and one registered twice is notified twice.
	/// </summary>
	List<Targeter> listeners = new List<Targeter>();
	
	// Use this for initialization
	void Start() {
		visi = VisibilitySystem.instance;
		visi.SubscribeWatcher(this);
	}

	void OnDestroy() {
		visi.UnsubscribeWatcher(this);
	}

	public void RegisterTargeter(Targeter t) {
		listeners.Add(t);
	}

	public override void OnEnterView(Eyes other)
	{
		foreach(var l in listeners)
			l.OnTargetAcquired(other);
	}

	public override void OnExitView(Eyes other)
	{
	}
}
