/*
 * Once the external images are ready, assigns each listed image to the named texture property of
 * its material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SetMaterialTextureExternal : MonoBehaviour {
	
	[Serializable]
	public class ExternalTexture 
	{
		public string id;
		public Material material;
		/// <summary>
		/// Name of the shader's texture property, such as _MainTex.
		/// </summary>
		public string texture;
	}
	
	public List<ExternalTexture> replacements;
	
	private System.Collections.IEnumerator Start()
	{
		yield return ExternalImages.WaitUntilReady();
		
		foreach (ExternalTexture tex in replacements) {
			Texture2D external = ExternalImages.GetImage(tex.id);
			// The material itself is changed, so every renderer sharing it shows the new texture.
			tex.material.SetTexture(tex.texture, external);
		}
	}
}
