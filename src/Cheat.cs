/*
 * Makes the tagged player immortal at scene start through its CharacterStats.
 */
using UnityEngine;

public class Cheat : MonoBehaviour
{

    private GameObject player;

    void Start()
    {
        player = GameObject.FindWithTag("Player");
        var stats = player.GetComponent<CharacterStats>();
        stats.immortal = true;
    }
}
