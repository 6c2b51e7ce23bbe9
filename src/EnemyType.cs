/*
 * Enumerates three enemy kinds: eel, warrior and spider.
 */
using UnityEngine;

public enum EnemyType : int
{
    eel,warrior,spider
}
