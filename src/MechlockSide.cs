/*
 * Draws a yellow wire box in the editor, centred on this object, sized to the bounds of the first
 * renderer on it or its children.
 */
using UnityEngine;

public class MechlockSide : MonoBehaviour {
    private void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(gameObject.transform.position, 
                            gameObject.GetComponentInChildren<Renderer>().bounds.size);
    }
}
