/*
 * Acts as a dead state that explodes. Enter shows the renderers and freezes motion. It then spawns
 * the explosion prefab at the position plus explosionOffset, with the object's rotation, and
 * destroys the object in the same call.
 */
using UnityEngine;

public class AIExplode : MonoBehaviour, AIStateScript
{
    AIObject ai;
	public AIState implementsState {
		get {
			return AIState.dead;
		}
	}

	public Vector3 explosionOffset = Vector3.up * 1.5f;
	
	void Awake() {
        ai = GetComponent<AIObject>();
    }
    
	public GameObject explosionPrefab;
	ManagedClip snd_capture;
    public void Enter()
    {
        ai.eyes.isActive = false;
        foreach(Renderer r in ai.renderers)
            r.enabled = true;
        ai.motion.Freeze();
        
        GameObject.Instantiate(explosionPrefab, transform.position + explosionOffset, transform.rotation);

		Utils.SafeDestroy(gameObject);
    }
    
    public void Exit() {
    }
}
