/*
 * Switches off the player's LanveTixPlanetShot component on Awake.
 */
using UnityEngine;

public class DeactivatePlayerWeapons : MonoBehaviour
{
    void Awake()
    {
        var player = GameObject.FindWithTag("Player");
        player.GetComponent<LanveTixPlanetShot>().enabled = false;
    }
}
