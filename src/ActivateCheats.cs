/*
 * Toggles a debug mode when the public activated flag changes. Turning it on sets each construct's
 * dps to cheatDamage, makes the player immortal and writes a movement speed. Turning it off puts
 * back the dps values recorded at Start. Start collects the constructs from the nested lists on
 * the "Constructs" object. Update compares activated with prevState, so SetCheats runs only on the
 * frame the flag flips. OnGUI shows a label while the mode is on.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateCheats : MonoBehaviour {
    
    private CharacterStats playerStats;
    private LanveTixConstruct plasma;
    private float defaultDamage;
    
    /// <summary>
    /// Holds the last applied state; comparing it with activated is what limits SetCheats to one
    /// call per change.
    /// </summary>
    private bool prevState = false;
    public bool activated = false;

    public float cheatSpeed = 1.5f;
    public float cheatDamage = 250f;
    
    /// <summary>
    /// Maps each construct to its original dps and is filled once in Start; a construct listed
    /// twice would make Add throw there.
    /// </summary>
    private Dictionary<LanveTixConstruct, float> defaultValues;
    
    // Use this for initialization
    private void Start () {
        playerStats = GameObject.FindWithTag("Player").GetComponent<CharacterStats>();
        
        AvailableConstructs ac = GameObject.Find("Constructs").GetComponent<AvailableConstructs>();
        List<LanveTixConstruct> l = new List<LanveTixConstruct>();
        foreach (List<LanveTixConstruct> a in ac.constructs) {
            foreach (LanveTixConstruct b in a) {
                l.Add(b);
            }
        }
        defaultValues = new Dictionary<LanveTixConstruct, float>();
        foreach (LanveTixConstruct c in l) {
            // Snapshots the dps before any cheat can overwrite it, so turning cheats off restores
            // these values.
            defaultValues.Add(c, c.dps);
        }
    }
    
    // Update is called once per frame
    private void Update () {
        bool state = activated;
        if (state != this.prevState) {
            this.SetCheats(activated);
        }
    }
    
    private void SetCheats(bool newState) {
        // Recorded first so the next Update sees no difference and does not reapply.
        prevState = newState;
        
        float playerSpeed = (activated) ? cheatSpeed : 0;
        
        if (activated) {
            foreach (KeyValuePair<LanveTixConstruct, float> kv in this.defaultValues) {
                kv.Key.dps = cheatDamage;
            }
        }
        else {
            foreach (KeyValuePair<LanveTixConstruct, float> kv in this.defaultValues) {
                kv.Key.dps = kv.Value;
            }
        }
        // Update passes activated as newState, so reading activated here gives the same value.
        playerStats.immortal = activated;
        playerStats.movementSpeed = playerSpeed;
    }
    
    private void OnGUI() {
        if (activated) {
            GUI.Label(new Rect(10, 80, 200, 20), "CHEATS ENABLED");
        }
    }
}
