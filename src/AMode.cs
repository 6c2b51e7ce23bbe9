/*
 * Enumerates movement modes, from none through stand and run to jumping and falling.
 */
using UnityEngine;

public enum AMode : int
{
    none,
    stand,
    run,
    jumping,
    falling
    }
    ;
