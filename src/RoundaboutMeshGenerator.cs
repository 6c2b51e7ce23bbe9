/*
 * Builds a roundabout mesh on a RoadMesh. For each pair of neighbouring exits in angular order, it
 * adds an S-bend from the exit to the ring, an arc along a circle of radius size minus meshWidth,
 * and an S-bend out to the next exit, all joined as semi strips. GenerateNodeMesh sets the radius
 * and the debug list before building.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoundaboutMeshGenerator : RoadMeshGenerator{
	
	
	List<Bezier> 	_debug;
	RoadMesh 			target;
	float 			radius;
	
	
	public RoundaboutMeshGenerator(RoadMesh tgt){
		target = tgt;
	}
	
	/// <summary>
	/// Throws until GenerateNodeMesh has created the list.
	/// </summary>
	public Bezier[] debugData{
		get{
			return _debug.ToArray();
		}
	}
	
	/// <summary>
	/// ctrl is the mitered normal: its dot product with n1 and with n2 is 1, so the strip keeps its
	/// width across the corner. Texture advances by path length, and startTex is moved to the end
	/// for the next piece.
	/// </summary>
	int SemiSplit(Vector3 control, Vector3 start, Vector3 end, ref float startTex, bool getEndIndex){
		
		float texEnd = startTex + ((control - start).magnitude + (end - control).magnitude) * target.texturePerMeter;
		Vector3 ignore;
		
		Vector3 n1 = Vector3.Cross(Vector3.up, control -  start).normalized;
		Vector3 n2 = Vector3.Cross(Vector3.up, end - control).normalized;		
		Vector3 ctrl = (n1 + n2) / (1.0f + Vector3.Dot(n1, n2));
		
		int index1 = target.AddSemiStrip(start, n1, out ignore, startTex);
		int index2 = target.AddSemiStrip(control, ctrl, out ignore, (texEnd + startTex) / 2.0f);
		int index3 = target.AddSemiStrip(end, n2, out ignore, texEnd);										
		
		target.ConnectSemi(index1, index2);
		target.ConnectSemi(index2, index3);
		
		startTex = texEnd;
		
		return (getEndIndex) ? index3 : index1;
	}
	
	/// <summary>
	/// Adds segs strips along the arc, each joined to the previous one starting from sidx, and
	/// returns the last index. step = 1 / (segs - 1), so segs 7 samples at 0, 1/6 and so on up to
	/// 1. Normals point toward the center.
	/// </summary>
	int SemiCircle(Vector3 control, Vector3 from, Vector3 to, ref float startTex, int sidx, int segs){
		
		from = control + (from - control).normalized * radius;
		to = control + (to - control).normalized * radius;
		
		Vector3 mid = (from + ((to - from) / 2.0f));
		
		mid = control + (mid - control).normalized * radius;
				
		float step = 1.0f / (segs - 1);
		
		float progress = 0.0f;
		float initTex;
		
		Vector3 ignore;		
		
		float texIncrement = ((from - control) - Vector3.Slerp(from - control, to - control, step)).magnitude * target.texturePerMeter;
	
		startTex = startTex + (texIncrement * 5.0f);
		
		for(int i = 0; i < segs; i++){				
			initTex = startTex;			
			
			Vector3 fromDir = to - control;
			Vector3 toDir = from - control;
						
			Vector3 dir = Vector3.Slerp(toDir,fromDir, progress);			
			Vector3 normal = -dir.normalized;				
								
			int newindex1 = target.AddSemiStrip(control + dir, normal, out ignore, initTex);
		
			
									
			target.ConnectSemi(sidx, newindex1);
					
			sidx = newindex1;
						
			initTex = initTex + texIncrement;
									
			startTex = initTex;
						
			progress+= step;						
			
		}
		
		return sidx;
		
	}
	
	void Round(RoadNode node){		
				
		Vector3 control = node.transform.position;
		
		

		foreach(Hashtable nd in node.neighbourData){
			
			Vector3 endPoint = (Vector3)nd["ConnectionPoint"];					
			float texStart;
			
			if(!nd.Contains("AltCoord")) {
				texStart = (float)nd["TexCoord"];
			}else{
				texStart = (float)nd["AltCoord"];
			}
			
			nd.Add("Index",target.AddVertexStrip(endPoint,
				Vector3.Cross(Vector3.up, endPoint - control).normalized ,
			 	texStart, 0.0f));
		}
		
		List<Vector3> osorted = node.GetDataList<Vector3>("ConnectionPoint");		
		osorted.Sort (new ConnectionOrdering(control));
		
		for(int i = 0; i < osorted.Count; i++){
			
			float texStart = 0.0f;			
			
			int next = (i + 1) % osorted.Count;		
			
			// intoControl and offset both have length meshWidth. The entry uses +offset and the
			// exit uses -offset, so the ring is joined on opposite sides of each road.
			Vector3 intoControl = (control - osorted[i]).normalized * target.meshWidth;
			Vector3 offset = Vector3.Cross(intoControl.normalized, Vector3.up) * target.meshWidth;			
			
			Vector3 preCircleStart = Utils.GetSphereIntersection(control, radius, osorted[i] + offset, intoControl);		
						
			int prevIndex = SemiSplit(osorted[i] + intoControl, osorted[i] , preCircleStart ,ref texStart, true);
				
			Vector3 intoControlNext = (control - osorted[next]).normalized * target.meshWidth;
		
			Vector3 offsetNext = -Vector3.Cross(intoControlNext.normalized, Vector3.up) * target.meshWidth;	
			
			Vector3 postCircleStop = Utils.GetSphereIntersection(control, radius, osorted[next] + offsetNext, intoControlNext);
				
			prevIndex = this.SemiCircle(control, preCircleStart, postCircleStop, ref texStart, prevIndex,node.segments);	
		
			int endIndex = SemiSplit(osorted[next] + intoControlNext, postCircleStop, osorted[next],ref texStart, false);
			
			target.ConnectSemi(prevIndex, endIndex);	
		
		}
	}
	
	public void GenerateNodeMesh(RoadNode node){
		
		_debug = new List<Bezier>();
		
		radius = node.size - target.meshWidth;
		
		Round(node);			
	}
	
}
