/*
 * Renders the camera's view at width by height pixels, larger than the screen, by splitting it
 * into a grid of wCount by hCount tiles that each fit on screen. Each tile is rendered with an
 * off-center projection covering its share of the full frustum, and its pixels are copied into one
 * shared texture. OnGUI starts a shot from the inspector flag or the key, and on repaint draws a
 * dimmed box showing the target aspect. The pix property calls Start again whenever width or
 * height has changed, so the tile counts and tile sizes always match the texture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HighResCamera : MonoBehaviour
{
    private const int borderSize = 3;
    private int w, h;
    private Texture2D _pix;
    private Texture2D pix
    {
        get
        {
            // Rebuilding here means a size changed in the inspector takes effect on the next shot,
            // with no need to restart.
            if (_pix == null || _pix.width != width || _pix.height != height)
            {
                Start ();
            }
            return _pix;
        }
    }
    void Start(){
        if(_pix != null){
            Object.DestroyImmediate(_pix);
        }
        // Each count doubles until a tile and its border on both sides fit on the screen, e.g.
        // width 4096 on a 1000-pixel screen gives 2048, then 1024, then 512 (wCount 8, w 512).
        wCount = hCount = 1;
        while(width / wCount > Screen.width - 2 * borderSize) wCount *= 2;
        while(height / hCount > Screen.height - 2 * borderSize) hCount *= 2;
        w = width / wCount;
        h = height / hCount;
        _pix = new Texture2D (width, height, TextureFormat.RGB24, false);
    }

    public bool takeEditorScreenShot;
    public bool hideRectangle;

    public int width = 1024;
    public int height = 768;
    public KeyCode key = KeyCode.Space;

    private int wCount = 1;
    private int hCount = 1; //hw Count should be a power of 2


    /// <summary>
    /// This is the standard glFrustum-style matrix: x and y scale the near-plane rectangle, a and b
    /// shift it when it is off center, c and d map depth into clip space, and e puts -z into w.
    /// </summary>
    public static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        float x = 2 * near / (right - left);
        float y = 2 * near / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2 * far * near) / (far - near);
        float e = -1;
        Matrix4x4 m=new Matrix4x4();
        m[0, 0] = x;
        m[0, 1] = 0;
        m[0, 2] = a;
        m[0, 3] = 0;
        m[1, 0] = 0;
        m[1, 1] = y;
        m[1, 2] = b;
        m[1, 3] = 0;
        m[2, 0] = 0;
        m[2, 1] = 0;
        m[2, 2] = c;
        m[2, 3] = d;
        m[3, 0] = 0;
        m[3, 1] = 0;
        m[3, 2] = e;
        m[3, 3] = 0;
        return m;
    }
    /// <summary>
    /// fov is the vertical angle in degrees, as Camera.fieldOfView gives it, and the half-width is
    /// aspect times the half-height; for example, normalizedFraction (0.5, 0, 0.5, 1) selects the
    /// right half of the frustum.
    /// </summary>
    public static Matrix4x4 ProjectionFraction(float fov, float aspect, float near, float far, Rect normalizedFraction)
    {
        fov = fov / 180.0f * Mathf.PI;
        float leftFocal, rightFocal;
        float halfHEye = near*Mathf.Tan (fov * 0.5f);
        leftFocal = -aspect*halfHEye;
        rightFocal = aspect*halfHEye;
        float left = leftFocal + normalizedFraction.x * (rightFocal - leftFocal);
        
        float bottom, top;
        float halfV = halfHEye;
        bottom = -halfV + normalizedFraction.y * (halfV * 2);
        
        float right2 = leftFocal + (normalizedFraction.x + normalizedFraction.width) * (rightFocal - leftFocal);
        float top2 = -halfV + (normalizedFraction.y + normalizedFraction.height) * (halfV * 2);
        return PerspectiveOffCenter (left, right2, bottom, top2, near, far);
    }
    
    void TakeShot()
    {
        // Tiles are rendered and read back borderSize pixels in from the screen corner.
        Rect tileRect = new Rect (borderSize, borderSize, w, h);
        Matrix4x4 saveMatrix = camera.projectionMatrix;
        float hfov = camera.fieldOfView;
        float aspect = (float)width/(float)height;

        float widthFraction = 1f / wCount;
        float heightFraction = 1f / hCount;
        camera.pixelRect = tileRect;
        for(int i=0; i<wCount; i++) {
            for(int j=0;j<hCount;j++) {
                // j counts up from the bottom in both the projection and the ReadPixels
                // destination, which matches Texture2D's bottom-left origin.
                camera.projectionMatrix = ProjectionFraction(hfov, aspect, camera.nearClipPlane, camera.farClipPlane, new Rect (i*widthFraction, j*heightFraction, widthFraction, heightFraction));
                camera.Render ();
                pix.ReadPixels (tileRect, i * w, j * h , false);
            }
        }
        // Apply uploads the pixels written by ReadPixels so the texture can be encoded.
        pix.Apply ();
        var bytes = pix.EncodeToPNG();

        Debug.LogWarning("Screenshots disabled");

        //Restore the Environment
        camera.rect=new Rect(0,0,1,1);
        camera.projectionMatrix = saveMatrix;
        // In edit mode nothing renders again on its own, so the view is redrawn with the restored
        // projection.
        if (!Application.isPlaying) {
            camera.Render ();
        }
    }
    void OnGUI(){
        if ( takeEditorScreenShot || (Event.current.type == EventType.KeyDown && Event.current.keyCode == key)){
            // The flag is cleared first so the inspector request fires only once.
            takeEditorScreenShot = false;
            TakeShot ();
        }
        
        if(Event.current.type == EventType.Repaint && !hideRectangle)
        {
            GUI.color *= 0.3f;
            // n is the target aspect over the camera aspect, e.g. 1024x768 on a 16:9 camera gives
            // 0.75, so the centered box covers the middle 75% of the screen.
            float n = (float)width/(float)height/camera.aspect;
            GUI.Box (new Rect((Screen.width - Screen.width*n)*0.5f,0,Screen.width*n,Screen.height),string.Empty);
        }
    }
}
