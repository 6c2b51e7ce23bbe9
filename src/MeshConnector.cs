/*
 * Builds a straight strip across the gap between each pair of connected road pieces.
 * GenerateMeshes gathers outside connections from every RoadMesh, drops duplicates and calls
 * Connect for each. Connect places one vertex strip at each end, triangulates between them and
 * splits the result wherever the profile has no quad. Clean destroys previously generated
 * connection objects together with their meshes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeshConnector : MonoBehaviour {
	
	/// <summary>
	/// Adds one vertex per profile entry and returns the index of the first one. U comes from the
	/// profile's z and V from texc. Vector3.up is what gets passed as the right argument.
	/// </summary>
	public int AddVertexStrip (List<Vector3> vertices, List<Vector2> texCoords, RoadMesh rm, Vector3 pos, Vector3 dir, float texc) {
			int stackIndex = vertices.Count;
			Vector3 right = Vector3.up;
			
			for (int i = 0; i < rm.profile.Length; i++)
			{				
				Vector3 p = rm.GetProfileCoordinate(i, pos, dir, right);
				
				vertices.Add(p);
				texCoords.Add(new Vector2(rm.profile[i].z, texc));
			}
			
			return stackIndex;
	}
		
	private void Connect (Connection c) {
		RoadMesh rm = RoadMesh.GetRoadMeshForNode(c.low);
		
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> texCoords = new List<Vector2>();
		
		Vector3 clow = (Vector3)(c.low.DataOf(c.high))["ConnectionPoint"];
		
		Vector3 chigh = (Vector3)(c.high.DataOf(c.low))["ConnectionPoint"];
		
		// A horizontal vector across the gap, scaled by meshWidth to give the strip's width
		// offset.
		Vector3 binormal = -Vector3.Cross(Vector3.up, (clow-chigh).normalized).normalized;
		
		Vector3 widthOffset = binormal * rm.meshWidth;
		
		int index1 = AddVertexStrip(vertices, texCoords, rm, clow, widthOffset, 0.0f);
		// The far end's V is the gap length times texturePerMeter, so the texture keeps its scale
		// across the gap.
		int index2 = AddVertexStrip(vertices, texCoords, rm, chigh, widthOffset, (clow-chigh).magnitude * rm.texturePerMeter);
		
		List<TriangleSet> triSets = new List<TriangleSet>();
		TriangleSet curTris = new TriangleSet();
		// index2 - index1 equals the profile length, so this visits each pair of neighbouring
		// profile vertices. Where HasQuad is false, the current set is closed and a new one
		// begins. Example: with 5 profile points and no quad at 2, the sets cover edges 0-1 and
		// edge 3.
		for (int i = 0; i < index2-index1-1; i++) {
			if (rm.HasQuad(i)) {
				curTris.AddTriangle(index1+i+1, index1+i, index2+i);
				curTris.AddTriangle(index2+i+1, index1+i+1, index2+i);
			} else {
				triSets.Add(curTris);
				curTris = new TriangleSet();
			}
		}
		
		triSets.Add(curTris);
		
		for (int i = 0; i < triSets.Count; i++) {
			// Set i uses defaultMaterials[i] and defaultTags[i], so the order of the sets follows
			// the order of those arrays.
			rm.CreateMeshObject(vertices, texCoords, triSets[i], rm.defaultMaterials[i], rm.defaultTags[i]);			
		}
	}
	
	/// <summary>
	/// Equate decides duplicates; listA is changed in place and returned.
	/// </summary>
	private static List<Connection> MergeWithoutDuplicates (List<Connection> listA, List<Connection> listB) {
		foreach (Connection tested in listB) {
			bool isDupe = false;
			
			foreach (Connection inList in listA) {
				if (inList.Equate(tested)) {
					isDupe = true;
					break;
				}
			}
			
			if (!isDupe)
				listA.Add(tested);
		}
		
		return listA;
	}
	
	const string meshObjectName = "Connection Mesh";
	
	public void Clean () {
		// Children are collected first and destroyed afterwards, so destroying them does not
		// change the child list while it is still being walked.
		System.Collections.ArrayList transformsToDestroy = new System.Collections.ArrayList();
		foreach (Transform t in transform) {
			if (t.name == meshObjectName)
				transformsToDestroy.Add(t);
		}
		
		foreach (Transform t in transformsToDestroy) {
			MeshFilter mf = (MeshFilter)t.GetComponent(typeof(MeshFilter));
			
			// The generated mesh is destroyed along with its object so it does not remain as an
			// orphan asset.
			if (mf != null)
				DestroyImmediate(mf.sharedMesh);
				
			DestroyImmediate(t.gameObject);
		}
	}	
	
	public void GenerateMeshes () {
		List<Connection> connections = new List<Connection>();
		foreach (RoadMesh rm in FindObjectsOfType(typeof(RoadMesh))) {
			connections = MergeWithoutDuplicates(connections, rm.AllOutsideConnections());
		}
		
		foreach (Connection c in connections)
			Connect(c);
	}
}
