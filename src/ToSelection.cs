/*
 * Button response that sets the character selection screen's next scene to the main interface and
 * then loads the selection scene.
 */
using UnityEngine;

public class ToSelection : InterfaceButtonResponse
{
	public override void ButtonPressed ( InterfaceButton button )
	{
		CharacterSelectionScreen.nextScene = "interface_main";
		Utils.LoadScene("interface_character_select");
	}
}
