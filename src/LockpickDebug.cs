/*
 * Each frame, calls OpenLock on every listed barrier whose configured key went down that frame;
 * each entry pairs one key with one barrier.
 */
using UnityEngine;

[System.Serializable]
public class Barrier
{
	public KeyCode openKey = KeyCode.A;
	public LockBarrier barrier;
}

public class LockpickDebug : MonoBehaviour
{
	public Barrier[] barriers;

	void Update()
	{

		foreach( Barrier barrier in barriers )
		{
			if( Input.GetKeyDown( barrier.openKey ) && (barrier != null) )
			{
				barrier.barrier.OpenLock();
			}


		}
	}
}
