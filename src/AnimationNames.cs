using UnityEngine;


// A class that holds necessary animation names

public class AnimationNames : MonoBehaviour
{
	// Locomotion
	public const string stand = "stand";
	public const string run = "run";
	public const string walk = "walk";
	// Combat
	public const string attack = "attack";
	public const string shoot = "attack";
	public const string attackLoop = "attackloop";
	// Evader specific
	public const string strafeL = "strafe left";
	public const string strafeR = "strafe right";
	public const string walkBack = "walk back";
	// Hit/Die specific
	public const string hit = "hit";
	public const string fall = "fall";
	
	
}
