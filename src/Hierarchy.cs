/*
 * Finds components by the tag of the object that holds them ("Music", "Player", "EndSceneCamera"),
 * or anywhere in the scene when no tag is given. Both return null when there is none, so callers
 * can test the result.
 */
using UnityEngine;

public static class Hierarchy {

    public static T GetComponentWithTag<T>(string tag) where T : Component {
        GameObject go = GameObject.FindWithTag(tag);
        return go != null ? go.GetComponent<T>() : null;
    }

    public static T GetComponentWithTag<T>() where T : Component {
        return Object.FindObjectOfType(typeof(T)) as T;
    }
}
