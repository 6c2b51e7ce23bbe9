/*
 * Remembers where the player last left the ground so ResetPlayer can put them back there after a
 * fall. The player transform and its grounded flag are found once in Awake, so the spawner's
 * player must already be set by then.
 */
using UnityEngine;

public class SafetyNet : MonoBehaviour {
    public bool netActive;
    public static bool activated = false;
    
    public static SafetyNet instance;

    LanveTixAnimation anim;
    Transform player;
    bool wasGrounded;

    Vector3 lastGroundedPos;

    void Awake() {
        instance = this;

        var spawner = Hierarchy.GetComponentWithTag<CharacterSpawner>();
        player = spawner.player;
        anim = player.GetComponent<LanveTixAnimation>();
    }

    void Update() {
        // Mirrors the inspector flag into a static so other code can read it without the instance.
        activated = netActive;

        var grounded = anim.isGrounded;
        // Fires only on the grounded-to-airborne transition, so the saved spot is from the first
        // airborne frame and is not overwritten mid-air.
        if (grounded != wasGrounded && !grounded) {
            // trying to leave the ground
            lastGroundedPos = player.transform.position;
        }

        wasGrounded = anim.isGrounded;
    }

    public static void ResetPlayer() {
        instance.player.transform.position = instance.lastGroundedPos;
    }

}
