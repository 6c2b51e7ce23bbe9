/*
 * Plain data holders: a serializable center/size box, and a transform paired with a color and
 * indicator texture.
 */
using UnityEngine;

[System.Serializable]
public class SerializedBounds
{
    public Vector3 center;
    public Vector3 size;
}

internal class Register
{
    public Transform transform;
    public Color color;
    public Texture2D indicator;

    public Register(Transform t, Color c, Texture2D indi)
    { transform = t; color = c; indicator = indi; }
}
