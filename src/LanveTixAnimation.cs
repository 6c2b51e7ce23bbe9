/*
 * Chooses the player's animations from two inputs: how far the transform moved since the last
 * frame and whether the CharacterController is grounded. The mode field moves between stand, run,
 * jumping and falling. Jumps go from StartJump to JumpImpl, which finally sends Jump. Landing,
 * flight hover, slipping, death and the laser-hit effect each run as their own coroutine. The
 * death path ends by calling CharacterStats.GameOver.
 */
using UnityEngine;
using System.Collections;

public class LanveTixAnimation : MonoBehaviour {
	
	public float minRunAnimationVelocity = 0.2f;
	
	private bool grounded = true;
	
	private string runAnim = "Run";
	private string standAnim = "Stand Still";

    public float jumpTime = 0.6f;
    /// <summary>
    /// Starts at -1 so the first jump passes the jumpTime cooldown check in JumpImpl.
    /// </summary>
    private float lastJump = -1f;
    
    public float landFadeIn = 0.08f;
    public float landFadeOut = 0.2f;

	// Used to check if player velocity has changed
	private Vector3 lastPosition;

	private Animation anim;
	private AnimationProperties props;
	
	public AMode mode;
	
	private CharacterController controller;

	public GameObject landingDustPrefab;
	public GameObject jumpDustPrefab;
    public GameObject zapRed;

	protected ManagedClip snd_land;

    /// <summary>
    /// True while a jump is under way, and blocks StartJump. Land clears it, and so does entering
    /// stand or run.
    /// </summary>
    private bool isJumping = false;

	public bool isGrounded
	{
		get
		{
			return grounded;
		}
	}


	// Use this for initialization
	void Start () 
	{
		this.lastPosition = this.transform.localPosition;
		this.anim = this.GetComponentInChildren<Animation>();
		this.props = this.GetComponentInChildren<AnimationProperties>();	
		this.controller = this.GetComponentInChildren<CharacterController>();

		this.snd_land = ManagedAudio.GetClip("playerland");
	}
	
	/// <summary>
	/// Started by name so that Update can stop it when running resumes. It fades the run weight to
	/// zero over 0.1 s before stopping the clip.
	/// </summary>
	IEnumerator StopRun()
	{
		anim.Blend(runAnim, 0.0f, 0.1f);
		yield return new WaitForSeconds(0.1f);
		anim.Stop(runAnim);		
	}
	
	private void StartJump()
	{
        if(isJumping)
            return;

        // A jump is allowed on the ground, or within 0.1 s of leaving it (releaseTime), but never
        // while falling. Walking off a ledge and pressing jump 0.05 s later still jumps.
        if(mode != AMode.jumping || Time.time - releaseTime < 0.1f) {
            if(mode != AMode.falling) {
                StartCoroutine(JumpImpl());
            }
        }
	}

    /// <summary>
    /// Enforces the jumpTime cooldown. It freezes jump up at its first frame during the crossfade,
    /// then plays it at 0.9 and spawns dust. After waiting to the end of the frame it sends Jump to
    /// the other components on this object.
    /// </summary>
    IEnumerator JumpImpl()
    {
        if(Time.time - lastJump < jumpTime)
            yield break;

	    lastJump = Time.time;

	    isJumping = true;
	    anim["jump up"].speed = 0;
        anim.CrossFade("jump up", props.GetFadeInTime("jump up"));
        yield return new WaitForSeconds(props.GetFadeInTime("jump up"));
        anim["jump up"].speed = 0.9f;
        Instantiate(jumpDustPrefab, transform.position, Quaternion.identity);
		yield return new WaitForEndOfFrame();
		SendMessage("Jump");
    }



    public void SetFlight(bool on)
    {
        if(on) {
            GetComponentInChildren<Animation>().CrossFade("float");
            runAnim = "float";
            standAnim = "float";
            breakHover = false;
            StartCoroutine("Hover");
        } else {
            runAnim = "Run";
            standAnim = "Stand Still";
            GetComponentInChildren<Animation>().Blend("float", 0, 0.3f);
            if(mode == AMode.stand) {
                GetComponentInChildren<Animation>().CrossFade(standAnim);
            } else {
                GetComponentInChildren<Animation>().CrossFade(runAnim);
            }
            breakHover = true;
        }        

    }

