using UnityEngine;

/// <summary>
/// The TableSettings class provides full support for a table managed by Master2D.
/// Each cell is customizable with its own GUIStyle. When the user changes the amount
/// of columns or rows of the table, styles will be blended from styles defined on column
/// and row basis.
/// </summary>

[System.Serializable]
public class TableStyle {
	public Texture2D background;
	public Font font;
	public Color textColor = new Color(1f,1f,1f,0f);
	public TextAnchor textAlignment = TextAnchor.MiddleLeft;
	public Vector2 contentOffset = new Vector2(0f,0f);

	public static TableStyle defaultStyle = new TableStyle();
}

/// <summary>
/// Collection class used for internal purposes.
/// </summary>

[System.Serializable]
public class StyleArray {
	public GUIStyle[] array = new GUIStyle[0];

	/// <summary>
	/// Initializes a new instance of the <see cref="StyleArray"/> class.
	/// </summary>
	/// <param name="size">The amount of columns of a table.</param>
	public StyleArray(int size) {
		array = new GUIStyle[size];
	}

	public GUIStyle this[int idx] {
		get { return array[idx]; }
		set { array[idx] = value; }
	}

	public int Length {
		get { return array.Length; }
	}
}

/// <summary>
/// Table settings class. Its function manages columns, rows, the distribution
/// of lines of a table and how style wrap occurs for both, columns and rows.
/// </summary>

[System.Serializable]
public class TableSettings
{
	// Dev-note: Blend styles whenever the size changes

	/// <summary>
	/// amount of columns
	/// </summary>
	public int columns;

	/// <summary>
	/// amount of rows
	/// </summary>
	public int rows;
	public float[] columnWidths = new float[0];
	public float[] rowHeights = new float[0];
	public Vector2 shrinkRowPixels = Vector2.zero;
	public Vector2 shrinkCellPixels = Vector2.zero;
	public TableStyle[] columnStyles = new TableStyle[0];
	public TableStyle[] rowStyles =  new TableStyle[0];
	public StyleWrap columnStyleWrapping;
	public StyleWrap rowStyleWrapping = StyleWrap.repeat;

	[HideInInspector]
	public StyleArray[] styleBlend;

	#region Internal Helper Functions
	/// <summary>
	/// This function returns an array of interspersed values
	/// going from 0.0 to 1.0.
	/// </summary>
	/// <param name="count">Amount of columns or rows + 1.</param>
	float[] GetEqualDistribution(int count) {
		float[] ret = new float[count];
		float offset = 0f;
		for (int i = 0; i < count; i++) {
			ret[i] = offset;
			offset += 1f / (float)(count - 1);
		}
		return ret;
	}
	
	/// <summary>
	/// This function re-creates the arrays when the amount of columns/rows
	/// specified is no longer the current state. This has to happen afterwards.
	/// </summary>
	public void UpdateArrays() {
		// Count vertices
		int vertexColumns = Mathf.Max(0, (columns + 1));
		int vertexRows = Mathf.Max(0, (rows + 1));
		
		// Re-array if value not equal
		if (columnWidths.Length != vertexColumns) {
			columnWidths = GetEqualDistribution(vertexColumns);
		}
		if (rowHeights.Length != vertexRows) {
			rowHeights = GetEqualDistribution(vertexRows);
		}

		// Crucial
		if (vertexColumns > 1 && vertexRows > 1) {
			MakeBlend(vertexColumns-1, vertexRows-1);
		}
	}
	
	/// <summary>
	/// This function adapts the state to match a position depending
	/// on a certain StyleWrap state (which can be repeat or clamp). It wraps
	/// the positioning accordingly.
	/// </summary>
	int Wrap(int pos, int max, StyleWrap wrap) {
		if (wrap == StyleWrap.clamp) {
			return Mathf.Clamp(pos, 0, max-1);
		}
		else {
			return Mathf.Max(0, pos) % max;
		}
	}
	
