/*
 * Drives the player's speed along the race spline. The run starts at a crawl with input locked,
 * ramps up over the mission text's display time and then 0.3 s more to full speed. After that the
 * player brakes by holding Jump and speeds back up on release. Shooting is turned off for the
 * race.
 */
using UnityEngine;

public class RingRaceController : MonoBehaviour {
	public FollowSpline followSpline;
	public MissionStateSetGUIText missionText;
	
	protected bool allowInput;

	public float minSpeed = 8;
	public float maxSpeed = 12;
	public float crawlSpeed = 1.5f;
	public float endCrawlSpeed = 4;
	public float deceleration = 4;
	public float acceleration = 10;
	
	private void Start()
	{
		followSpline.followSpeed = crawlSpeed;
		allowInput = false;
		
		StartCoroutine(GradualSpeedup(missionText.displayTime));
		
		// disable shooting
		GetComponentInChildren<LanveTixShotSpace>().enabled = false;
	}
	
	/// <summary>
	/// With the defaults, speed goes from 1.5 to 4 over the given time, then from 4 to 12 in 0.3 s;
	/// only then is input allowed.
	/// </summary>
	private System.Collections.IEnumerator GradualSpeedup(float time)
	{
		Timer t = new Timer(time);
		
		while (t) {
			followSpline.followSpeed = Mathf.Lerp(crawlSpeed, endCrawlSpeed, t.progress);
			yield return null;
		}
		
		t = new Timer(0.3f);
		while (t) {
			followSpline.followSpeed = Mathf.Lerp(endCrawlSpeed, maxSpeed , t.progress);
			yield return null;
		}
		
		allowInput = true;
	}
	
	private void Update()
	{
		if (!allowInput) return;
		
		float target = followSpline.followSpeed;
		
		// Holding Jump for 0.5 s at 12 drops the speed to 10; releasing regains 10 per second back
		// to the 12 cap. The clamp keeps speed between 8 and 12.
		if (Input.GetButton("Jump")) target -= deceleration * Time.deltaTime;
		else target += acceleration * Time.deltaTime;
		
		followSpline.followSpeed = Mathf.Clamp(target, minSpeed, maxSpeed);
	}
}