    public Transform graphic;
    private bool breakHover = false;
    /// <summary>
    /// Moves the graphic toward a height of 0.5 + 0.25·sin(time), that is between 0.25 and 0.75
    /// local units; lerping by deltaTime smooths it. Once breakHover is set, it eases back to the
    /// starting local position over 0.3 s.
    /// </summary>
    IEnumerator Hover()
    {
        Vector3 basePos = graphic.localPosition;
        while(!breakHover) {
           graphic.localPosition = Vector3.Lerp(graphic.localPosition, 
                    Vector3.up * 0.5f + Vector3.up * 0.25f * Mathf.Sin(Time.time), Time.deltaTime);
            yield return null;
        }
        Timer t = new Timer(0.3f);
        while(t) {
            graphic.localPosition = Vector3.Lerp(graphic.localPosition, basePos, t.progress);
            yield return null;
        }
    }

	/// <summary>
	/// Clears isJumping first, so StartJump can start a new jump right after landing.
	/// </summary>
	IEnumerator Land() {
        isJumping = false;
		snd_land.PlayOnce(transform.position);
		Instantiate(landingDustPrefab, transform.position, Quaternion.identity);
        anim.CrossFade("jump up", landFadeIn);
            anim["jump up"].speed = 0f;
        yield return new WaitForSeconds(landFadeIn);
        anim.Blend("jump up", 0f, landFadeOut);
	}

	private float lastVelocity;
	
	/// <summary>
	/// Crossfades slip left in over 0.1 s and fades it out over 0.3 s, then zeroes its weight and
	/// stops it.
	/// </summary>
	IEnumerator Slip()
	{
        string name = "slip left";
		anim.CrossFade(name, 0.1f);

		yield return new WaitForSeconds(0.1f);

        anim.Blend(name, 0, 0.3f);

		yield return new WaitForSeconds(0.3f);
		anim[name].weight = 0f;
		anim.Stop(name);
	}

	void Die()
	{
		StartCoroutine(AnimateDeath());
	}
	
	/// <summary>
	/// The screen fades out for 2 s while Death plays; GameOver starts only after that fade.
	/// </summary>
	IEnumerator AnimateDeath()
	{
		anim.CrossFade("Death", props.GetFadeInTime("Death"));

		Fader.Clear();
		yield return Fader.FadeOut(2f);

		GetComponent<CharacterStats>().GameOver();

		anim.Stop("Death");
	}

    private float releaseTime = -10f;

    void Update()
    {
        // The displacement is measured per frame, so the run threshold below is multiplied by
        // deltaTime: 0.2 at 60 fps is about 0.0033 units per frame.
        Vector3 velocity = (transform.localPosition - lastPosition);
        float mag = velocity.magnitude;

        bool g = this.controller.isGrounded;
        // Acts only on a change in grounding. Leaving the ground records releaseTime, which opens
        // the 0.1 s window used by StartJump and by the check for falling.
        if(grounded != g) {
            grounded = g;
            if(!g) {
                mode = AMode.jumping;
                StartCoroutine("StopRun");             
                releaseTime = Time.time;
            }
        }
        if(grounded) {
            // Landing from falling plays the full Land effect; landing from jumping without ever
            // falling only fades jump up out.
            if(mode == AMode.falling) {
                StartCoroutine(Land());
            } else if(mode == AMode.jumping) {
                anim.Blend("jump up", 0f, props.GetFadeInTime("jump up"));
            }
            if(mag < minRunAnimationVelocity * Time.deltaTime) {
                if(mode != AMode.stand) {
                    isJumping = false;
                    mode = AMode.stand;

                    anim.CrossFade(standAnim, props.GetFadeInTime(standAnim));
                }
            } else if(mag >= minRunAnimationVelocity * Time.deltaTime) {
                if(mode != AMode.run) {
                    isJumping = false;
                    StopCoroutine("StopRun");
                    mode = AMode.run;
                    // Restores the base speed in case the run clip's speed was left at zero.
                    if(anim[runAnim].speed == 0f)
                        anim[runAnim].speed = props.GetBaseSpeed(runAnim);
                    anim.CrossFade(runAnim, props.GetFadeInTime(runAnim));                    
                }
            }
        } else {
            // Switches to falling only while moving downward and more than 0.1 s after leaving the
            // ground.
            if(velocity.y < 0f && mode != AMode.falling && Time.time - releaseTime > 0.1f) {
                mode = AMode.falling;
                anim.CrossFade("jump down", props.GetFadeInTime("jump down"));
            }
        }


	    
		// Store Velocity for next update
		lastPosition = this.transform.localPosition;

        
    }

    /// <summary>
    /// Spawns zapRed as a child aimed at the child named Shield, and fades it out after 0.2 s.
    /// </summary>
    IEnumerator LaserHitEffect()
    {
        GameObject zap = (GameObject) Instantiate(
                zapRed, transform.position, transform.rotation);
        zap.transform.parent = transform;
        ZapLocal zl = zap.GetComponent<ZapLocal>();
        zl.target = transform.Find("Shield").transform;
		
		yield return new WaitForSeconds(0.2f);
		zl.Fade(0.3f);
    }
}
