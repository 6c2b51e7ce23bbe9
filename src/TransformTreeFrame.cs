/*
 * Snapshots a transform hierarchy's pose at one moment and later replays a snapshot onto a
 * ragdoll. Rigidbody velocities are derived from the movement between two snapshots. Nodes store
 * world position and rotation but local scale. Matching between snapshot and ragdoll is by child
 * name, one level at a time.
 */
using UnityEngine;
using System.Collections.Generic;


public class TransformTreeNode {

    public Vector3 position;
    public Vector3 scale;
    public Quaternion rotation;
    public List<TransformTreeNode> children;
    public string name;

    public TransformTreeNode(Transform t)
    {
        name = t.name;
        children = new List<TransformTreeNode>();
        position = t.position;
        rotation = t.rotation;
        scale = t.localScale;
        foreach (Transform c in t)
        {
            children.Add(new TransformTreeNode(c));
        }
    }
    
    /// <summary>
    /// Searches direct children only and returns the first name match, or null.
    /// </summary>
    public TransformTreeNode Find (string name) {
        foreach (TransformTreeNode t in children) {
            if (name == t.name)
                return t;
        }
        return null;
    }

}

public class TransformTreeFrame {

    private TransformTreeNode rootNode;
    private float time;
    
    public TransformTreeFrame (Transform root) {
        // Capture time, later subtracted between two frames to give the time step.
        time = Time.time;
        rootNode = new TransformTreeNode(root);
    }

    public static void CopyNodes(TransformTreeNode previous, TransformTreeNode current, Transform to, float dT, float modifier)
    {
        foreach (TransformTreeNode t in current.children)
        {
            TransformTreeNode prevCorrespond = previous.Find(t.name);
            Transform corresponder = to.Find(t.name);
            if (corresponder == null)
                continue;

            corresponder.position = t.position;
            corresponder.rotation = t.rotation;

            Rigidbody rg = corresponder.rigidbody;
            if (rg != null)
            {
                // Velocity is displacement over time, scaled: with a move of 0.1 between frames
                // 0.05 seconds apart and modifier 1, the speed is 2 units per second.
                rg.velocity = modifier * (t.position - prevCorrespond.position) / dT;
                Debug.DrawLine(t.position, prevCorrespond.position, Color.red);
            }
            CopyNodes(prevCorrespond, t, corresponder, dT, modifier);
        }
    }



    /// <summary>
    /// Sets the ragdoll root to the current pose, then walks the children with dT taken as the gap
    /// between the two capture times.
    /// </summary>
    public static void ApplyTransformTreesToTransform (TransformTreeFrame previous, TransformTreeFrame current, Transform ragdoll, float modifier) {
        ragdoll.position = current.rootNode.position;
        ragdoll.rotation = current.rootNode.rotation;
        
        CopyNodes (previous.rootNode, current.rootNode, ragdoll, current.time - previous.time, modifier);
    }
}
