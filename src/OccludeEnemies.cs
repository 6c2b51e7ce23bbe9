/*
 * Every updateAfterSeconds (two by default), turns off all renderers of each "Enemy"-tagged
 * object that is at least hideFromDistance from the "Player", and turns them back on once it is
 * closer. Enemies and their renderers are collected once in Awake, so objects tagged later are
 * not handled, and destroyed enemies are skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OccludeEnemies : MonoBehaviour {
	Dictionary<GameObject, Renderer[]> enemyRenderers; 
	GameObject player;
	
	public bool occlude = true;
		
	void Awake () {
		player = GameObject.FindWithTag("Player");
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		
		enemyRenderers = new Dictionary<GameObject, Renderer[]>();
		
		foreach (GameObject e in enemies) {			
			Renderer[] r = e.GetComponentsInChildren<Renderer>();
			enemyRenderers.Add(e, r);
		}
		
		StartCoroutine("TimeOcclusion");
	}
	
	public float updateAfterSeconds = 2.0f;
	public float hideFromDistance = 30.0f;
	
	IEnumerator TimeOcclusion () {
		yield return new WaitForSeconds(updateAfterSeconds);
		if (occlude)
			Occlude();
		// The coroutine starts a fresh copy of itself after each pass, which keeps the check
		// repeating.
		StartCoroutine("TimeOcclusion");
	}
	
	void Occlude () {
		Vector3 playerPos = player.transform.position;
		
		foreach (KeyValuePair<GameObject, Renderer[]> go in enemyRenderers) {
		
			GameObject g = go.Key;
			Renderer[] cur = go.Value;
			
			
			if (g != null) {
				float dist = Vector3.Distance(playerPos, g.transform.position);
				// With the default 30, an enemy at 29.9 units is shown and one at exactly 30 is
				// hidden.
				bool render = dist < hideFromDistance;
				
				foreach (Renderer t in cur) {
					t.enabled = render;
				}
			}
		}
	}
}
