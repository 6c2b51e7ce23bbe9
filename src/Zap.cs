/*
 * Draws a crackling zap over a target mesh. At Start it plays a sound, attaches itself to the
 * target, shrinks the mesh bounds and sizes every child line renderer. Animate then loops without
 * end: it draws new random lines between points on the box, shows them for a frame, jitters them
 * for jitterTime and starts again. Fade lerps the tint to transparent and then destroys the
 * object.
 */
using UnityEngine;
using System.Collections;

public class Zap : MonoBehaviour {
	public GameObject target;
	public int verticesPerLine;
	public float   shrink = 0.2f;
	public float deviation = 0.15f;
	public float jitterTime = 0.1f;
	public string zapSound = "enemycapturewarp";
	
	private Bounds bbx;
	private LineRenderer[] lines;
	private Vector3[,] vertices;
	private ManagedClip _zapSound;

	void Start () {
		_zapSound = ManagedAudio.GetClip(zapSound);
		_zapSound.PlayOnce(transform.position);
		
		bbx = target.GetComponent<MeshFilter>().sharedMesh.bounds;
		// With shrink 0.2, a mesh 10 units across gives a box 2 units across, so the lines stay
		// near the centre.
		bbx.size *= shrink;
		transform.parent   = target.transform;
		transform.position = target.transform.position;
		transform.rotation = target.transform.rotation;
		
		lines = GetComponentsInChildren<LineRenderer>();
		// There is one row of vertices per line renderer. MakeLine writes index verticesPerLine -
		// 1, so a count of 0 would be out of range.
		vertices = new Vector3[lines.Length,verticesPerLine];
		
		for(int i = 0; i < lines.Length; i++) {
			lines[i].SetVertexCount(verticesPerLine);
		}
		StartCoroutine(Animate());
	}
	
	void MakeLine() {
		for(int i = 0; i < lines.Length; i++) {
			Vector3 start = Utils.RandomVectorOnBox(bbx);
			Vector3 end   = Utils.RandomVectorOnBox(bbx);
			
			vertices[i,0] = start;
			vertices[i,verticesPerLine-1] = end;
			
			Vector3 direction = end - start;
			float   distance  = Vector3.Distance(start,end);
			
			for(int j = 1; j < verticesPerLine-1; j++) {
				// With 5 vertices, the inner points sit at fractions 0.2, 0.4 and 0.6 of the way,
				// followed by the end point.
				float frac = (float)j / (float)verticesPerLine;
				Vector3 pos = start + direction * frac;	
				
				// add some variation
				pos += Random.onUnitSphere * distance * deviation;
				vertices[i,j] = pos;
			}
		}
	}

	void ApplyArrays() {
		for(int i = 0; i < lines.Length; i++) {
			for(int j = 0; j < verticesPerLine; j++) {
				lines[i].SetPosition(j,vertices[i,j]);
			}
		}
	}

	void Jitter() {
		for(int i = 0; i < lines.Length; i++) {
			for(int j = 0; j < verticesPerLine; j++) {
					// Each frame adds a step of 1% of the box diagonal, so the points drift
					// further the longer a line is held.
					vertices[i,j] += Random.onUnitSphere * bbx.size.magnitude * 0.01f; 
				}
			}
	}
	
	public Coroutine Fade(float time) {
		return StartCoroutine(FadeImpl(time));
	}
	
	IEnumerator FadeImpl(float duration) {
		float startTime = Time.time;
		// The starting tint is read from the first line only and applied to all of them, so this
		// needs at least one line renderer.
		Color start = lines[0].material.GetColor("_TintColor");
		Color end = new Color(0,0,0,0);
		while(Time.time - startTime < duration) {
			foreach(LineRenderer l in lines) {
				l.material.SetColor("_TintColor", Color.Lerp(start, end, (Time.time - startTime) / duration));
			}
			yield return null;
		}
		Utils.SafeDestroy(this.gameObject);
		yield break;
	}
	
	IEnumerator Animate() {
		while(true) {
			MakeLine();
			ApplyArrays();
			// Fresh lines are shown for one frame before the jitter starts.
			yield return null;
			float startTime = Time.time;
			while(Time.time - startTime < jitterTime) {
				Jitter();
				ApplyArrays();
				yield return null;
			}
		}
	}
}
