/*
 * Holds one puzzle tile's state: the cell it occupies (i, j), the cell where it belongs (homeI,
 * homeJ), the local position of its current cell, and its fade, pulse and slide animations.
 * TileBoard sets the fields and calls Update each frame, which advances whichever animations are
 * active; all three can run at once.
 */
using UnityEngine;

public class TileDef
{
	public GameObject	gameObject;
	public int			i, j;
	public int			homeI, homeJ;
	public TileBoard	board;
	
	protected bool		movingToTarget;
	protected Vector3	targetPos;

	protected bool		missingTile;
	
	protected bool		pulse;
	protected Vector3	pulseOffset;
	protected float		pulseReferenceTime;
	
	protected float		fadeStartFactor;
	protected float		fadeTargetFactor;
	protected bool		fading;
	protected float		fadeTimeReference;

	public Vector3		homePosition;

	public TileDef( int boardI, int boardJ, Vector3 homePos )
	{
		homeI = i = boardI;
		homeJ = j = boardJ;
		movingToTarget = false;
		fading = false;
		homePosition = homePos;
	}

	public bool Fading
	{
		get	{ return fading; }
	}

	public void Fade( bool fadeIn )
	{
		if( fadeIn )
			fadeTargetFactor = 1.0f;
		else
			fadeTargetFactor = 0;
		
		fading = true;
		fadeTimeReference = Time.time;
		fadeStartFactor = gameObject.renderer.material.color.grayscale;
	}

	public bool MovingToTarget
	{
		get	{ return movingToTarget; }
	}

	public bool MissingTile
	{
		get	{ return missingTile; }
	}
	
	/// <summary>
	/// True when the tile sits in the cell it started in.
	/// </summary>
	public bool InCorrectSpot()
	{
		return (homeI == i) && (homeJ == j);
	}
	
	public void MoveToTarget( Vector3 target )
	{
		targetPos = target;
		movingToTarget = true;
	}
	
	public bool IsVisible()
	{
		return gameObject.renderer.material.color.grayscale > 0;
	}
	
	/// <summary>
	/// Removing TileInteraction stops this tile's mouse events from reaching the board; the tile
	/// then fades out.
	/// </summary>
	public void SetAsMissingTile()
	{
		missingTile = true;
		Object.Destroy( gameObject.GetComponent<TileInteraction>() );
		Fade( false );
	}
	
	public void DoPulse()
	{
		pulse = true;
		pulseReferenceTime = Time.time;
	}
	
	public void Update()
	{
		if( fading ) 
		{
			// Same eased fade as the cursor, timed by the board's tileFadeTime.
			float lerp = (Time.time - fadeTimeReference) / board.tileFadeTime;
			float color = fadeStartFactor + (fadeTargetFactor - fadeStartFactor) * Mathf.Sin( Mathf.PI * 0.5f * lerp );
			
			if( lerp >= 1.0f )
			{
				color = fadeTargetFactor;
				fadeStartFactor = fadeTargetFactor;
				fading = false;
			}
			
			gameObject.renderer.material.color = color * Color.white;
		}
		
		if( pulse )
		{
			float lerp = (Time.time - pulseReferenceTime) / board.tilePulseTime;
			
			if( lerp >= 1 )
			{
				pulse = false;
				lerp = 1;
			}
			
			// Grows and shrinks once over tilePulseTime, peaking halfway. With adjustment 0.1 the
			// peak is 1.1 times tile size, and z moves to -0.1.
			float scaleOffset = 1.0f + (board.tilePulseScaleAdjustment * Mathf.Sin( Mathf.PI * lerp ));
			gameObject.transform.localScale = new Vector3( (board.tileWidth * scaleOffset), (board.tileHeight * scaleOffset), 0 );
			gameObject.transform.localPosition = new Vector3( gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -scaleOffset + 1 );
		}
		
		if( movingToTarget )
		{
			Vector3 newPos = gameObject.transform.localPosition;
			// Covers a share of the remaining distance scaled by the board's tileMovementFactor,
			// and snaps once within 0.005 on each axis.
			newPos += (targetPos - newPos) * board.tileMovementFactor * Time.deltaTime;

			if( (Mathf.Abs( targetPos.x - newPos.x ) < 0.005f) && 
				(Mathf.Abs( targetPos.y - newPos.y ) < 0.005f) &&
				(Mathf.Abs( targetPos.z - newPos.z ) < 0.005f) )
			{
				newPos = targetPos;
				movingToTarget = false;
			}
		
			gameObject.transform.localPosition = newPos;
		}
	}
	
	public void ResetPosition()
	{
		MoveToTarget( homePosition );
	}
}
