/*
 * Base ring behaviour: a ring finds its membrane and frame children, hides them at start and shows
 * them when activated. The children report player contact through MembraneTrigger and
 * FrameTrigger, which set hit flags that subclasses read when the group is passed. RingSequence
 * describes one on/off step of a ring's timed cycle.
 */
using System;
using UnityEngine;
using System.Collections;


[Serializable]
public class RingSequence
{
	public bool on;
	public float minTime;
	public float maxTime;
	
	/// <summary>
	/// RingNormal.Start fills this with a random value between minTime and maxTime, so it is kept
	/// out of the inspector.
	/// </summary>
	[HideInInspector]
	public float time;
}

public class Ring : MonoBehaviour {
	public RingSequence[] sequence;
	
	protected RingMembrane membrane;
	protected RingFrame frame;

	// state
	protected bool activated;
	protected bool membraneHit;
	protected bool frameHit;
	protected RingSequence state;
	/// <summary>
	/// Extra delay added only to the first step of the cycle; RingGroup sets a random value so
	/// rings in a group don't switch together.
	/// </summary>
	protected float sequenceStartOffset;
	protected Vector3 normalScale;

	public float SetSequenceOffset
	{
		get { return sequenceStartOffset; }
		set { sequenceStartOffset = value; }
	}
	public RingSequence State { get { return state; } }
	public bool Activated { get { return activated; } }
	public bool MembraneHit { get { return membraneHit; } }
	public bool FrameHit { get { return frameHit; } }
	
	public virtual void Activate()
	{
		activated = true;
		Show(true);
	}
	public virtual void Deactivate()
	{
		activated = false;
		Show(false);
	}
	
	public virtual void MembraneTrigger(Collider c)
	{
		membraneHit = true;
	}
	
	public virtual void FrameTrigger(Collider c)
	{
		frameHit = true;
	}
	
	/// <summary>
	/// The children must hold a RingMembrane and a RingFrame, because Show and the colour calls
	/// dereference both. The scale is copied here so Appear can grow back to it.
	/// </summary>
	public virtual void Awake()
	{
		membrane = GetComponentInChildren<RingMembrane>();
		frame = GetComponentInChildren<RingFrame>();
		normalScale = Utils.CopyVector3(transform.localScale);
	}
	
	public virtual void Start ()
	{
		Show(false);
	}
	
	public virtual void HandleHit()
	{
		
	}
	
	protected void Show(bool state)
	{
		frame.renderer.enabled = state;
		membrane.renderer.enabled = state;
	}
	
	/// <summary>
	/// Grows the ring from near zero to its stored scale over 0.25 s on an ease-out curve
	/// sin(p·π/2), which is about 0.71 at the halfway point. It then sets the exact scale in case
	/// the last frame fell short.
	/// </summary>
	protected IEnumerator Appear()
	{
		Vector3 from = new Vector3(0.001f,0.001f,0.001f);
		Vector3 to = normalScale;
		Timer t = new Timer(0.25f);
		
		transform.localScale = from;
		Show(true);
		
		while (t) {
			transform.localScale = Vector3.Lerp(from, to, Mathf.Sin(t.progress * Mathf.PI * 0.5f));
			yield return null;
		}
		
		transform.localScale = normalScale;
	}
}
