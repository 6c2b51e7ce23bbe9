using UnityEngine;

// Draw a game setting with its
// actual value
public class GLGameSetting : InterfaceElement {

    public enum SettingType { Experience };

    public SettingType settingType = SettingType.Experience;

    // to what anchor do we align the text? We don't want scaling-dependent formatting
    public TextAnchor anchor = TextAnchor.MiddleCenter;

	public override void DoGUI ()
    {
        InterfaceScreen.DumpText(element, iface.AdjustStyle(InterfaceStyles.Style.Title, anchor), true, iface);
	}
       
	public override void DoUpdate ()
	{
		switch(settingType) 
		{
		case SettingType.Experience:
			element.content.text = iface.translator.TranslateReplace("ExperiencePointsNNN", Mathf.Max(0, GameSettings.GetTotalExperience()).ToString("f0"));
			break;
		}
	}

}
