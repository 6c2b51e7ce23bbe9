/// <summary>
/// Names the nine anchor points of a three-by-three grid, row by row from upper left.
/// </summary>
public enum AnchorExt : int {
    UpperLeft, UpperCenter, UpperRight,
    MiddleLeft, MiddleCenter, MiddleRight,
    LowerLeft, LowerCenter, LowerRight
}
