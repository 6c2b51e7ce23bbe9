/*
 * Serializable description of a loadable scene: its scene name plus text IDs for its name and
 * description. GetString selects one of the three by the Item enum and returns null for any other
 * value.
 */
using UnityEngine;

[System.Serializable]
public class InterfaceSceneDetail
{
	public enum Item
	{
		Name,
		Description,
		Scene
	};
	
	public string 		scene;
	public string		nameTextID;
	public string		descriptionTextID;
	
	public InterfaceSceneDetail()
	{
	}
	
	public string GetString(Item item)
	{
		switch(item)
		{
			case Item.Scene :			return scene;
			case Item.Name :			return nameTextID;
			case Item.Description:		return descriptionTextID;
			default:	break;
		}
		
		return null;
	}
}
