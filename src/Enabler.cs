/*
 * Holds the EnableCallbacks registered with it (every ManagedClip) and forwards its OnEnable and
 * OnDisable to them. It is an object of the scene: when that scene unloads, the clips are told that
 * it went away (OnDisable). The list is kept for the next Enabler, since a clip registers only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enabler : MonoBehaviour {

    static List<EnableCallbacks> callbacks = new List<EnableCallbacks>();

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
}
