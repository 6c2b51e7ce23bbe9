/*
 * Holds an Animation field and a list of sword swoosh event times.
 */
using UnityEngine;

public class GalaxyGuardAnimation : MonoBehaviour
{
    Animation anim;

    public float[] swordSwooshEvents = { 0.25f, 0.5f, 0.8f };
	
	
}
