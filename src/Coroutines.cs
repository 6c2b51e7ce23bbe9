/*
 * Starts coroutines for code that is not a MonoBehaviour by running them on one shared component.
 * That component is found in the scene or, if none exists, created on a new object kept across
 * scene loads.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A simple unity-based coroutine wrapper.
/// Use Coroutines.Run to start a coroutine function. Returns a Coroutine object which can be passed
/// back into the Start function to treat it like a regular Unity 3 coroutine.
/// </summary>
public class Coroutines: MonoBehaviour {
    // Our singleton.
    private static Coroutines _instance = null;
    private static Coroutines instance {
        get {
            if (_instance == null) {
                _instance = (Coroutines) FindObjectOfType(typeof(Coroutines));
                if (_instance == null) {
                    // If one isn't in the scene, create a new one
                    GameObject root = new GameObject("Coroutine Runner");
                    // Make sure it stays around
                    DontDestroyOnLoad(root);
                    
                    // Attach the component
                    _instance = (Coroutines) root.AddComponent(typeof(Coroutines));
                }
            }
            return _instance;
        }
    }
	
	public static Coroutine Run(IEnumerator function) {
		// The returned Coroutine can be yielded inside another coroutine to wait for this one,
		// which CoroutineSet.Check relies on.
		return instance.StartCoroutine(function);
	}
}
