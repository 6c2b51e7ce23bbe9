/*
 * Renders red-cyan stereo by making two child eye cameras. They sit eyeDistance to each side of
 * this camera, use off-axis projections that converge at focalDistance, and render into
 * screen-sized textures. Once running, this camera culls every layer and clears nothing. In
 * OnPostRender it draws two full-screen quads: the first writes the red channel from the left
 * texture, the second writes green and blue from the right. Setup waits one frame after enabling
 * and builds the eyes only once. Disabling restores the culling mask, background and clear flags
 * and switches the eye cameras off.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AnaglyphCamera : MonoBehaviour {
		
	public float eyeDistance = 0.03f;
	public float focalDistance = 10.0f;
	public bool addGUILayer = true;

	private List<Camera> controlled;
	private RenderTexture leftEyeRT;
	private RenderTexture rightEyeRT;
	private GameObject leftEye;
	private GameObject rightEye;
	private bool running;
	private bool initialized;
	private Material anaglyphMat;

	/// <summary>
	/// Builds an off-centre perspective matrix for the frustum whose near-plane rectangle is left,
	/// right, bottom and top, in the layout of an OpenGL frustum.
	/// </summary>
	private Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
	{
	    var f = 2 * near / (right - left);
	    var g = 2 * near / (top - bottom);
	    var h = (right + left) / (right - left);
	    var i = (top + bottom) / (top - bottom);
	    var j = -(far + near) / (far - near);
	    var k = -(2 * far * near) / (far - near);
	    var m = -1;
	    var result = new Matrix4x4();
	    result[0, 0] = f;
	    result[0, 1] = 0;
	    result[0, 2] = h;
	    result[0, 3] = 0;
	    result[1, 0] = 0;
	    result[1, 1] = g;
	    result[1, 2] = i;
	    result[1, 3] = 0;
	    result[2, 0] = 0;
	    result[2, 1] = 0;
	    result[2, 2] = j;
	    result[2, 3] = k;
	    result[3, 0] = 0;
	    result[3, 1] = 0;
	    result[3, 2] = m;
	    result[3, 3] = 0;
	    return result;
	}

	private Matrix4x4 projectionMatrix(bool isLeftEye)
	{
	    float left;
	    float right;
	    float factor;
	    float convergence;
	    // Converts the vertical field of view from degrees to radians, and takes half its tangent
	    // at the near plane as the half-height of the frustum.
	    var fieldOfViewVertical = camera.fieldOfView / 180.0f * Mathf.PI;
	    var aspectRatio = camera.aspect;
	    factor = camera.nearClipPlane * Mathf.Tan(fieldOfViewVertical * 0.5f);
	    // Shifts each frustum sideways by eyeDistance * near / focalDistance so both eyes' views
	    // meet at focalDistance: near 0.3, focal 10 and eye 0.03 give 0.0009.
	    convergence = camera.nearClipPlane / focalDistance;
	    if (isLeftEye)
	    {
	        // The left eye sits at -eyeDistance, so its frustum shifts the other way, toward the
	        // centre.
	        left = -aspectRatio * factor + eyeDistance * convergence;
	        right = aspectRatio * factor + eyeDistance * convergence;
	    }
	    else
	    {
	        left = -aspectRatio * factor - eyeDistance * convergence;
	        right = aspectRatio * factor - eyeDistance * convergence;
	    }
	    return PerspectiveOffCenter(left, right, -factor, factor, camera.nearClipPlane, camera.farClipPlane);
	}

	void Initialize() {
		if (!initialized)
		{
			anaglyphMat = new Material(@"Shader ""Hidden/Anaglyph""{    Properties    {        _LeftTex (""Left (RGB)"", RECT) = ""white"" {}        _RightTex (""Right (RGB)"", RECT) = ""white"" {}    }    Category    {        ZWrite Off        SubShader        {            Pass            {               ColorMask R               Cull Off              SetTexture [_LeftTex]               {                   Combine texture               }           }           Pass            {               ColorMask GB               Cull Off               SetTexture [_RightTex]               {                   Combine texture               }           }       }    }}");
			controlled = new List<Camera>();
			initialized = true;
			running = false;

			if(addGUILayer) {
				leftEye = new GameObject("leftEye", new Type[] {typeof(Camera), typeof(GUILayer)});
				rightEye = new GameObject("rightEye", new Type[] {typeof(Camera), typeof(GUILayer)});
			}
			else {
				leftEye = new GameObject("leftEye", new Type[] {typeof(Camera)});
				rightEye = new GameObject("rightEye", new Type[] {typeof(Camera)});
			}

			leftEye.camera.CopyFrom(camera);
			rightEye.camera.CopyFrom(camera);

			leftEyeRT = new RenderTexture(Screen.width, Screen.height, 24);			
			rightEyeRT = new RenderTexture(Screen.width, Screen.height, 24);

			leftEye.camera.targetTexture = leftEyeRT;			
			rightEye.camera.targetTexture = rightEyeRT;

			anaglyphMat.SetTexture("_LeftTex", leftEyeRT);			
			anaglyphMat.SetTexture("_RightTex", rightEyeRT);

			// Both eyes render before this camera, so their textures are ready when OnPostRender
			// combines them.
			leftEye.camera.depth = camera.depth - 2.0f;
			rightEye.camera.depth = camera.depth - 1.0f;

			leftEye.transform.position = transform.position + transform.TransformDirection(-eyeDistance, 0, 0);
			rightEye.transform.position = transform.position + transform.TransformDirection(eyeDistance, 0, 0);
			leftEye.transform.rotation = transform.rotation;
			rightEye.transform.rotation = transform.rotation;

			leftEye.camera.projectionMatrix = projectionMatrix(true);
			rightEye.camera.projectionMatrix = projectionMatrix(false);

			leftEye.transform.parent = transform;
			rightEye.transform.parent = transform;

			// Saved before DoEnable clears the mask, so OnDisable can put it back.
			original = camera.cullingMask;

			if(lodLayers.value != 0) {
				LODCamera lod = leftEye.AddComponent<LODCamera>();
				lod.lodLayers = lodLayers;
				lod.Initialize();
				
				lod = rightEye.AddComponent<LODCamera>();
				lod.lodLayers = lodLayers;
				lod.Initialize();
			}

			// Gathered after the LOD cameras have been added as children, so they are switched on
			// and off together with the eyes.
			controlled.AddRange(leftEye.GetComponentsInChildren<Camera>());
			controlled.AddRange(rightEye.GetComponentsInChildren<Camera>());
		}
	}

	public LayerMask lodLayers; 
	private LayerMask original;
	IEnumerator DoEnable () {
		// Waits one frame before initializing.
		yield return null;
		Initialize();
		
		if (running)
			yield break;

		running = true;
		foreach(var c in controlled) {
			c.enabled = true;
		}

		camera.cullingMask = 0;
		camera.backgroundColor = new Color(0, 0, 0, 0);
		camera.clearFlags = CameraClearFlags.Nothing;
	}

	void OnEnable () {
		StartCoroutine(DoEnable());
	}

	void OnDestroy () {
		// The eye textures and the material were made in Initialize and belong to this camera.
		if (initialized) {
			Destroy(leftEyeRT);
			Destroy(rightEyeRT);
			Destroy(anaglyphMat);
		}
	}

	void OnDisable () {
		if (!running)
			return;

		running = false;
		if(leftEye) {
			camera.cullingMask = original;
			// The eye cameras copied this camera's background and clear flags before they were
			// changed, so they serve as the saved values.
			camera.backgroundColor = leftEye.camera.backgroundColor;
			camera.clearFlags = leftEye.camera.clearFlags;
			foreach(var c in controlled) {
				c.enabled = false;
			}
		}
	}

	/// <summary>
	/// Draws a unit quad that fills the screen under the orthographic matrix, with texture
	/// coordinates running from 0 to 1.
	/// </summary>
	void DrawQuad (){
		GL.Begin (GL.QUADS);
		GL.TexCoord2(0,0);
		GL.Vertex3 (0, 0, 0);
		GL.TexCoord2(1,0);
		GL.Vertex3 (1, 0, 0);
		GL.TexCoord2(1,1);
		GL.Vertex3 (1, 1, 0);
		GL.TexCoord2(0,1);
		GL.Vertex3 (0, 1, 0);
		GL.End ();
	}

	void OnPostRender () {
		if (!running)
			return;

		GL.PushMatrix (); 
		
		GL.LoadOrtho ();
		anaglyphMat.SetPass(0);
		DrawQuad ();
		
		GL.PopMatrix ();

		GL.PushMatrix (); 
		
		GL.LoadOrtho ();
		anaglyphMat.SetPass(1);
		DrawQuad ();
		
		GL.PopMatrix ();
	}
}
