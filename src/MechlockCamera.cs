/*
 * Keeps the camera over the player in the x-z plane while stopping it at the edges of a square
 * play area of gameAreaSize centred on the origin. Setup shrinks that square by the world
 * half-extents the camera sees at the depth of boundsPlane. The edge of the view, not its centre,
 * therefore stops at the area edge. Setup reruns whenever the screen size changes. Update clamps
 * the player's position and moves the camera there, keeping its height.
 */
using UnityEngine;

public class MechlockCamera : MonoBehaviour {
    public Mechlock mechlock;
    protected Rect bounds;
    protected float resw, resh;
    public float gameAreaSize = 300;
    
    public Transform boundsPlane;
    
    private void Start() {
        Setup();
    }

    private void Setup() {
        resw = Screen.width;
        resh = Screen.height;
        
        bounds = new Rect(-gameAreaSize * .5f, -gameAreaSize * .5f, gameAreaSize, gameAreaSize);
        // Centring first makes the projected corner's x and z equal the view's half-width and
        // half-depth.
        transform.position = new Vector3(0, transform.position.y, 0);
        Vector3 corner = camera.ScreenToWorldPoint(
            new Vector3(camera.pixelWidth, camera.pixelHeight, 
                        transform.position.y - boundsPlane.transform.position.y));
        float dx = corner.x;
        float dz = corner.z;
        
        // For example, with area 300 and dx 100: x becomes -50 and width 100, so the camera stays
        // in [-50, 50]. If dx were 200, x clamps to 0 and width to 0, pinning the camera at the
        // centre.
        bounds.x = Mathf.Min(0, bounds.x + dx);
        bounds.width = Mathf.Max(0, bounds.width - dx*2);
        bounds.y = Mathf.Min(0, bounds.y + dz);
        bounds.height = Mathf.Max(0, bounds.height - dz*2);
    }
    
    public Vector3 ClampToBounds(Vector3 v) {
        if (v.x < bounds.x) {
            v.x = bounds.x;
        }
        else if (v.x > bounds.xMax) {
            v.x = bounds.xMax;
        }
        if (v.z < bounds.y) {
            v.z = bounds.y;
        }
        else if (v.z > bounds.yMax) {
            v.z = bounds.yMax;
        }
        return v;
    }
    
    private void Update() {
        if (resw != Screen.width || resh != Screen.height) {
            Setup();
        }
        
        Vector3 p = ClampToBounds(mechlock.player.transform.position);
        transform.position = new Vector3(p.x, transform.position.y, p.z);
    }
}
