using UnityEngine;

// Make the texture on this material scroll continuously to simulate
// moving
public class HyperSpaceScroller : MonoBehaviour 
{
    public float speed = 0.1f;
    Material mat;

	// Get the material
	void Start ()
    {
        mat = this.renderer.material;
	}
	
    // optional
    public void SetSpeed(float speed)
    {
        this.speed = speed;
    }

    // offset the texture
	void Update ()
    {
        mat.mainTextureOffset += new Vector2(0, -speed * Time.deltaTime);
	}

}
