/*
 * Places an enemy on a random spot and drives its attack timing. OnActivate claims a spot from
 * EnemySpots and schedules SwapSpot after firstAttack; each SwapSpot sends OnAttack to the
 * object's components, moves to a new spot and reschedules itself after attackMin to attackMax
 * seconds. Offset turns the stored values into a world vector along the player's axes.
 */
using UnityEngine;

public class SpaceEnemySpotOffset : SpaceEnemyOffset {
	public Vector3 offset;
	
	public float firstAttack = 5;
	public float attackMin = 8;
	public float attackMax = 16;
	
	public SpaceEnemySpotOffset() {
	}
	
	public void OnActivate() {
		Vector2 newSpot = Vector2.zero;
		// If no spot is granted, SwapSpot is never scheduled, so this enemy does not attack.
		if (spots.GetRandomSpot(this, out newSpot)) {
			offset = newSpot;
			offset.z = Random.Range(-3f, 3f);
				
			Invoke("SwapSpot", firstAttack);
		}
	}
	
	public void OnDeactivate() {
		// Releasing the spot and cancelling the timers stops the attack cycle until the next
		// activation.
		spots.AbandonSpot(this);
		CancelInvoke("StartSwapping");
		CancelInvoke("SwapSpot");
	}

	void SwapSpot() {
		if (!GameSettings.gameOver) {
			// OnAttack still fires even if the new spot request below fails.
			SendMessage("OnAttack", null, SendMessageOptions.DontRequireReceiver);
		}
		Vector2 newSpot = Vector2.zero;
		if (spots.GetRandomSpot(this, out newSpot)) {
			offset = newSpot;
			offset.z = Random.Range(-6f, 6f);
		}
		Invoke("SwapSpot", Random.Range(attackMin, attackMax));
	}

	public override Vector3 Offset() {
		return
			offset.x * radius.player.transform.right +
			offset.y * radius.player.transform.up +
			offset.z * radius.player.transform.forward;
	}
}
