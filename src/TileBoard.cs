/*
 * Runs a sliding-tile puzzle. Start picks the difficulty settings and builds a grid of tile
 * objects that each show one slice of the board texture. A chain of coroutines then moves through
 * GetReady, Shuffling (hiding one tile and making random legal moves from the solved layout) and
 * Playing. While playing, Update counts down the timer, moves a keyboard highlight and swaps
 * tiles, and TileInteraction forwards mouse clicks and hovers to MouseDown and MouseEnter. Every
 * swap goes through CheckAndDoValidMove, which keeps tiles, missingTileI/J and each tile's target
 * position in step. Completion or failure stops input, animates the board and reports to
 * LockpickHandler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-difficulty settings: shuffle move count, grid size in tiles, and the seconds allowed to
/// solve.
/// </summary>
[System.Serializable]
public class EleclockDifficulty
{
	public int numTileMovesInShuffle;
	public int boardWidth;
	public int boardHeight;
	public float gameTime;
	
	public EleclockDifficulty( int shuffle, int bw, int bh, float time )
	{
		numTileMovesInShuffle = shuffle;
		boardWidth = bw;
		boardHeight = bh;
		gameTime = time;
	}
}

public class TileBoard : MonoBehaviour
{
	protected TileDef			highlightedTile;
	[HideInInspector]
	public State				state;
	public GLMinigameStatus		statusElement;
	
	public InterfaceButton		quitButton;

	/// <summary>
	/// Set by SetupDifficulty to easy, normal or hard; by default these differ only in shuffle
	/// length (10, 20 or 50 moves on a 3x3 board with 120 seconds).
	/// </summary>
	protected EleclockDifficulty settings;
	public EleclockDifficulty easy = new EleclockDifficulty( 10, 3, 3, 120 );
	public EleclockDifficulty normal = new EleclockDifficulty( 20, 3, 3, 120 );
	public EleclockDifficulty hard = new EleclockDifficulty( 50, 3, 3, 120 );

	/// <summary>
	/// World size of the whole board, divided by the tile count to give tileWidth and tileHeight,
	/// for example 52.5 / 3 = 17.5 and 42 / 3 = 14.
	/// </summary>
	public float		boardSizeHorizontal = 52.5f;
	public float		boardSizeVertical = 42;
	/// <summary>
	/// Cell whose tile is hidden to form the gap; from shuffling on, these track the gap's current
	/// cell. Start clamps them into the grid.
	/// </summary>
	public int			missingTileI = 2;
	public int			missingTileJ = 0;
	public GameObject	tilePrefab;
	public TileCursor	cursor;

	public float		tileMovementFactor = 16;
	
	/// <summary>
	/// Bounds of the delay between shuffle moves; DoShuffle moves between them over the course of
	/// the shuffle.
	/// </summary>
	public float		minShuffleWaitTime = 0.01f;
	public float		maxShuffleWaitTime = 0.1f;
	
	public float		pauseBeforeShuffle = 0.5f;	
	public float		pauseBeforeReturnFailed = 0.7f;
	public float		pauseBeforeReturnCompleted = 1.4f;
	public float		getReadyTime = 5.8f;
	public float		tilePulseTime = 0.14f;
	public float		tilePulseScaleAdjustment = 0.1f;
	public float		boardPulseAmount = 0.05f;
	public float		boardPulseDuration = 1;
	public float		tileFadeTime = 0.75f;
	public float		completeImageWaitTime = 1.0f;
	
	public float		failureShakeDuration = 1;
	public float		failureShakeAmount = 1;
	
	/// <summary>
	/// Indexed [column, row]. A cell holds whichever TileDef currently sits there, so tiles move
	/// between cells as they are swapped.
	/// </summary>
	public TileDef[,]	tiles;
	public Camera		targetCamera;

	protected int		boardWidth;
	protected int		boardHeight;
	protected float		gameTime;
	
	[HideInInspector]
	public float		tileWidth;
	[HideInInspector]
	public float		tileHeight;

	protected float		mouseMoveThreshold = 0.1f;
	
	private float 		minRange = 0.9f;
	private float		maxRange = 1.2f;

	private string[] 	swapSounds = { "lockpicktileswap1",
									   "lockpicktileswap2",
									   "lockpicktileswap3" };
	
	private ManagedClip snd_complete;
	private ManagedClip snd_mouseover;
	private List<ManagedClip> _swapSounds;

	[HideInInspector]
	public bool			forceFailed = false;

	public enum State
	{
		GetReady,
		Shuffling,
		Playing,
		Failed,
		Completed
	}

	/// <summary>
	/// Copies the chosen difficulty into the working fields, and any unlisted difficulty falls back
	/// to normal. It must run before anything reads boardWidth or tileWidth.
	/// </summary>
	void SetupDifficulty()
	{
		switch( GameSettings.GetDifficulty() )
		{
			case GameSettings.Difficulty.Easy:
				settings = easy;
				break;
			case GameSettings.Difficulty.Normal:
				settings = normal;
				break;
			case GameSettings.Difficulty.Hard:
				settings = hard;
				break;
			default:
				settings = normal;
				break;
		}

		boardWidth = settings.boardWidth;
		boardHeight = settings.boardHeight;
		tileWidth = boardSizeHorizontal / boardWidth;
		tileHeight = boardSizeVertical / boardHeight;
		gameTime = settings.gameTime;
	}
	
	void Start()
	{
		Interface.DisableInterfacesNotInLayer( "Minigame" );

		SetupDifficulty();
		snd_complete = ManagedAudio.GetClip( "lockpickcomplete" );
		snd_mouseover = ManagedAudio.GetClip( "lockpicktileover" );

		_swapSounds = new List<ManagedClip>();
		foreach( string swapSound in swapSounds )
		{
			_swapSounds.Add( ManagedAudio.GetClip( swapSound ) );
		}
		
		float uvWidth = 1.0f / boardWidth;
		float uvHeight = 1.0f / boardHeight;
		
		// Keeps the gap inside the grid, so an inspector value of 5 on a 3-wide board becomes 2.
		if( missingTileI < 0 )
			missingTileI = 0;
		else if( missingTileI >= boardWidth )
			missingTileI = boardWidth - 1;
		
		if( missingTileJ < 0 )
			missingTileJ = 0;
		else if( missingTileJ >= boardHeight )
			missingTileJ = boardHeight - 1;
		
		targetCamera.transform.position = new Vector3( gameObject.transform.position.x, gameObject.transform.position.y, targetCamera.transform.position.z );
		
		// Scaling the prefab itself makes every instantiated tile, and the cursor, take the tile
		// size.
		tilePrefab.transform.localScale = new Vector3( tileWidth, tileHeight, 0 );
	
		cursor.SetSizeAndOrientation( tilePrefab.transform.localScale, tilePrefab.transform.rotation );
		
		tiles = new TileDef[boardWidth, boardHeight];
		// These offsets center the grid on the board origin. With 3 tiles of 17.5, horzAdjust is
		// -17.5 and the columns sit at -17.5, 0 and 17.5.
		float horzAdjust = -(boardWidth - 1) * tileWidth * 0.5f;
		float vertAdjust = -(boardHeight - 1) * tileHeight * 0.5f;
		
		for( int i = 0; i < boardWidth; i++ )
		{
			for( int j = 0; j < boardHeight; j++ )
			{
				tiles[i,j] = new TileDef( i, j, new Vector3( i * tileWidth + horzAdjust, j * tileHeight + vertAdjust, 0 ) );
				
				// The home position passed to TileDef is local to the board, while the spawn point
				// is converted to world space because Instantiate takes world coordinates.
				tiles[i,j].gameObject = (GameObject) Instantiate( tilePrefab, gameObject.transform.TransformPoint( new Vector3( i * tileWidth + horzAdjust, j * tileHeight + vertAdjust, 0 ) ), tilePrefab.transform.rotation );
				tiles[i,j].gameObject.layer = LayerMask.NameToLayer( "Minigame" );
				tiles[i,j].gameObject.transform.parent = gameObject.transform;
				tiles[i,j].gameObject.name = "Tile ( " + i + ", " + j + " )";
				tiles[i,j].board = this;
	
				//Set the texture mapping of the tile
				tiles[i,j].gameObject.renderer.material.mainTextureScale = new Vector2( -uvWidth, -uvHeight );
				tiles[i,j].gameObject.renderer.material.mainTextureOffset = new Vector2( uvWidth * (i + 1), uvHeight * (j + 1) );
				
				tiles[i,j].gameObject.GetComponent<TileInteraction>().SetTileDef( tiles[i,j] );
				tiles[i,j].gameObject.GetComponent<TileInteraction>().board = this;	
			}
		}
		
		forceFailed = false;
		
		// Starts the chain GetReady, then BeginShuffling, then DoShuffle, then BeginPlaying.
		StartCoroutine( GetReady() );
	}

	IEnumerator GetReady()
	{
		state = State.GetReady;
		statusElement.Status = GLMinigameStatus.StatusType.GetReady;
		quitButton.Enabled = false;
		cursor.SetVisible( false );
		yield return new WaitForSeconds( getReadyTime );
		StartCoroutine( BeginShuffling() );
	}
	
	/// <summary>
	/// Plays one swap clip at a random pitch between minRange and maxRange; a clip that failed to
	/// load is skipped.
	/// </summary>
	void PlaySwapSound()
	{
		var clip = Utils.PickRandom<ManagedClip>(_swapSounds);
		if (clip != null)
		{			
			clip.PlayOnce( clip.desiredVolume, Random.Range(minRange, maxRange) );
		}
	}

	/// <summary>
	/// Highlights the tile at [i, j] and puts the cursor over its cell at depth -10, either
	/// snapping or sliding there.
	/// </summary>
	void SetHighlight( int i, int j, bool moveInstantly )
	{
		highlightedTile = tiles[i,j];
		cursor.MoveTo( new Vector3( highlightedTile.homePosition.x, highlightedTile.homePosition.y, -10 ), moveInstantly );
	}

	/// <summary>
	/// The board is solved when every cell's tile has homeI/homeJ equal to its current i/j. The
	/// hidden tile counts too, so the gap must be back in its original cell.
	/// </summary>
	bool IsComplete()
	{
		for( int i = 0; i < boardWidth; i++ )
		{
			for( int j = 0; j < boardHeight; j++ )
			{
				if( !tiles[i,j].InCorrectSpot() )
					return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// homePosition is swapped along with the tiles because it belongs to the cell. Afterwards each
	/// tile's homePosition and i/j describe the cell it now occupies, while homeI/homeJ keep the
	/// solved cell.
	/// </summary>
	void SwapTiles( int ai, int aj, int bi, int bj )
	{
		TileDef tmp = tiles[ai,aj];
		tiles[ai,aj] = tiles[bi,bj];
		tiles[bi,bj] = tmp;
		
		Vector2 tmpHomePos = tiles[ai,aj].homePosition;
		tiles[ai,aj].homePosition = tiles[bi,bj].homePosition;
		tiles[bi,bj].homePosition = tmpHomePos;
		
		tiles[ai,aj].i = ai;
		tiles[ai,aj].j = aj;
		
		tiles[bi,bj].i = bi;
		tiles[bi,bj].j = bj;
		
		// The highlight stays with the cell rather than the tile: if the highlighted tile moved,
		// the tile now in its old cell becomes the highlight.
		if( highlightedTile == tiles[ai,aj] )
			highlightedTile = tiles[bi,bj];
		else if( highlightedTile == tiles[bi,bj] )
			highlightedTile = tiles[ai,aj];
	}
	
	/// <summary>
	/// A tile can move only when one of its four orthogonal neighbours is the gap. Each bound check
	/// runs before its array access, so edge tiles never index outside the grid.
	/// </summary>
	bool IsValidMove( TileDef tiledef )
	{
		int i = tiledef.i;
		int j = tiledef.j;
		
		return ( (i > 0) && (tiles[i-1,j].MissingTile) ) ||
			   ( (i < boardWidth - 1) && (tiles[i+1,j].MissingTile) ) ||
			   ( (j > 0) && (tiles[i,j-1].MissingTile) ) ||
			   ( (j < boardHeight - 1) && (tiles[i,j+1].MissingTile) );
	}
	
	/// <summary>
	/// Looks for the gap among the neighbours, checking i-1, i+1, j-1 and j+1 in that order. It
	/// slides the tile into the gap, starts both tiles moving to their new cells' positions, and
	/// records the tile's old cell as the gap. It returns false and changes nothing when no
	/// neighbour is the gap, including when the tile itself is the gap.
	/// </summary>
	bool CheckAndDoValidMove( TileDef tiledef )
	{
		int i = tiledef.i;
		int j = tiledef.j;
		
		TileDef targetTile = null;
		
		if( (i > 0) && tiles[i-1,j].MissingTile )
			targetTile = tiles[i-1,j];
		else if( (i < boardWidth - 1) && tiles[i+1,j].MissingTile )
			targetTile = tiles[i+1,j];
		else if( (j > 0) && tiles[i,j-1].MissingTile )
			targetTile = tiles[i,j-1];
		else if( (j < boardHeight - 1) && tiles[i,j+1].MissingTile )
			targetTile = tiles[i,j+1];

		if( targetTile != null )
		{
			SwapTiles( i, j, targetTile.i, targetTile.j );
			tiledef.ResetPosition();
			targetTile.ResetPosition();
			missingTileI = i;
			missingTileJ = j;
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Acts only while Playing. Any click hides the keyboard cursor, whether or not the move
	/// succeeded.
	/// </summary>
	public void MouseDown( TileDef tiledef )
	{
		if( state == State.Playing )
		{
			if( CheckAndDoValidMove( tiledef ) )
			{
				PlaySwapSound();
				
				if( IsComplete() )
					StartCoroutine( GameCompleted() );
			}
			
			cursor.SetVisible( false );
		}
	}
	
	public void MouseEnter( TileDef tiledef )
	{
		// The hover effect needs mouse movement above mouseMoveThreshold on either axis this frame
		// with no key held, and a tile that can currently move.
		bool movingMouse = (Mathf.Abs( Input.GetAxis( "Mouse X" ) ) > mouseMoveThreshold) ||
					  (Mathf.Abs( Input.GetAxis( "Mouse Y" ) ) > mouseMoveThreshold);
		
		if( !Input.anyKey && movingMouse ) // We are using keyboard controls, so don't remap mouse interface when keys are being used.
		{
			if(state == State.Playing && IsValidMove( tiledef ))
			{
				if(snd_mouseover != null)
					snd_mouseover.PlayOnce();
				
				tiledef.DoPulse();
			}
		}
	}

	/// <summary>
	/// Setting the state to Failed before the first yield means Update will not start this again
	/// next frame. The coroutine waits for the highlight's tile to stop sliding, shakes the board,
	/// resets the tiles, pauses, then reports failure.
	/// </summary>
	IEnumerator GameFailed()
	{
		state = State.Failed;
		quitButton.Enabled = false;
		statusElement.Status = GLMinigameStatus.StatusType.Failed;
		cursor.SetVisible( false );
		
		while( highlightedTile.MovingToTarget ) 
			yield return null;
		
		float shakeTime = failureShakeDuration;
		// Offsets shrink linearly with the remaining time, from failureShakeAmount down to zero.
		// With amount 1 and duration 1, the radius is at most 0.5 halfway through.
		float shakeFactor = failureShakeAmount / failureShakeDuration;

		// Runs at least one frame, and the final frame uses the clamped shakeTime of 0, so it
		// draws no offset.
		do
		{
			if( (shakeTime -= Time.deltaTime) < 0 )
				shakeTime = 0;
			
			for( int i = 0; i < boardWidth; i++ )
			{
				for( int j = 0; j < boardHeight; j++ )
				{
					Vector2 offset = Random.insideUnitCircle;
					tiles[i,j].gameObject.transform.localPosition = tiles[i,j].homePosition + new Vector3( offset.x, offset.y, 0 ) * shakeFactor * shakeTime;
				}
			}
			
			yield return null;
		} while( shakeTime > 0 );
		
		for( int i = 0; i < boardWidth; i++ )
		{
			for( int j = 0; j < boardHeight; j++ )
			{
				tiles[i,j].gameObject.transform.localPosition = tiles[i,j].homePosition;
			}
		}
		
		yield return new WaitForSeconds( pauseBeforeReturnFailed );
		LockpickHandler.GameFailed();
		Interface.EnableAllInterfaces();
	}
	
	/// <summary>
	/// Sets the state first so input stops. Once the highlight settles, it fades the hidden tile
	/// back in at the gap, which after solving is the original missing cell. It then pulses the
	/// board, plays the sound and reports completion after pauseBeforeReturnCompleted.
	/// </summary>
	IEnumerator GameCompleted()
	{
		state = State.Completed;
		quitButton.Enabled = false;
		statusElement.Status = GLMinigameStatus.StatusType.WellDone;
		cursor.SetVisible( false );
		
		while( highlightedTile.MovingToTarget ) 
			yield return null;
	
		tiles[missingTileI,missingTileJ].Fade( true );
		while( tiles[missingTileI,missingTileJ].Fading )
			yield return null;
		
		StartCoroutine( PulseBoard() );
		if(snd_complete != null) snd_complete.PlayOnce();
		
		yield return new WaitForSeconds( pauseBeforeReturnCompleted );
		LockpickHandler.GameCompleted();
		Interface.EnableAllInterfaces();
	}
	
	/// <summary>
	/// Scales the board between 1 and 1 + boardPulseAmount along a sine with period
	/// boardPulseDuration, starting at the midpoint. There is no exit condition, so it runs every
	/// frame while the coroutine lives, and z scale is held at 0.
	/// </summary>
	IEnumerator PulseBoard()
	{
		float boardPulseDurationReference = Time.time;
		Vector3 scale = Vector3.one;

		while( true )
		{
			float lerp = 0.5f * (Mathf.Sin( 2.0f * Mathf.PI * (Time.time - boardPulseDurationReference) / boardPulseDuration ) + 1);

			scale.x = 1 + (lerp * boardPulseAmount);
			scale.y = 1 + (lerp * boardPulseAmount);
			scale.z = 0;

			gameObject.transform.localScale = scale;

			yield return null;
		}
	}

	/// <summary>
	/// Shows the full picture for completeImageWaitTime, then fades out the gap tile and waits for
	/// the fade before shuffling.
	/// </summary>
	IEnumerator BeginShuffling()
	{
		state = State.Shuffling;
		yield return new WaitForSeconds( completeImageWaitTime );
	
		tiles[missingTileI,missingTileJ].SetAsMissingTile();
		while( tiles[missingTileI,missingTileJ].Fading )
			yield return null;
	
		StartCoroutine( DoShuffle( settings.numTileMovesInShuffle ) );
	}

	/// <summary>
	/// Scrambles the board by sliding the gap through totalMoves random legal moves, so the result
	/// can always be solved. Directions are bits: 1 moves the gap to j + 1, 2 to j - 1, 4 to i - 1
	/// and 8 to i + 1.
	/// </summary>
	IEnumerator DoShuffle( int totalMoves )
	{
		float shuffleWaitTime = pauseBeforeShuffle;
		// The loop condition decrements before testing, so the body runs totalMoves times as
		// shuffleCount goes from totalMoves - 1 to 0.
		int shuffleCount = totalMoves - 1;
		int shuffleLastDir = 0;
		
		do
		{
			yield return new WaitForSeconds( shuffleWaitTime );
			
			int i = missingTileI;
			int j = missingTileJ;
			
			int possibleDirs = 0;
			
			if( j < boardHeight - 1 )
				possibleDirs |= 1;
			if( j > 0 )
				possibleDirs |= 2;
			if( i > 0 )
				possibleDirs |= 4;
			if( i < boardWidth - 1 )
				possibleDirs |= 8;
			
			// shuffleLastDir holds the opposite of the last move, so masking it out forbids
			// undoing that move. If nothing is left, which happens only at the end of a
			// one-tile-wide side, the reverse move is allowed again.
			possibleDirs &= ~shuffleLastDir;
			
			if( possibleDirs == 0 )
				possibleDirs |= shuffleLastDir;
			
			if( possibleDirs != 0 )
			{
				int dir;
				
				// Keeps drawing one of the four bits until it draws an allowed one.
				do
				{
					dir = 1 << Random.Range( 0, 4 );
				} while( (possibleDirs & dir) == 0 );
				
				switch( dir )
				{
					case 1:	++j; shuffleLastDir = 2; break;
					case 2:	--j; shuffleLastDir = 1; break;
					case 4:	--i; shuffleLastDir = 8; break;
					case 8:	++i; shuffleLastDir = 4; break;
				}

				PlaySwapSound();
				// Slides the neighbour at [i, j] into the gap; CheckAndDoValidMove also sets
				// missingTileI/J to [i, j].
				CheckAndDoValidMove( tiles[i,j] );
				// The wait follows 1 - sin across the shuffle, so it is longest at the start and
				// end. With 20 moves, shuffleCount 19 gives sin(pi) = 0 and the 0.1 s maximum, and
				// near 9.5 gives sin = 1 and the 0.01 s minimum.
				shuffleWaitTime = Mathf.Lerp( minShuffleWaitTime, maxShuffleWaitTime, 1.0f - Mathf.Sin( shuffleCount * (Mathf.PI / (totalMoves - 1))) );
				
				missingTileI = i;
				missingTileJ = j;
			}
			
		} while( --shuffleCount >= 0 );
		
		BeginPlaying();
	}

	/// <summary>
	/// Enables quit and the timer display, puts the highlight on the gap instantly, and fades the
	/// cursor in with its throb restarted.
	/// </summary>
	void BeginPlaying()
	{
		state = State.Playing;
		quitButton.Enabled = true;
		statusElement.Status = GLMinigameStatus.StatusType.TimeRemaining;
		SetHighlight( missingTileI, missingTileJ, true );
		cursor.ResetThrob();
		cursor.SetVisible( true );
	}
	
	/// <summary>
	/// Every tile's animations advance in every state; input and the timer are handled only while
	/// Playing.
	/// </summary>
	void Update()
	{
		for( int i = 0; i < boardWidth; i++ )
		{
			for( int j = 0; j < boardHeight; j++ )
			{
				tiles[i,j].Update();
			}
		}
		
		switch( state )
		{
		case State.Playing:
			if( quitButton.Pushed )
				forceFailed = true;
			
			// The timer counts down only in the Playing state; when forceFailed is set,
			// short-circuiting skips the decrement.
			if( forceFailed || ((gameTime -= Time.deltaTime) <= 0))
			{
				StartCoroutine( GameFailed() );
			}
			else
			{
				statusElement.Time = gameTime;
				
				// Moves the highlight one cell on each axis that reports input, clamped to the
				// grid, so diagonal input moves on both axes.
				int newI = highlightedTile.i;
				int newJ = highlightedTile.j;
				
				int horizontal = Interface.GetAxis( Interface.Axis.Horizontal );
				int vertical = Interface.GetAxis( Interface.Axis.Vertical );
				
				bool up = vertical > 0;
				bool down = vertical < 0;
				bool left = horizontal < 0;
				bool right = horizontal > 0;
				
				if( up && newJ < boardHeight - 1 )	++newJ;
				if( down && newJ > 0 )				--newJ;
				if( left && newI > 0 )				--newI;
				if( right && newI < boardWidth - 1 )++newI;
				
				// After a click hides the cursor, the first direction press only brings the cursor
				// back over the gap.
				if( !cursor.IsVisible() && (up || down || left || right) )
				{
					SetHighlight( missingTileI, missingTileJ, true );
					cursor.ResetThrob();
					cursor.SetVisible( true );
				}
				else
				{
					if( newI != highlightedTile.i || newJ != highlightedTile.j )
					{
						SetHighlight( newI, newJ, false );
						
						if( IsValidMove( highlightedTile ) )
							highlightedTile.DoPulse();
					}
					
					// The gap cell itself is excluded from Jump; otherwise the highlighted tile
					// tries to slide into the gap.
					if( Input.GetButtonDown( "Jump" ) && !highlightedTile.MissingTile )
					{
						if( CheckAndDoValidMove( highlightedTile ) )
						{
							PlaySwapSound();
							
							if( IsComplete() )
								StartCoroutine( GameCompleted() );
						}
					}
				}
			}
			break;
		}
	}
}
