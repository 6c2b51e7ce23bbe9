/*
 * Opens or closes the LockBarrier on the assigned door whenever the public activated flag changes,
 * polling it every frame against prevState. Awake caches the barrier, so door must be assigned
 * before this object awakes.
 */
using UnityEngine;

public class ActivateMinigameDoor : MonoBehaviour {
    
    private bool prevState = false;
    public bool activated = false;
    
    public GameObject door;
    private LockBarrier doorMechanism;
    
    // Use this for initialization
    private void Awake () {
        doorMechanism = door.GetComponent<LockBarrier>();
    }
    
    // Update is called once per frame
    private void Update () {
        bool state = this.activated;
        if (state != this.prevState) {
            this.Activate(activated);
        }
    }
    
    private void Activate(bool newState) {
        prevState = newState;
        
        if (activated) {
            doorMechanism.OpenLock();
        }
        else {
            doorMechanism.CloseLock();
        }
    }
}
