/// <summary>
/// Integer-backed level states; available is 0 and so is the default.
/// </summary>
public enum LevelStatus : int {
    available, locked, finished
}
