/*
 * Animates the selection cursor. MoveTo either snaps it or sets a target it approaches each frame,
 * its scale throbs just below the board's tile size, and SetVisible starts a fade that Update
 * writes into the renderer colour. Visibility is read back from that colour's grayscale, so the
 * colour is the only record of whether the cursor is shown.
 */
using UnityEngine;

public class TileCursor : MonoBehaviour
{
	public TileBoard board;

	protected bool		fading;

	protected Vector3	targetPos;
	protected bool		movingToTarget;

	public float		cursorMovementFactor = 16;

	public float		throbTime = 0.9f;
	public float		throbAmountHorizontal = 1;
	public float		throbAmountVertical = 1.5f;

	protected float		throbTimeReference = Time.time;
	
	public float		fadeTime = 0.35f;
	
	protected float		fadeStartFactor = 1;
	protected float		fadeTargetFactor = 1;
	protected float		fadeTimeReference = Time.time;

	public bool MovingToTarget
	{
		get	{ return movingToTarget; }
	}

	public bool Fading
	{
		get	{ return fading; }
	}
	
	public void SetSizeAndOrientation( Vector3 scale, Quaternion rotation )
	{
		gameObject.transform.localScale = scale;
		gameObject.transform.rotation = rotation;
	}
	
	public void MoveTo( Vector3 pos, bool moveInstantly )
	{
		if( moveInstantly )
			gameObject.transform.localPosition = pos;
		else
		{
			targetPos = pos;
			movingToTarget = true;
		}
	}
	
	public bool IsVisible()
	{
		return gameObject.GetComponentInChildren<Renderer>().material.color.grayscale > 0;
	}

	/// <summary>
	/// Shifts the phase by three quarters of a period so the throb restarts at its smallest size:
	/// sin(2pi * -0.75) = 1, which gives lerp 1.
	/// </summary>
	public void ResetThrob()
	{
		throbTimeReference = Time.time + 0.75f * throbTime;
	}
	
	public void SetVisible( bool visible )
	{
		if( visible )
			fadeTargetFactor = 1;
		else
			fadeTargetFactor = 0;
		
		fading = true;
		fadeTimeReference = Time.time;
		fadeStartFactor = gameObject.GetComponentInChildren<Renderer>().material.color.grayscale;
	}
	
	void Update()
	{
		if( movingToTarget )
		{
			Vector3 newPos = gameObject.transform.localPosition;
			// Moves a share of the remaining distance scaled by cursorMovementFactor and frame
			// time, and snaps once within 0.005 on every axis. At 60 fps with factor 16 that is
			// about 27% per frame.
			newPos += (targetPos - newPos) * cursorMovementFactor * Time.deltaTime;
			
			if( (Mathf.Abs( targetPos.x - newPos.x ) < 0.005f) && 
			   (Mathf.Abs( targetPos.y - newPos.y ) < 0.005f) &&
			   (Mathf.Abs( targetPos.z - newPos.z ) < 0.005f) )
			{
				newPos = targetPos;
				movingToTarget = false;
			}
			
			gameObject.transform.localPosition = newPos;
		}
		
		float lerp = 0.5f * (Mathf.Sin( 2.0f * Mathf.PI * (Time.time - throbTimeReference) / throbTime ) + 1);
		float throbX = board.tileWidth - (lerp * throbAmountHorizontal);
		float throbY = board.tileHeight - (lerp * throbAmountVertical);
		
		gameObject.transform.localScale = new Vector3( throbX, throbY, 0 );
		
		if( fading )
		{
			lerp = (Time.time - fadeTimeReference) / fadeTime;
			// Eases out along a quarter sine, starting from the colour the cursor had when
			// SetVisible was called.
			float color = fadeStartFactor + (fadeTargetFactor - fadeStartFactor) * Mathf.Sin( Mathf.PI * 0.5f * lerp );
			
			if( lerp >= 1.0f )
			{
				color = fadeTargetFactor;
				fadeStartFactor = fadeTargetFactor;
				fading = false;
			}
			
			gameObject.GetComponentInChildren<Renderer>().material.color = color * Color.white;
		}
	}

	void Start()
	{
		// Starting black, with grayscale 0, counts as hidden, so SetVisible(true) fades in from
		// zero.
		gameObject.GetComponentInChildren<Renderer>().material.color = Color.black;
	}

}
