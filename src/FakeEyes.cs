/*
 * Zero-range eyes that register as prey with the scene's VisibilitySystem only while active, and
 * ignore range events.
 */
using UnityEngine;

public class FakeEyes : EyesBase, RangeEntity
{
	VisibilitySystem visi;
	void Start()
	{
		visi = (VisibilitySystem) FindObjectOfType(typeof(VisibilitySystem));
	}

    public float range { get { return 0; } }

    public void Activate()
    {
		isActive = true;
		// visi is found in Start, so Activate before Start or with no system present only sets
		// isActive.
		if(visi != null)
        	visi.SubscribePrey(this);
    }

    public void Deactivate()
    {
		isActive = false;
		if(visi != null)
        	visi.UnsubscribePrey(this);
    }

    public void OnEnterRange(RangeEntity other)
    {
    }

    public void OnExitRange(RangeEntity other)
    {
    }
}
