/*
 * On a Die message, picks a prefab from the odds list and spawns it at the object plus dropOffset.
 * The drop then hops: it rises at jumpSpeed, slows under gravity and lands at the ground height
 * found by a downward raycast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIDropObjectOnDeath : MonoBehaviour
{
    public LayerMask ignore;
    public OddsList possibleObjects;
    
    public Vector3 dropOffset = Vector3.up;
    public float jumpSpeed = 12.0f;
    public float gravity = 40.0f;
    
    void Die()
    {
        GameObject drop = possibleObjects.GetItem<GameObject>();
        if(drop != null) {
            drop = (GameObject) Instantiate(drop, transform.position + dropOffset, Quaternion.identity);
            StartCoroutine(Animate(drop.transform));
        }
    }

	IEnumerator Animate(Transform t) {
        // This fallback floor lies 100 units below the spawn point and is used when the raycast
        // hits nothing.
        float y = t.position.y - 100;
        
        RaycastHit hit;
        // The ray starts one unit above the drop, reaches 100 units and skips the layers in
        // ignore. The landing height keeps dropOffset.y above the hit.
        if(Physics.Raycast(t.position + Vector3.up, -Vector3.up, out hit, 100, ~ignore.value)) {
            y = hit.point.y + dropOffset.y;
        }
        
        float upwardSpeed = jumpSpeed;
		// The loop ends if the drop is destroyed in flight. With jumpSpeed 12 and gravity 40, the
		// drop peaks after 0.3 s at about 1.8 units up.
		while(t) {
            upwardSpeed -= gravity * Time.deltaTime;
            t.position += Vector3.up * upwardSpeed * Time.deltaTime;
            
            if(t.position.y < y) {
                t.position = new Vector3(t.position.x, y, t.position.z);
                yield break;
            }
            yield return null;
		}
	}
}
