// Stereo 3D.
using UnityEngine;
using Xunit;

public class StereoTests
{
    [Fact]
    public void TheSaved3DSettingSwitchesToAnaglyphEyeCameras()
    {
        Host.Reset();
        PlayerPrefs.SetString("stereo", "True");
        Camera main = null;
        AnaglyphCamera anaglyph = null;
        ColorCorrectionEffect flat = null;
        StereoSwitcher switcher = null;
        Engine.Compose(() =>
        {
            GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.transform.position = new Vector3(0, 2, -10);
            main = cam.AddComponent<Camera>();
            main.cullingMask = ~0;
            anaglyph = cam.AddComponent<AnaglyphCamera>();
            anaglyph.enabled = false;
            // With the camera at x = 0 and eyeDistance 0.5, the eyes are expected at x = -0.5 and
            // x = 0.5, as checked below.
            anaglyph.eyeDistance = 0.5f;
            anaglyph.lodLayers = (1 << 8) | (1 << 9);
            flat = cam.AddComponent<ColorCorrectionEffect>();
            switcher = cam.AddComponent<StereoSwitcher>();
            switcher.onWhenStereo = new MonoBehaviour[] { anaglyph };
            switcher.offWhenStereo = new MonoBehaviour[] { flat };
        });
        // Three frames give the switcher time to read the saved setting and build the eye rig
        // before the assertions run.
        Engine.Run(3);
        Assert.True(anaglyph.enabled);
        Assert.False(flat.enabled);
        Transform left = main.transform.Find("leftEye"), right = main.transform.Find("rightEye");
        Assert.Equal(new Vector3(-0.5f, 2, -10), left.position);
        Assert.Equal(new Vector3(0.5f, 2, -10), right.position);
        // In stereo mode the main camera culls every layer and clears nothing.
        Assert.Equal(0, main.cullingMask);
        Assert.Equal(CameraClearFlags.Nothing, main.clearFlags);
        Assert.True(left.camera.enabled && left.camera.targetTexture != null);
        // The left eye renders two depth steps below the main camera.
        Assert.Equal(main.depth - 2, left.camera.depth);
        Assert.Equal(2, left.GetComponentsInChildren<Camera>().Length - 1);
        // The eyes' off-centre projection terms have opposite signs.
        Assert.True(left.camera.projectionMatrix[0, 2] > 0 && right.camera.projectionMatrix[0, 2] < 0);

        // Toggling back must turn stereo off in GameSettings and PlayerPrefs, restore the flat
        // effect and culling mask, and disable the eye cameras.
        switcher.Toggle();
        Assert.False(GameSettings.effect3D);
        Assert.Equal("False", PlayerPrefs.GetString("stereo"));
        Assert.True(flat.enabled);
        Assert.Equal(~0, main.cullingMask);
        Assert.False(left.camera.enabled);
        Host.NoExceptions();
    }
}
