/*
 * Downloads images listed in the inspector into a static cache keyed by identifier, which any code
 * then reads with GetImage. Start walks the list one entry at a time. Each entry gets a 2×2
 * transparent placeholder texture, and the walk waits for LoadImage to finish before moving on.
 * loadingFinished is set once the list is empty. LoadImage waits while the same identifier is
 * mid-download and skips cached identifiers unless reloading. A reload copies the new pixels into
 * the cached texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using image = ExternalImages.Image;
using imgType = ExternalImages.ImageType;

public class ExternalImages : Initializer {
	public enum ImageType {
		GUI,
		Normal
	}
	[System.Serializable]
	public class Image {
		public string identifier;
		public string fileName;
		public imgType type;
	}
	
	public List<image> imagesToLoad = new List<image>();
	private void Start() {
		StartCoroutine(Initialize());
	}
	
	public static string baseURL = string.Empty;
	public static string directory = "local/";
	public static string imageDirectory = "img/";
	
	public static List<string> downloading = new List<string>();
	private static Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();
	
	public static bool loadingFinished = false;
	
	public override IEnumerator Initialize() {
		loadingFinished = false;
		// Entries are removed only after their load finishes; identifiers already cached are
		// dropped without a download.
		while(imagesToLoad.Count > 0) {
			image img = imagesToLoad[0];
			if(!images.ContainsKey(img.identifier)) {
				Texture2D holder;
				switch(img.type) {
				case ImageType.GUI:
					// The only difference should be that GUI images don't use
					// mipmaps (avoids blurry textures on scaled GUI)
					holder = new Texture2D(2,2, TextureFormat.ARGB32, false);
				break;
				default:
					holder = new Texture2D(2,2);
				break;
				}
				// A failed download leaves this transparent placeholder, and LoadImage still
				// caches it.
				holder.SetPixels(new Color[]{
					Color.clear, Color.clear,
					Color.clear, Color.clear
				});
				holder.Apply();
				string address = GetAddress(img.fileName);
				
				yield return Coroutines.Run(
					LoadImage(img.identifier, holder, address)
				);
			}
			imagesToLoad.RemoveAt(0);
		}
		loadingFinished = true;
	}
	
	public static IEnumerator LoadImage(string imageID, Texture2D img, string address) {
		yield return Coroutines.Run(LoadImage(imageID, img, address, false));
	}
	
	public static IEnumerator LoadImage(string imageID, Texture2D img, string address, bool reload) {
		// If this identifier is being downloaded elsewhere, wait until it appears in the cache so
		// it is not fetched twice.
		if(downloading.Contains(imageID)) {
			yield return WaitForImage(imageID);
		}
		bool inject = false;
		if(images.ContainsKey(imageID)) {
			if(!reload) {
				img = images[imageID];
				yield break;
			} else {
				inject = true;
			}
		}
		yield return Coroutines.Run(DownloadImage(img, imageID, address));
		// On reload, the cached texture object keeps its identity and only takes the new pixels,
		// so textures already returned by GetImage show the update.
		if(inject) {
			images[imageID].SetPixels(img.GetPixels());
			images[imageID].Apply();
		} else {
			images.Add(imageID, img);
			DontDestroyOnLoad(img);
		}
	}
	
	public static IEnumerator DownloadImage(Texture2D img, string name, string address) {
		Debug.Log("Downloading image: " + address);
		// The name stays in downloading for the whole request; LoadImage checks this list to avoid
		// duplicate fetches.
		downloading.Add(name);
		WWW www = new WWW(address);
		yield return www;
		downloading.Remove(name);
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("EXTERNAL IMAGES: Error downloading image from: " + address + "\n" + www.error);
		} else {
			www.LoadImageIntoTexture(img);
		}
	}
	
	public static string GetAddress(string filename) {
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
			baseURL = "file://" + Application.dataPath + "/";
		} else {
			baseURL = Support.absoluteAddress;
		}
		System.Text.StringBuilder concat = new System.Text.StringBuilder();
		concat.Append(baseURL);
		concat.Append(directory);
		concat.Append(imageDirectory);
		concat.Append(filename);
		return concat.ToString();
	}
	
	/// <summary>
	/// Returns null with a warning for an identifier not yet cached, including one whose download
	/// is still running.
	/// </summary>
	public static Texture2D GetImage(string imageID) {
		if(images.ContainsKey(imageID)) {
			return images[imageID];
		} else {
			Debug.LogWarning("Image " + imageID + " not loaded.");
			return null;
		}
	}
	
	public static Coroutine WaitUntilReady() {
		return Coroutines.Run(Wait());
	}
	private static IEnumerator Wait() {
		while(!loadingFinished) yield return null;
	}
	public static Coroutine WaitForImage(string imageId) {
		return Coroutines.Run(WaitForImageImpl(imageId));
	}
	/// <summary>
	/// Polls once a frame, and never ends for an identifier that is never loaded.
	/// </summary>
	private static IEnumerator WaitForImageImpl(string id) {
		while(!images.ContainsKey(id)) {
			yield return null;
		}
	}
}
