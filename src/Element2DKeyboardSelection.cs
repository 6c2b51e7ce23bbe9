/*
 * Holds named groups of GameObjects in a dictionary keyed by group name. Start and Update are
 * empty, so nothing here fills or reads the groups.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SelectionGroup
{
    public SelectionGroup( string n )
    {
        name = n;
        // Each new group starts with an empty, non-null list.
        elements = new List<GameObject>();
    }

    public string name;
    public List<GameObject> elements;
    public bool expand;
}
public class Element2DKeyboardSelection : MonoBehaviour
{
    public Dictionary<string, SelectionGroup> elementSets = new Dictionary<string, SelectionGroup>( );

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
