/*
 * Once the external images are ready, sets this object's GUITexture to the image with the given
 * id.
 */
using UnityEngine;

public class SetGUITextureExternal : MonoBehaviour {	
	public string id;
	
	private System.Collections.IEnumerator Start()
	{
		yield return ExternalImages.WaitUntilReady();
		
		Texture2D external = ExternalImages.GetImage(id);
		
		guiTexture.texture = external;
	}
}
