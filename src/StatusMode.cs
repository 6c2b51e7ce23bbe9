/*
 * Bit-flag status values where idle is 0 and hit and dead can combine, as in hit | dead = 3.
 */
using System;

[Flags]
public enum StatusMode : int {
    idle = 0,
    hit = 1,
    dead = 2
}
