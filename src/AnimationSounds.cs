/*
 * Parameterless handlers with no callers in this code that play sword-swing and spider-footstep
 * clips and turn on or off the first collider found on this object or its children.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationSounds : MonoBehaviour {

	private List<ManagedClip> swordSwings;
	private ManagedClip spiderFootstep;

	private void Start()
	{
		swordSwings = ManagedAudio.GetClips("alienswordswing","alienswordswing2");
		spiderFootstep = ManagedAudio.GetClip("spiderfootstep");
	}

	private void SwordSwing()
	{
		// Each call picks one of the two swing clips at random.
		swordSwings.PickRandom().PlayOnce();
	}

	private void SpiderFootstep()
	{
		spiderFootstep.PlayOnce(transform.position);
	}

	private void SwordDeadly()
	{
		Collider c = GetComponentInChildren<Collider>();
		if(c)
		{
			c.enabled = true;
		}
	}

	private void SwordUndeadly()
	{
		Collider c = GetComponentInChildren<Collider>();
		if(c)
		{
			c.enabled = false;
		}
	}
}
