/*
 * Five seconds after activation, sends Victory to the Player-tagged object without the
 * DontRequireReceiver option.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionStateDesperoVictory : MissionState
{
	public override void OnActivate ()
	{

		StartCoroutine("Win");

	}

	IEnumerator Win()
	{

		yield return new WaitForSeconds(5);

		GameObject.FindWithTag("Player").SendMessage("Victory");

	}

}
