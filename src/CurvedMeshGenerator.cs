/*
 * Builds road geometry into a RoadMesh for one RoadNode. A node with one or two neighbours gets a
 * Bezier strip from its first connection point to the second, or back to the node itself for an
 * endpoint. A node with more than two gets a junction: a vertex strip at each connection,
 * semi-curves between connection points sorted around the node, and a triangulated hull made from
 * the curves' inner points. Each neighbour's Hashtable gets an "Index" entry holding the strip
 * index created there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurvedMeshGenerator : RoadMeshGenerator {
	
	private RoadMesh target;
	
	public CurvedMeshGenerator (RoadMesh tgt) {
		target = tgt;
	}
	
	public Bezier[] debugData {
		get { return null; }
	}
	
	void Curve (RoadNode node) {
		bool endpoint = node.neighbourData.Count == 1;
		
		Vector3 pos = node.transform.position;
		// "AltCoord" overrides "TexCoord" when both exist, because it is read second.
		Vector3 conn = (Vector3)node.neighbourData[0]["ConnectionPoint"];
		float tc0 = 0.0f;
		
		if (node.neighbourData[0].Contains("TexCoord"))
			tc0 = (float)node.neighbourData[0]["TexCoord"];
		if (node.neighbourData[0].Contains("AltCoord"))
			tc0 = (float)node.neighbourData[0]["AltCoord"];
		
		Vector3 conn2;
		float tc1 = 0.0f;
		if (!endpoint) {
			conn2 = (Vector3)node.neighbourData[1]["ConnectionPoint"];
			if (node.neighbourData[1].Contains("TexCoord"))
				tc1 = (float)node.neighbourData[1]["TexCoord"];
			if (node.neighbourData[1].Contains("AltCoord"))
				tc1 = (float)node.neighbourData[1]["AltCoord"];
		}
		else {
			conn2 = pos;
			// An endpoint extends the coordinate by the distance scaled by texturePerMeter: 4
			// units at 0.5 per meter give tc0 + 2.
			tc1 = tc0 + ((conn - pos).magnitude * target.texturePerMeter);
		}
		
		float segSize = 1.0f/node.segments;
		float curPos = 0.0f;
		
		// Both inner control points are pulled toward the node by sharpness: 0 gives a straight
		// line between the connection points, 1 puts both controls on the node.
		Bezier curveData = new Bezier(conn, conn + (pos-conn) * node.sharpness, conn2 + (pos-conn2) * node.sharpness, conn2);
		// Up crossed with the tangent gives a horizontal vector across the road at that point.
		int tri = target.AddVertexStrip (curveData.Evaluate(0.0f), Vector3.Cross(Vector3.up, curveData.Derivative(0.0f)).normalized, tc0, node.tiltIn);
		node.neighbourData[0].Add("Index", tri);
		
		for (int i = 0; i < node.segments; i++) {
			curPos += segSize;
			Vector3 curV = curveData.Evaluate(curPos);
			Vector3 curD = curveData.Derivative(curPos);
			Vector3 curR = Vector3.Cross(Vector3.up, curD).normalized;
			// The texture coordinate and tilt use the fraction (i+1)/segments, so with 4 segments
			// the last step reaches exactly tc1 and tiltOut.
			tri = target.AddQuadStrip (tri, curV, curR, Mathf.Lerp(tc0, tc1, (i+1)/(float)node.segments), Mathf.Lerp(node.tiltIn, node.tiltOut, (i+1)/(float)node.segments));
		}
		
		if (!endpoint)
			node.neighbourData[1].Add("Index", tri);

	}
	
	/// <summary>
	/// Traces one edge curve of a junction with semi strips linked by ConnectSemi. The texture
	/// coordinate starts at 0 and grows by each chord length times texturePerMeter. Each strip's
	/// inner point is appended, so n segments add n+1 points.
	/// </summary>
	void SemiCurve(Vector3 control, Vector3 start, Vector3 end, List<Vector3> inners, int segments, float sharpness) {
		
		float segSize = 1.0f/segments;
		float curPos = 0.0f;
		
		Bezier curveData = new Bezier(start, start + (control-start) * sharpness, end + (control-end) * sharpness, end);
		float curTexC = 0.0f;
		
		Vector3 inner;
		Vector3 outerPos = curveData.Evaluate(0.0f);
		int tri = target.AddSemiStrip(outerPos, Vector3.Cross(Vector3.up, curveData.Derivative(0.0f)).normalized, out inner, curTexC);
		
		inners.Add (inner);
		
		for (int i = 0; i < segments; i++) {
			curPos += segSize;
			Vector3 curV = curveData.Evaluate(curPos);
			curTexC += (curV - outerPos).magnitude * target.texturePerMeter;
			outerPos = curV;
			Vector3 curD = curveData.Derivative(curPos);
			Vector3 curR = Vector3.Cross(Vector3.up, curD).normalized;
			
			int newTri = target.AddSemiStrip(outerPos, curR, out inner, curTexC);
			inners.Add(inner);
			
			target.ConnectSemi(tri, newTri);
			tri = newTri;
		}
	}
	
	/// <summary>
	/// Appends b to a when a's last point equals either end of b, dropping the shared point; b is
	/// reversed in place if its last point matches. Unity's Vector3 == compares approximately, not
	/// bit for bit.
	/// </summary>
	bool TryAdd (List<Vector3> a, List<Vector3> b) {
		Vector3 conA = a[a.Count-1];
		Vector3 conBf = b[b.Count-1];
		Vector3 conBl = b[0];
		
		if (conA == conBl) {
			a.RemoveAt(a.Count-1);
			a.AddRange(b);
			return true;
		}
		else if (conA == conBf) {
			a.RemoveAt(a.Count-1);
			b.Reverse();
			a.AddRange(b);
			return true;
		}
		
		return false; 
	}
	
	void Split (RoadNode node) {
		// Generate junction mesh
		// STAGE 1
		// create default mesh
		
		Vector3 pos = node.transform.position;
		foreach (Hashtable d in node.neighbourData) {
			Vector3 conn = (Vector3)d["ConnectionPoint"];
			
			float texC;
			
			// A missing "TexCoord" is allowed only when "AltCoord" is present; a connection with
			// neither throws.
			if (!d.Contains("AltCoord")) {
				if (!d.Contains("TexCoord"))
					throw new System.Exception("no texcoord in node: "+node.name+" to "+((RoadNode)d["Node"]).name);
				
				texC = (float)d["TexCoord"];
			}
			
			else
				texC = (float)d["AltCoord"];
			
			d.Add("Index", target.AddVertexStrip(conn, Vector3.Cross(Vector3.up, conn-pos).normalized, texC, 0.0f));
		}
		
		// STAGE 2
		// curve between consecutive connection points
		List<List<Vector3>> innerConnectors = new List<List<Vector3>>();
		
		List<Vector3> unordered = node.GetDataList<Vector3>("ConnectionPoint");
		
		unordered.Sort(new ConnectionOrdering(pos));
		
		for (int i = 0; i < unordered.Count; i++) {
			innerConnectors.Add (new List<Vector3>());
			// The modulo wraps the last point back to the first, so 3 connections give the curves
			// 0-1, 1-2 and 2-0.
			SemiCurve(pos, unordered[i], unordered[(i+1)%unordered.Count], innerConnectors[innerConnectors.Count-1], node.segments, node.sharpness);
		}
		
		// STAGE 3
		// merge all semicurve pieces into the hull
		List<Vector3> hull = new List<Vector3>(innerConnectors[0]);
		innerConnectors.RemoveAt(0);
		
		int ix = 0;
		// The index resets to 0 after each join because the new end of the hull may match a piece
		// already passed; the loop stops when no remaining piece fits.
		while (innerConnectors.Count>0 && ix < innerConnectors.Count) {
		
			if (TryAdd(hull, innerConnectors[ix])) {
				innerConnectors.RemoveAt(ix);
				ix = 0;
			}
			else
				ix++;
		}
		
		// Once every piece is joined, the chain ends back on its first point, so that repeated
		// last entry is dropped.
		hull.RemoveAt(hull.Count-1);
		
		hull.Reverse();
		
		target.AddTriangulatedHull(hull);
	}
	
	/// <summary>
	/// More than two neighbours make a junction, one or two a curve, and none adds nothing.
	/// </summary>
	public void GenerateNodeMesh (RoadNode node) {
		if (node.neighbourData.Count > 2) {
			Split(node);
		} else if (node.neighbourData.Count > 0) {
			Curve(node);
		}
	}
}
