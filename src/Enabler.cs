/*
 * Holds the EnableCallbacks registered with it (every ManagedClip) and forwards its OnEnable and
 * OnDisable to them. It lives across scene loads; when a new level has loaded, the clips are told
 * that the old scene went away (OnDisable) and the new one is there (OnEnable).
 */
using System.Collections.Generic;
using UnityEngine;

public class Enabler : MonoBehaviour {

    List<EnableCallbacks> callbacks = new List<EnableCallbacks>();

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    public void Add(EnableCallbacks callback) {
        callbacks.Add(callback);
    }

    void OnEnable() {
        foreach (EnableCallbacks callback in callbacks.ToArray()) {
            callback.OnEnable();
        }
    }

    void OnDisable() {
        foreach (EnableCallbacks callback in callbacks.ToArray()) {
            callback.OnDisable();
        }
    }

    void OnLevelWasLoaded(int level) {
        OnDisable();
        OnEnable();
    }
}
