/*
 * Shows or hides the listed objects and their children when an object tagged "Player" enters or
 * leaves this trigger. deactivateOnEnter picks the entry action, and exit does the reverse.
 */
using UnityEngine;

public class ActivateObjectsOnTrigger : MonoBehaviour {
    public GameObject[] objectsToActivate;
    public bool deactivateOnEnter;
    
    private void OnTriggerEnter (Collider other) {
        if (other.gameObject.tag == "Player") {
            ActivateObjects(deactivateOnEnter);
        }
    }
    
    private void OnTriggerExit (Collider other) {
        if (other.gameObject.tag == "Player") {
            ActivateObjects(!deactivateOnEnter);
        }
    }
    
    /// <summary>
    /// A true deac hides the objects. For example, with deactivateOnEnter true, entering hides them
    /// and leaving shows them again.
    /// </summary>
    private void ActivateObjects(bool deac) {
        foreach (GameObject g in objectsToActivate) {
            g.SetActiveRecursively(!deac);
        }
    }
}
