/*
 * A loading screen that streams a scene and shows its progress. When the scene is ready it flips
 * element states, waits for an optional continue button, and fades out the menu music. Outside the
 * editor it also maxes and fades the screen fader before loading the scene. OnOpen starts the
 * process only when sceneDetail names a scene. The four element arrays are set to their "before"
 * state by LoadingCommencing and their "after" state by LoadingComplete.
 */
using UnityEngine;
using System.Collections;

public class InterfaceScreenLoadScene : InterfaceScreen
{
	public InterfaceProgressbar	progressBar = null;
	public InterfaceButton		continueButton = null;
	
	public InterfaceElement[] enableOnLoad;
	public InterfaceElement[] disableOnLoad;
	public InterfaceElement[] visibleOnLoad;
	public InterfaceElement[] invisibleOnLoad;
	
	public float 				pauseAfterLoad = 0.4f;
	public float 				gameWorldFadeInTime = 0.2f;
	public bool 				fakeProgressBar = true;
	protected float				fakeProgressBarTime = 0.3f;


	/// <summary>
	/// Puts each array into the opposite of its name: enableOnLoad elements are disabled,
	/// visibleOnLoad elements are hidden, and so on. LoadingComplete reverses all four. The message
	/// reaches components on this GameObject with a matching method, such as
	/// SwapModel.OnLoadingScene.
	/// </summary>
	void LoadingCommencing()
	{
		SendMessage("OnLoadingScene", sceneDetail, SendMessageOptions.DontRequireReceiver);
		foreach(InterfaceElement element in enableOnLoad)
			element.Enabled = false;
		
		foreach(InterfaceElement element in disableOnLoad)
			element.Enabled = true;

		foreach(InterfaceElement element in visibleOnLoad)
			element.Visible = false;
		
		foreach(InterfaceElement element in invisibleOnLoad)
			element.Visible = true;
			
	}


	void LoadingComplete()
	{
		SendMessage("OnLoadingComplete", sceneDetail, SendMessageOptions.DontRequireReceiver);
		foreach(InterfaceElement element in enableOnLoad)
			element.Enabled = true;
		
		foreach(InterfaceElement element in disableOnLoad)
			element.Enabled = false;

		foreach(InterfaceElement element in visibleOnLoad)
			element.Visible = true;
		
		foreach(InterfaceElement element in invisibleOnLoad)
			element.Visible = false;
			
	}
	
	/// <summary>
	/// Polls streaming progress each frame until the scene can be loaded. With no continue button
	/// assigned, the wait for a press is skipped and loading proceeds at once.
	/// </summary>
	IEnumerator LoadScene(string scene)
	{
		// handle loading scene
		while (!Application.CanStreamedLevelBeLoaded(scene))
		{
			if (progressBar != null)
				progressBar.Progress = Application.GetStreamProgressForLevel(scene);
			yield return null;
		}

		if (progressBar != null)
			progressBar.Progress = 1;
	
		// indicate we are done
		LoadingComplete();

		// wait for continue button
		while (continueButton != null && !continueButton.Pushed)
			yield return null;
		
		// loading next scene
		LoadingCommencing();

		// indicate loading
		if (progressBar != null)
			progressBar.Progress = 0;

		// Yielding on the returned coroutine holds the load until the 0.5 second music fade
		// finishes.
		yield return Hierarchy.GetComponentWithTag<MenuMusic>("Music").FadeOutMusic(0.5f);

		// In the editor the fader steps are skipped and the scene loads directly.
		if (Application.isEditor)
		{
			Utils.LoadScene(scene);
			yield break;
		}

		Fader.Maxxed();	
		Fader.FadeIn(gameWorldFadeInTime);


		Utils.LoadScene(scene);

		
	}
	
	public override void OnOpen()
	{
		base.OnOpen();
		
		LoadingCommencing();
		
		// set progress to 0
		if (progressBar != null)
			progressBar.Progress = 0;

		if (sceneDetail.scene != null)
			StartCoroutine(LoadScene(sceneDetail.scene));
		
	}

}
