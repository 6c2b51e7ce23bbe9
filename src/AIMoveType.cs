/*
 * Enumerates three ways an AI can move: stand, walk or run.
 */
using UnityEngine;

public enum AIMoveType : int
{
    stand,
    walk,
    run
}
