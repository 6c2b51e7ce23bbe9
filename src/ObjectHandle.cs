/*
 * Ties a target's position and rotation to this object every frame, in the editor and in play. On
 * the first such frame it also gives this object a renderer that shows the target's materials, so
 * the handle itself is visible and selectable.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ObjectHandle : MonoBehaviour {
    public Transform target;

    void Update() {
        if (target != null) {
            // After AddComponent the renderer is non-null, so material collection happens once.
            // Materials are de-duplicated by reference and kept in the order the child renderers
            // yield them.
            if (renderer == null) {
                gameObject.AddComponent<MeshRenderer>();

                List<Material> materials = new List<Material>();
                Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in renderers) {
                    foreach (Material m in r.sharedMaterials) {
                        if (!materials.Contains(m)) {
                            materials.Add(m);
                        }
                    }
                }
                renderer.sharedMaterials = materials.ToArray();
            }

            // Scale is not copied; only the pose follows the handle.
            target.position = transform.position;
            target.rotation = transform.rotation;
        }
    }
}
