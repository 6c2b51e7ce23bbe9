/*
 * Empty behaviour with no members; attaching it adds no behaviour.
 */
using UnityEngine;

public class CharacterHead : MonoBehaviour {
}
