/*
 * Animates a crusher hand along its local Z axis in an endless cycle. Each cycle waits, closes
 * quickly with the push trigger active, shakes, pauses, then reopens. Start waits startAfter
 * seconds before launching the cycle coroutine. The open and close sounds are fetched right after
 * that launch, and they are ready in time because the cycle's first step is a WaitForSeconds.
 */
using UnityEngine;
using System.Collections;

public class Crusher : MonoBehaviour
{
		public  float		startAfter = 0;
		public	Transform	hand;

		public CrusherPush	pushTrigger;
		
		public float		timeBetweenCrushes = 4f;
		public float		pauseBeforeReset = 1f;
		public float		crushTime = 0.2f;
		public float		shakeTime = 0.4f;
		public float		resetTime = 1f;
		public float		shakeRange = 0.08f;

		public float		handOpenZ = -0.9343113f;
		public float 		handClosedZ = 0.8598887f;
		
		protected ManagedClip	snd_crusherOpen;
		protected ManagedClip	snd_crusherClose;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(startAfter);
		StartCoroutine(HandleCrusher());	
		
		// HandleCrusher has already run up to its first yield at this point. Its start and end
		// positions take the open and closed Z values directly, so this reset does not affect
		// them.
		hand.localPosition = new Vector3(hand.localPosition.x, hand.localPosition.y, handOpenZ);
		
		snd_crusherOpen = ManagedAudio.GetClip("crusheropens");
		snd_crusherClose = ManagedAudio.GetClip("crushercloses");
	}
	
	IEnumerator HandleCrusher()
	{
		// Both poses keep the hand's current X and Y and differ only in Z, between handOpenZ and
		// handClosedZ.
		Vector3 		startPos = new Vector3(hand.localPosition.x, hand.localPosition.y, handOpenZ);
		Vector3			endPos	= new Vector3(hand.localPosition.x, hand.localPosition.y, handClosedZ);

		while (true)
		{

			yield return new WaitForSeconds(timeBetweenCrushes);
			
			// time to crush!
			Timer crushTimer = new Timer(crushTime);
			
			pushTrigger.Activate();
			snd_crusherClose.PlayOnce(transform.position);
			
			while (crushTimer)
			{
				hand.localPosition = Vector3.Lerp(startPos, endPos, crushTimer.progress);
				yield return null;
			}
			pushTrigger.Deactivate();
			
			
			// shaking
			crushTimer = new Timer(shakeTime);
			while (crushTimer)
			{
				// The shake amplitude decays linearly with the timer's progress. With shakeRange
				// 0.08 it is ±0.08 at the start and ±0.04 at the midpoint.
				float shake = Mathf.Lerp(shakeRange, 0, crushTimer.progress);
				hand.localPosition = endPos + new Vector3(0, 0, Random.Range(-shake, shake));
				yield return null;
			}
			
			// pausing

			yield return new WaitForSeconds(pauseBeforeReset);
			
			crushTimer = new Timer(resetTime);
			snd_crusherOpen.PlayOnce(transform.position);
			while (crushTimer)
			{
				hand.localPosition = Vector3.Lerp(endPos, startPos, crushTimer.progress);
				yield return null;
			}			
		}
	}
}
