/// <summary>
/// Lists four directions, up, down, left and right, for draining.
/// </summary>
public enum DrainDirection : int {
    up, down, left, right
}
