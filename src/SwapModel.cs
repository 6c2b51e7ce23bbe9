/*
 * Holds a target object, a model prefab and a list of level names. Its OnLoadingScene handler
 * matches the message InterfaceScreenLoadScene sends, but has an empty body.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwapModel : MonoBehaviour
{
	public GameObject target;
	public GameObject modelPrefab;
	public List<string> swapForLevels = new List<string>( new string[] { "Space_3", "Planet_3" } );
	GameObject model;
	
	void Start ()
	{
	}
	
	void OnLoadingScene(InterfaceSceneDetail detail)
	{
	}

}