	/// <summary>
	/// Actual blend function. Styles are combined by their respective transparency/alpha
	/// value, which is set in the RGBA value of text color.
	/// </summary>
	void BlendStyles(int col, int row) {
		
		int colStyle = 0;
		int rowStyle = 0;
		
		if (columnStyles.Length > 0) {
			colStyle = Wrap(col, columnStyles.Length, columnStyleWrapping);
		}
		if (rowStyles.Length > 0) {
			rowStyle = Wrap(row, rowStyles.Length, rowStyleWrapping);
		}
		
		TableStyle txColor = TableStyle.defaultStyle;
		TableStyle txColor2 = TableStyle.defaultStyle;
		
		if (colStyle < columnStyles.Length) {
			txColor = columnStyles[colStyle];
		}
		if (rowStyle < rowStyles.Length) {
			txColor2 = rowStyles[rowStyle];
		}
		
		// Prefer column font if exists
		if (txColor.font != null) {
			styleBlend[col][row].font = txColor.font;
		}
		else if (txColor2.font != null) {
			styleBlend[col][row].font = txColor2.font;
		}
		// Prefer column image if exists
		if (txColor.background != null) {
			styleBlend[col][row].normal.background = txColor.background;
		}
		else if (txColor2.background != null) {
			styleBlend[col][row].normal.background = txColor2.background;
		}
		
		styleBlend[col][row].alignment = txColor.textAlignment;

		
		Color txFinalN = (txColor.textColor * txColor.textColor.a) + (txColor2.textColor * txColor2.textColor.a);
		txFinalN.a = Mathf.Max(txColor.textColor.a, txColor2.textColor.a);
		styleBlend[col][row].normal.textColor = txFinalN;
		
		styleBlend[col][row].contentOffset = (txColor.contentOffset + txColor2.contentOffset) / 2f;
	}
	
	/// <summary>
	/// This function computes the blended styles for the components which was referenced.
	/// It has to process the style array accordingly.
	/// </summary>
	void MakeBlend(int col, int row) {
		// Performs full new-array processing if size logics do not match
		if (styleBlend == null || col != styleBlend.Length || ((styleBlend.Length > 0) && (row != styleBlend[0].Length)) ) {
			styleBlend = new StyleArray[Mathf.Max(1,col)];
			for (int x = 0; x < col; x++) {
				styleBlend[x] = new StyleArray(Mathf.Max(1,row));
				for (int y = 0; y < row; y++) {
					styleBlend[x][y] = new GUIStyle();
				}
			}
		}
		// Performs full blend
		for (int x = 0; x < col; x++) {
			for (int y = 0; y < row; y++) {
				BlendStyles(x,y);
			}
		}
	}
	#endregion
	#region Internally Called At Runtime
	/// <summary>
	/// Returns the rect of a cell at specified column and row.
	/// </summary>
	public Rect GetRect(Rect container, int column, int row) {
		column = Mathf.Clamp(column, 0, columnWidths.Length-2);
		row = Mathf.Clamp(row, 0, rowHeights.Length-2);
		
		Vector2 topLeft = Aspect.TransformFromRect(new Vector2(columnWidths[column],rowHeights[row])
		                                                 , container);
		Vector2 bottomRight = Aspect.TransformFromRect(new Vector2(columnWidths[column+1],rowHeights[row+1])
		                                                , container);
		
		return new Rect(topLeft.x+shrinkCellPixels.x/2f, topLeft.y+shrinkCellPixels.y/2f,
		                bottomRight.x-topLeft.x-shrinkCellPixels.x, bottomRight.y-topLeft.y-shrinkCellPixels.y);
	}

	/// <summary>
	/// Returns the rect of a cell at specified column and over all rows.
	/// </summary>
	public Rect GetRectColumn(Rect container, int column) {
		column = Mathf.Clamp(column, 0, columnWidths.Length-2);

		Vector2 topLeft = Aspect.TransformFromRect(new Vector2(columnWidths[column],0f)
		                                           , container);
		Vector2 bottomRight = Aspect.TransformFromRect(new Vector2(columnWidths[column+1],1f)
		                                               , container);
		
		return new Rect(topLeft.x+shrinkRowPixels.x/2f, topLeft.y+shrinkRowPixels.y/2f,
		                bottomRight.x-topLeft.x-shrinkRowPixels.x, bottomRight.y-topLeft.y-shrinkRowPixels.y);
	}
	/// <summary>
	/// Returns the rect of a cell at specified row.
	/// </summary>
	public Rect GetRectRow(Rect container, int row) {
		row = Mathf.Clamp(row, 0, rowHeights.Length-2);
		Vector2 topLeft = Aspect.TransformFromRect(new Vector2(0f,rowHeights[row])
		                                           , container);
		Vector2 bottomRight = Aspect.TransformFromRect(new Vector2(1f,rowHeights[row+1])
		                                               , container);
		
		return new Rect(topLeft.x+shrinkRowPixels.x/2f, topLeft.y+shrinkRowPixels.y/2f,
		                bottomRight.x-topLeft.x-shrinkRowPixels.x, bottomRight.y-topLeft.y-shrinkRowPixels.y);
	}

	/// <summary>
	/// Returns a GUIStyle at specified column and row.
	/// </summary>
	public GUIStyle GetStyle(int column, int row) {
		return styleBlend[column][row];
	}
	
	#endregion
}
