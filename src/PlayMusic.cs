/*
 * At start, calls FadeInMusic(1, 1) on the MenuMusic component found through the Music tag.
 */
using UnityEngine;

public class PlayMusic : MonoBehaviour
{
	void Start ()
	{
		Hierarchy.GetComponentWithTag<MenuMusic> ("Music").FadeInMusic (1.0f, 1.0f);
	}
}
