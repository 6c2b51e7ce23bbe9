/*
 * A watcher that sees through walls and, while leashed, forwards each target entering its view to
 * the AIObject given to StartLeash.
 */
using UnityEngine;

public class LeashEyes : EyesBase {
	VisibilitySystem visi;

	AIObject ai;
	
	void Start () {
		visi = VisibilitySystem.instance;
		seeThroughWalls = true;
		isActive = true;
	}

	public void StartLeash(AIObject a) {
		ai = a;
		visi.SubscribeWatcher(this);
	}

	public void StopLeash() {
		ai = null;
		visi.UnsubscribeWatcher(this);
	}

	void OnDestroy() {
		visi.UnsubscribeWatcher(this);
	}

	public override void OnEnterView(Eyes other) {
		ai.OnTargetAcquired(other);
	}
	
	public override void OnExitView(Eyes other) {
	}
}
