/*
 * Receives animation events on the player model and turns them into sound, particle and weapon
 * actions. Footsteps play a random footstep clip and, while the speed item is active, emit
 * particles at the matching foot. The glow events go to the hands, and HyperJump spawns the swirl.
 * MeleeDeadly and MeleeUndeadly open and close the melee weapon's damage window. ReleaseBomb and
 * Forward pass messages on to other objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanveTixAnimationEvents : MonoBehaviour
{
    public GameObject weaponSlot;
    public HandCenter hands;
    List<ManagedClip> footsteps;
    LanveTixInventory inventory; 

    public Transform footLeft;
    public Transform footRight;

    public Transform swirlPivot;
    public GameObject swirlPrefab;

    void Start()
    {
        inventory = transform.GetComponentInParents<LanveTixInventory>();

        // The four footstep clips are loaded once here; each footstep event then picks one of them
        // at random.
        footsteps = ManagedAudio.GetClips(new string[] { "foot1", "foot2", "foot3", "foot4" });
    }

    void FootstepLeft()
    {

        Utils.PickRandom<ManagedClip>(footsteps).PlayOnce();

        // Particles appear only while the speed item is current and a foot transform is assigned.
        if (inventory.currentItem == ItemType.speed && footLeft != null)
        {
            footLeft.particleEmitter.Emit();
        }
    }

    void FootstepRight()
    {
        Utils.PickRandom<ManagedClip>(footsteps).PlayOnce();

        if (inventory.currentItem == ItemType.speed && footRight != null)
        {
            footRight.particleEmitter.Emit();
        }
    }

    #region Effects
    void StartGlow()
    {
        hands.StartGlow();
    }

    void StopGlow()
    {
        hands.StopGlow();
    }

    void StartGlowSmall()
    {
        hands.StartGlowSmall();
    }

    void StopGlowSmall()
    {
        hands.StopGlowSmall();
    }

    void HyperJump()
    {
        Instantiate(swirlPrefab, swirlPivot.position, swirlPivot.rotation);
    }

	/// <summary>
	/// Looks up the melee weapon among the children on every event and does nothing if none is
	/// found; this event and MeleeUndeadly bracket the frames in which it deals damage.
	/// </summary>
	void MeleeDeadly()
	{
		LanveTixMeleeWeapon meleeWeapon = this.GetComponentInChildren<LanveTixMeleeWeapon>();
		if (meleeWeapon != null) {
			meleeWeapon.isDeadly = true;
		}
	}

	void MeleeUndeadly()
	{
		LanveTixMeleeWeapon meleeWeapon = this.GetComponentInChildren<LanveTixMeleeWeapon>();
		if (meleeWeapon != null) {
			meleeWeapon.isDeadly = false;
		}
	}

    void ReleaseBomb()
    {
        // Broadcast without DontRequireReceiver, so Release reaches every component under
        // weaponSlot and expects at least one receiver.
        weaponSlot.BroadcastMessage("Release");
    }


    #endregion

    void Swoosh()
    {
        ManagedAudio.GetClip("planetmissionend").PlayOnce();
    }

    /// <summary>
    /// Lets an animation event name any method on this object as a string; a receiver is required.
    /// </summary>
    void Forward(string s)
    {
        gameObject.SendMessage(s);
    }
}
