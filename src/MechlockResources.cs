/*
 * Serves materials and textures by index through static methods, backed by the instance that Awake
 * registers. Out-of-range indices return null rather than throw. Callers need Awake to have run,
 * as Mechlock.Start does when it numbers the locks.
 */
using UnityEngine;

public class MechlockResources : MonoBehaviour {
    public Texture[] textures;
    public Material[] materials;
    protected static MechlockResources instance;
    
    public MechlockResources Instance {
        get {
            return instance;
        }
    }
    
    public static Material GetMaterial(int i) {
        if (i >= 0 && i < instance.materials.Length) {
            return instance.materials[i];
        }
        return null;
    }
    
    public static Texture GetTexture(int i) {
        if (i >= 0 && i < instance.textures.Length) {
            return instance.textures[i];
        }
        return null;
    }
    
    private void Awake() {
        instance = this;
    }
}
