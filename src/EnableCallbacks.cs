/*
 * Declares enable and disable callbacks with the same names as Unity's MonoBehaviour messages.
 */
using UnityEngine;

public interface EnableCallbacks
{
    void OnEnable();
    void OnDisable();
}
