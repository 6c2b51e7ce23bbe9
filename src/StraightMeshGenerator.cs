/*
 * Builds the mesh for a node with one or two exits as a single bent strip. A node with more exits
 * gets S-bends through its center between each pair of neighbouring exits. Strip indices at the
 * exits are stored under "Index" in the node's tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StraightMeshGenerator : RoadMeshGenerator{
	
	RoadMesh target;	
	
	public StraightMeshGenerator(RoadMesh tgt){
		target = tgt;
	}
	
	public Bezier[] debugData{
		get{
			return null;
		}
	}
	
	void Curve(RoadNode node){
		
		
		// A dead end uses the node position as its end. end - control is then zero and normalizes
		// to zero, so normalControl equals normal1.
		bool isGoingNowhere = node.neighbourData.Count == 1;

		
		Vector3 control = node.transform.position;

				
		Vector3 start = (Vector3)node.neighbourData[0]["ConnectionPoint"];
		Vector3 end;
		
		if(!isGoingNowhere){
			end = (Vector3)node.neighbourData[1]["ConnectionPoint"];			
		}else{
			end = control;
		}
		
		Vector3 normal1 = Vector3.Cross(Vector3.up, control - start).normalized;
		Vector3 normal2 = Vector3.Cross(Vector3.up, end - control).normalized;		
		Vector3 normalControl = (normal1 + normal2) / (1.0f + Vector3.Dot(normal1, normal2));
		
		int i1, i3, i2;
		float t1, t2, tend;
		
		/*
		 * 
		 * Need to handle the correct offsetting of the texture coord
		 * so that we get seamless looping textures.
		 * 
		 */
		
		if(target.GetTexCoord(node, 0, out t1, out tend)){
			// When GetTexCoord returns true, two strips share the point: the one at tend is stored
			// for the neighbour, and the one at t1 is used here.
			i1 = target.AddVertexStrip(start, normal1, tend, node.tiltIn);
			node.neighbourData[0].Add("Index", i1);
			i1 = target.AddVertexStrip(start, normal1, t1, node.tiltIn);
		}else{
			i1 = target.AddVertexStrip(start, normal1, t1, node.tiltIn);
			node.neighbourData[0].Add("Index", i1);
		}
		
		if(target.GetTexCoord(node, 1, out t2, out tend)){
			i3 = target.AddVertexStrip(end, normal2, tend, node.tiltIn);
			node.neighbourData[1].Add("Index", i3);
			i3 = target.AddVertexStrip(end, normal2, t2, node.tiltOut);
		}else{
			i3 = target.AddVertexStrip(end, normal2, t2, node.tiltOut);
			
			if(!isGoingNowhere){
				node.neighbourData[1].Add("Index", i3);
			}			
		}
		
		// The middle strip takes the mean texture coordinate and the mean tilt.
		i2 = target.AddVertexStrip(control, normalControl, (t2 + t1) / 2.0f, (node.tiltIn + node.tiltOut) / 2.0f);
		
		target.ConnectStripsFlipFree(i1,i2);
		target.ConnectStripsFlipFree(i2,i3);	
	}
	
	/*
	 * Do the crazy thing to build a scurve.
	 */
	void SemiSplit(Vector3 control, Vector3 start, Vector3 end){
		
		float startTex = 0.0f;
		float texEnd = ((control - start).magnitude + (end - control).magnitude) * target.texturePerMeter;
		
		Vector3 ignore;
		Vector3 n1 = Vector3.Cross(Vector3.up, control -  start).normalized;
		Vector3 n2 = Vector3.Cross(Vector3.up, end - control).normalized;		
		Vector3 ctrl = (n1 + n2) / (1.0f + Vector3.Dot(n1, n2));
		
		int index1 = target.AddSemiStrip(start, n1, out ignore, startTex);
		int index2 = target.AddSemiStrip(control, ctrl, out ignore, (texEnd + startTex) / 2.0f);
		int index3 = target.AddSemiStrip(end, n2, out ignore, texEnd);										
		
		target.ConnectSemi(index1, index2);
		target.ConnectSemi(index2, index3);	
	}
	
	/// <summary>
	/// Adds one exit strip per neighbour, then one S-bend for each sorted pair of exits, wrapping
	/// from last to first. Each S-bend's texture starts at 0.
	/// </summary>
	void Split(RoadNode node){			
		
		Vector3 control = node.transform.position;
		
		foreach(Hashtable nd in node.neighbourData){
			
			Vector3 endPoint = (Vector3)nd["ConnectionPoint"];							
			float tex;
				
			if(!nd.Contains("AltCoord")) {
				tex = (float)nd["TexCoord"];
			}else{
				tex = (float)nd["AltCoord"];
			}
			
			nd.Add("Index",target.AddVertexStrip(endPoint,
				Vector3.Cross(Vector3.up, endPoint - control).normalized ,
			 	tex, 0.0f));
		}
		
		
		List<Vector3> osorted = node.GetDataList<Vector3>("ConnectionPoint");		
		osorted.Sort (new ConnectionOrdering(control));
		
		for(int i = 0; i < osorted.Count; i++){			
			
			SemiSplit(control, osorted[i], osorted[(i + 1) % osorted.Count]);
		
		}

	}
	
	/// <summary>
	/// A node with no exits produces no mesh.
	/// </summary>
	public void GenerateNodeMesh(RoadNode node){		
		if(node.neighbourData.Count > 2){
			Split(node);
		}else if(node.neighbourData.Count > 0){
			Curve(node);
		}
	}
	
}
