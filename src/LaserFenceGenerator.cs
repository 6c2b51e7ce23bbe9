/*
 * Builds an animated laser fence between two transforms. Each child of source is paired with a
 * same-named child of destination, and each pair gets a LineRenderer. Its inner vertices are
 * jittered every frame, and all lines share a scrolling texture offset. One frame after
 * initialization a BoxCollider object is created spanning the gap, and a DeadlyLaserFence or
 * BlockingLaserFence is attached to it. Activation requests are forwarded to that script, waiting
 * until it exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs a source node, its destination node, and the line drawn between them.
/// </summary>
internal class RayMatch
{
	public Transform src;
	public Transform dst;
	public LineRenderer ren;
	
	public RayMatch(Transform s, Transform d, LineRenderer r)
	{
		src = s;
		dst = d;
		ren = r;
	}
}

public class LaserFenceGenerator : ActivatedObject
{
	public enum LaserType
	{
		deadly,
		blocking,
	}

	// definition
	public LaserType					type = LaserType.deadly;
	public Material						deadlyMat;
	public Material						blockingMat;
	public Transform					source;
	public Transform					destination;
	public int							animatedPointCount = 3;
	public Vector3						colliderMultiplier = Vector3.one;
	public Vector3						colliderCenter = Vector3.zero;
	public float						texturePerMeter = 0.2f;
	public float						laserSpeed = 1;
	public float						deviation = 0.4f;
	public float						damageModifier = 1f;
	public float						soundVolume = 1f;

	public float						firingDuration = 2;
	public float						idleDuration = 3;
	public float						startOffset = 0;
	public float						fadeTime = 0.2f;
	public GameObject					smokePrefab;

	public string						fireSoundName = "laserfencecrackle";
	private ManagedClip					fireSound;
	private AudioSource					fireSoundSource;

	
	List<RayMatch>						matches;
	List<Renderer>						renderers;
	float								curOffset;
	BoxCollider							laserCollider;
	LaserFence							script;
	
	// Use this for initialization
	protected override void Initialize()
	{
		renderers = new List<Renderer>();
		// Every same-named pair across the two node sets gets its own line, so duplicate names
		// produce multiple lines.
		matches = new List<RayMatch>();
				
		// link nodes from source to destination
		foreach(Transform s in source)
			foreach(Transform d in destination)
				if (d.name == s.name)
					matches.Add(new RayMatch(s, d, CreateLine(type == LaserType.deadly ? deadlyMat : blockingMat)));
		
		
		// random offset for animation
		curOffset = UnityEngine.Random.value;

		StartCoroutine("CreateCollider");
	}
	
	// create line (point array)

	LineRenderer CreateLine(Material m)
	{
		// line node tracker
		GameObject lineGameObject = new GameObject("LaserLine");
		lineGameObject.transform.parent = transform;

		// line renderer
		LineRenderer lineRenderer = lineGameObject.AddComponent<LineRenderer>();
		renderers.Add(lineRenderer);
		// Two vertices for the endpoints plus the jittered inner points.
		lineRenderer.SetVertexCount(2+animatedPointCount);

		// material
		lineRenderer.material = m;
		// Texture repeats scale with the source-to-destination distance. Ten meters at 0.2 per
		// meter gives 2 repeats.
		lineRenderer.material.mainTextureScale = new Vector2(Vector3.Distance(destination.position, source.position) * texturePerMeter, 1);
		
		return lineRenderer;
	}
	
	IEnumerator CreateCollider()
	{
		// Waiting one frame defers building the collider past Awake. Set polls until script is
		// assigned, which covers activations issued from Awake.
		yield return null;
		
		// mesh sizes
		Bounds side = source.GetComponentInChildren<MeshFilter>().sharedMesh.bounds;
		
		// create collider
		GameObject colliderObj = new GameObject("LaserCollider");
		
		// set parent
		colliderObj.transform.parent = transform;
		
		// add component
		laserCollider = colliderObj.AddComponent<BoxCollider>();

		// determine collider position
		Vector3 look = Vector3.Cross((destination.position - source.position).normalized, Vector3.up);
		// The cross product with world up gives a horizontal facing, so for a level fence the
		// collider's local X runs along the line. That is why size.x takes the source-destination
		// distance.
		look.y = 0;

		// position collider object

		colliderObj.transform.position = (destination.position + source.position)/2;
		colliderObj.transform.forward = look;


		// size it
		laserCollider.center = new Vector3(0, side.center.y, side.center.z) + colliderCenter;
		// Height and depth come from the bounds of the first mesh found under source, each scaled
		// by colliderMultiplier.
		laserCollider.size = new Vector3(
			(destination.position - source.position).magnitude * colliderMultiplier.x,
			side.size.y * colliderMultiplier.y,
			side.size.z * colliderMultiplier.z);
		laserCollider.gameObject.layer = gameObject.layer;
		
		
		
		// rest of object see LaserFence.cs
		
		if (type == LaserType.deadly)
		{
			script = colliderObj.AddComponent<DeadlyLaserFence>();
			
			((DeadlyLaserFence)script).startOffset = startOffset;
			((DeadlyLaserFence)script).firingDuration = firingDuration;
			((DeadlyLaserFence)script).idleDuration = idleDuration;

			((DeadlyLaserFence)script).smokePrefab = smokePrefab;
			((DeadlyLaserFence)script).damageModifier = damageModifier;
		}
		else
		{
			script = colliderObj.AddComponent<BlockingLaserFence>();
		}
		
		script.fadeTime = fadeTime;
		
		script.Initialize(renderers);
	}
	
	
	// randomness
	
	void AnimatePoints(RayMatch m)
	{
		// Endpoints stay on the nodes. Inner point i sits at fraction i/(count+1) along the line
		// plus a random offset up to deviation: with 3 points, that is 0.25, 0.5 and 0.75.
		Vector3 offset = m.dst.position - m.src.position;
		
		m.ren.SetPosition(0, m.src.position);
		m.ren.SetPosition(animatedPointCount+1, m.dst.position);
		
		for(int i=1; i<=animatedPointCount; i++)
		{
			float interp = (float)i / (float)(animatedPointCount+1);
			Vector3 newPos = m.src.position + offset * interp;
			newPos += UnityEngine.Random.onUnitSphere * deviation;
			m.ren.SetPosition(i, newPos);
		}
	}
	
	/// <summary>
	/// Each call runs as its own coroutine. Requests made before the collider script exists are
	/// applied, in start order, once it appears.
	/// </summary>
	IEnumerator Set(bool on)
	{
		while (script == null) yield return null;
		if (on) script.OnActivate();
		else script.OnDeactivate();
	}
	
	protected override void OnActivate()
	{
		StartCoroutine("Set", true);
	}
	
	protected override void OnDeactivate()
	{
		StartCoroutine("Set", false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (matches == null) return;
		
		foreach(RayMatch m in matches)
		{
			if (animatedPointCount > 0)
				AnimatePoints(m);
			
			m.ren.material.mainTextureOffset = new Vector2(curOffset, 0);
		}
		// One offset is shared by all lines, so they scroll in step from the same random start.
		curOffset += laserSpeed * Time.deltaTime;
	}
}
