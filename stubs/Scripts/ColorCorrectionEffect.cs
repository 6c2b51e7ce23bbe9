// Stand-in for Unity's Standard Assets image effect ColorCorrectionEffect, which the game was compiled
// with: a camera component holding the colour ramp texture. It tints nothing, as nothing is rendered.
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class ColorCorrectionEffect : MonoBehaviour
{
    public Texture textureRamp;
}
