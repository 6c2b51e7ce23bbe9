/// <summary>
/// A handler for a <see cref="InterfaceButton"/>.  This class provides a hook
/// for behavior when such a button is activated.
/// </summary>
public abstract class InterfaceButtonResponse : UnityEngine.MonoBehaviour {
    /// <summary>
    /// This method is invoked when a button is pressed.
    /// </summary>
    /// <param name="button">The interface button that was pressed.</param>
    public abstract void ButtonPressed(InterfaceButton button);
}
