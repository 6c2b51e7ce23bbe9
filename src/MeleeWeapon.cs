/*
 * Marks an object as a melee weapon with lethality and hit type.
 */
using UnityEngine;

public class MeleeWeapon : MonoBehaviour {
	public bool lethal = false;
	public PlanetHitType type;
}
