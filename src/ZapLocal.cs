/*
 * Draws flickering lightning lines over a target mesh's bounding box. Start shrinks the mesh
 * bounds, sizes every child LineRenderer to verticesPerLine points and starts Animate. Animate
 * loops forever: MakeLine builds a fresh random line per renderer, the points are jittered for
 * jitterTime seconds, and ApplyArrays pushes the shared vertices array to the renderers each
 * frame. Fade tints all lines toward transparent over a duration, then destroys the object.
 * Activate and Deactivate only toggle visibility; the animation keeps running.
 */
using UnityEngine;
using System.Collections;

public class ZapLocal : MonoBehaviour {
    public Transform target;
    public float shrink = .2f;
    public float deviation = .15f;
    public int verticesPerLine;
    public float jitterTime = .1f;
    
    private Bounds bbx;
    private LineRenderer[] lines;
    private Vector3[,] vertices;
    
    private void Start() {
        // Bounds are in the mesh's local space; scaling size keeps the centre, and points go to
        // world space later through TransformPoint.
        bbx = target.GetComponent<MeshFilter>().sharedMesh.bounds;
        bbx.size *= shrink;
        lines = GetComponentsInChildren<LineRenderer>();
        // vertices[i, j] is point j of line i; verticesPerLine must be at least 2 because MakeLine
        // writes both ends.
        vertices = new Vector3[lines.Length, verticesPerLine];
        
        for (int i = 0; i < lines.Length; i++) {
            lines[i].SetVertexCount(verticesPerLine);
        }
        
        StartCoroutine(Animate());
    }
    
    private Vector3 Transform(Vector3 v) {
        return target.TransformPoint(v);
    }
    
    public void Activate() {
        foreach (LineRenderer l in lines) {
            l.enabled = true;
        }
    }
    
    public void Deactivate() {
        foreach (LineRenderer l in lines) {
            l.enabled = false;
        }
    }
    
    private void MakeLine() {
        for (int i = 0; i < lines.Length; i++) {
            // pick two points on the box
            Vector3 v1 = Utils.RandomVectorOnBox(bbx);
            Vector3 v2 = Utils.RandomVectorOnBox(bbx);
        
            // lerp between the vertices to form a line,
            // and mess it up
            Vector3 u = v2 - v1;
            Vector3 u1;
            float dist = Vector3.Distance(v1, v2);
            vertices[i, 0] = target.TransformPoint(v1);
            vertices[i, verticesPerLine - 1] = target.TransformPoint(v2);
            for (int j = 1; j < verticesPerLine - 1; j++) {
                // Dividing by verticesPerLine rather than one less places interior points short of
                // the end. For example, with 5 vertices they sit at 0.2, 0.4 and 0.6 of the way,
                // and the last point is v2 itself.
                float a = ((float) j) / ((float) verticesPerLine);
                u1 = v1 + u * a;
                // The random offset scales with line length, here 15 percent of dist, so short and
                // long arcs wobble alike.
                u1 += Random.onUnitSphere * dist * deviation;
                vertices[i, j] = target.TransformPoint(u1);
            }
        }
    }
    
    private void ApplyArrays() {
        for (int i = 0; i < lines.Length; i++) {
            for (int j = 0; j < verticesPerLine; j++) {
                lines[i].SetPosition(j, vertices[i, j]);
            }
        }
    }
    
    private void Jitter() {
        for (int i = 0; i < lines.Length; i++) {
            for (int j = 0; j < verticesPerLine; j++) {
                // Offsets of 1 percent of the box diagonal are added to world positions and
                // accumulate each frame until MakeLine replaces the line.
                vertices[i, j] += Random.onUnitSphere * bbx.size.magnitude * 0.01f;
            }
        }
    }
    
    /// <summary>
    /// Returns the Coroutine so a caller can yield on it until the object is destroyed.
    /// </summary>
    public Coroutine Fade(float time) {
        return StartCoroutine(FadeImpl(time));
    }
    
    private IEnumerator FadeImpl(float duration) {
        float startTime = Time.time;
        // The start tint is read from the first line only, so at least one LineRenderer child must
        // exist.
        Color start = lines[0].material.GetColor("_TintColor");
        Color end = new Color(0, 0, 0, 0);
        while (Time.time - startTime < duration) {
           foreach (LineRenderer l in lines) {
              l.material.SetColor("_TintColor", Color.Lerp(start, end, (Time.time - startTime) 
                                                           / duration));
            }
            yield return null;
        }
        
        Utils.SafeDestroy(gameObject);
    }
    
    private IEnumerator Animate() {
        while (true) {
            MakeLine();
            ApplyArrays();
            // Yields once so each new line shows for a frame before jittering begins.
            yield return null;
            float startTime = Time.time;
            while (Time.time - startTime < jitterTime) {
                Jitter();
                ApplyArrays();
                yield return null;
            }
        }
    }
}
