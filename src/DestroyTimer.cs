/*
 * Destroys its GameObject lifeTime seconds after Start, ten by default.
 */
using UnityEngine;
using System.Collections;

public class DestroyTimer : MonoBehaviour
{
	public float lifeTime = 10.0f;
	
	IEnumerator Start()
	{
		yield return new WaitForSeconds(lifeTime);
		Utils.SafeDestroy(gameObject);
	}
}
