/*
 * Lists three audio settings, ordered off, then sfx, then on.
 */
using UnityEngine;

public enum AudioMode : int
{
    off, sfx, on
}
