/*
 * Holds the look and status of one lock. Unlock, Lock and Deadlock switch its flags, light color
 * and lock-plane material, using colors from the scene's Mechlock. Mechlock assigns Number, which
 * picks the number-plane material from MechlockResources by index. radius is what MechlockPlayer
 * tests distance against, and the editor gizmo draws that sphere offset by center.
 */
using UnityEngine;

public class MechlockLock : MonoBehaviour {
    public Light pointLight;
    public GameObject numberPlane;
    public GameObject lockPlane;
    public Material deadlockedMaterial;
    public Material lockedMaterial;
    public Material unlockedMaterial;
    
    protected Mechlock mechlock;
    protected bool _unlocked = false;
    protected bool _deadlocked = false;
    protected int number = 0;
    
    public float radius = 1;
    public Vector3 center = Vector3.zero;
    
    private void Start() {
        // Found by scene search rather than assigned; Lock needs it at once for the color.
        mechlock = (Mechlock) FindObjectOfType(typeof(Mechlock));
        Lock();
    }
    
    public bool unlocked {
        get {
            return _unlocked;
        }
    }
    
    public bool deadlocked {
        get {
            return _deadlocked;
        }
    }
    
    public int Number {
        get {
            return number;
        }
        set {
            // Stores the number, then looks up the material for it; an index outside the materials
            // array yields null.
            numberPlane.renderer.material = MechlockResources.GetMaterial(number = value);
        }
    }
    
    public void Unlock() {
        _unlocked = true;
        pointLight.color = mechlock.lockUnlockedColor;
        lockPlane.renderer.material = unlockedMaterial;
    }
    
    public void Lock() {
        _unlocked = false;
        pointLight.color = mechlock.lockLockedColor;
        lockPlane.renderer.material = lockedMaterial;
    }
    
    /// <summary>
    /// Also clears unlocked; Lock does not clear _deadlocked afterwards.
    /// </summary>
    public void Deadlock() {
        _unlocked = false;
        _deadlocked = true;
        pointLight.color = mechlock.lockDeadlockColor;
        lockPlane.renderer.material = deadlockedMaterial;
    }
    
    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(gameObject.transform.position + center, radius);
    }
}
