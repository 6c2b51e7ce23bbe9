/*
 * Formats any object's name for log messages, in quotes when it is a UnityEngine.Object.
 */
using UnityEngine;

public class DebugUtils : MonoBehaviour {
	public static string GetObjectName(object o) {
		var uo = o as Object;
		return uo == null ? "<not an Object>" : "\"" + uo.name + "\""; 
	}
}
