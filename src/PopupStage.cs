/// <summary>
/// Popup stages numbered from zero in declared order: start, next, done.
/// </summary>
public enum PopupStage {
    start, next, done
}
