/*
 * Draws text. On the first update once the interface has info, it sets Visible true only when that
 * info's infoDetail entry is boolean true, and it never rechecks afterwards.
 */
using UnityEngine;

public class InterfaceVisibleOnInfoBoolean : InterfaceElement {
	
	public string infoDetail;

	public TextAnchor anchor = TextAnchor.MiddleCenter;
	public AutoElement.TextType textType;
	public bool dropShadow;

	protected bool done = false;
	
	public override void DoUpdate () {
		bool value = true;
		if (!done && iface.info != null) {
			object get = iface.info[this.infoDetail];
			Visible = get != null && (bool)get == value;
			done = true;
		}
	}
	
	public override void DoGUI () {
		InterfaceScreen.DumpText (element, iface.AdjustStyle(textType == AutoElement.TextType.Text ? InterfaceStyles.Style.Text : InterfaceStyles.Style.Title, anchor), dropShadow, iface);
	}

}
