/*
 * Forwards Unity mouse clicks and hovers on a tile to its board, passing the TileDef given by
 * SetTileDef.
 */
using UnityEngine;

public class TileInteraction : MonoBehaviour
{
	public TileBoard board;
	protected TileDef tiledef;
	
	public void SetTileDef( TileDef newTiledef )
	{
		tiledef = newTiledef;
	}
	
	private void OnMouseDown()
	{
		board.MouseDown( tiledef );
	}

	private void OnMouseEnter()
	{
		board.MouseEnter( tiledef );
	}

}
