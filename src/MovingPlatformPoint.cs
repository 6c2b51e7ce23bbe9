/*
 * An end point of a moving platform, holding four snapper slots that are filled in the inspector.
 */
using UnityEngine;

public class MovingPlatformPoint : MonoBehaviour
{
	public MovingPlatformSnapper[] snappers = new MovingPlatformSnapper[4];
}
