/*
 * Integer-backed texture wrap modes; wrapDistance is 0 and so is the default.
 */
using UnityEngine;

public enum TextureMode : int
{
	wrapDistance, wrapX, wrapY
}
