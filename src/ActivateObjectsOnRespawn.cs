/*
 * Switches each listed object and its children back on when a Respawn message reaches this object.
 */
using UnityEngine;

public class ActivateObjectsOnRespawn : MonoBehaviour {
    public GameObject[] objectsToActivate;
    
    private void Respawn() {
        foreach (GameObject g in objectsToActivate) {
            g.SetActiveRecursively(true);
        }
    }
}
