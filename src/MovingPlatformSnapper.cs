/*
 * In the editor, draws a half-transparent red sphere and a one-unit red line along the forward
 * axis when this object is selected.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MovingPlatformSnapper : MonoBehaviour
{
	void OnDrawGizmosSelected ()
	{
		Gizmos.color = new Color (1.0f, 0.0f, 0.0f, 0.5f);
		Gizmos.DrawSphere (transform.position, 0.3f);
		Gizmos.color = new Color (1.0f, 0.0f, 0.0f, 1.0f);
		Gizmos.DrawLine (transform.position, transform.position + transform.forward);
	}
}
