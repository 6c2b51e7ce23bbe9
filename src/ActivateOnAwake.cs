/*
 * In Start, unless isActive is false, switches each object in the first list and its children on,
 * then each object in the second list off. An object in both lists ends up off.
 */
using UnityEngine;

public class ActivateOnAwake : MonoBehaviour {
    public GameObject[] objectsToActivate;
    public GameObject[] objectsToDeactivate;
    public bool isActive = true;
    
    private void Start () {
        if (!isActive)
            return;
        foreach (GameObject a in objectsToActivate) {
            a.SetActiveRecursively(true);
        }
            
        foreach (GameObject g in objectsToDeactivate) {
            g.SetActiveRecursively(false);
        }
    }
}
