/*
 * Static helpers for immediate-mode GUI layout. They build indent strings, scale rectangles about
 * an anchor, center focus rectangles from texture size ratios, list method names from MethodInfo
 * arrays, and classify TextAnchor values by row and column. ScaleRect depends on the alignment
 * predicates to decide which edge stays fixed.
 */
using UnityEngine;
using System.Reflection;

// holds functions for interface code

public class InterfaceUtils
{
	/// <summary>
	/// Returns one tab plus two tabs per level. Level 2 gives five tabs; zero or negative levels
	/// give a single tab.
	/// </summary>
	public static string Indent(int level)
	{
		string output = string.Empty;
		while(--level >= 0)
		   output += "\t\t";
		
		return "\t" + output; 
	}

	public static void DrawSizeAdjustedTexture   (
		Rect r,
		Texture tex,
		Texture baseTex)
	{
		GUI.DrawTexture(
			ScaleRect(r, (float)tex.width/baseTex.width, (float)tex.height/baseTex.height, TextAnchor.MiddleCenter),
			tex);
	}
	
	/// <summary>
	/// Scales the element rect by the focus-to-reference texture size ratio, keeping it centered. A
	/// focus width of 120 against a reference of 100 turns a 50-wide element into 60 wide, shifted
	/// left by 5.
	/// </summary>
	public static Rect CalculateFocusRect(Interface iface, Rect elementRect)
	{
		// get reference texture size
		Texture2D refTexture = iface.styles.textures.rectangleFocusCenterReference;

		// get button texture size
		Texture2D focusTexture = iface.styles.textures.rectangleFocus;
		
		// determine ratio between focus and reference texture
		float widthRatio = (float)focusTexture.width/refTexture.width;
		float heightRatio = (float)focusTexture.height/refTexture.height;
		
		// create focus rect
		float width = elementRect.width * widthRatio;
		float height = elementRect.height * heightRatio;
		float x = elementRect.x + (elementRect.width-width) * 0.5f;
		float y = elementRect.y + (elementRect.height-height) * 0.5f;
		return new Rect(x, y, width, height);
	}

	// scales a rectangle around an anchor
	
	public static Rect ScaleRect(Rect r, float hScale, float vScale, TextAnchor anchor = TextAnchor.UpperLeft)
	{
		// Right anchors keep xMax fixed, center anchors keep the midpoint fixed, and left anchors
		// keep x fixed. Rows work the same way. For example, (0,0,100,50) scaled 0.5 horizontally
		// with MiddleCenter becomes x 25, width 50.
		if (RightAligned(anchor))
			r.x = r.xMax - (r.width*hScale);
		else if (CenterAligned(anchor))
			r.x += r.width * (1-hScale) * 0.5f;
		
		if (LowerAligned(anchor))
			r.y = r.yMax - (r.height*vScale);
		else if (MiddleAligned(anchor))
			r.y += r.height * (1-vScale) * 0.5f;

		r.width *= hScale;
		r.height *= vScale;
		
		return r;
	}
	
	/// <summary>
	/// Skips null entries and optionally prepends a single-space entry.
	/// </summary>
	public static string[] MethodInfosToStringArray(MethodInfo[] mi, bool addDummyValue)
	{
		int count = 0;
		// Both loops run from the end, so names come out in reverse input order. [A, null, B] with
		// the dummy gives [" ", "B", "A"].
		for(int i=mi.Length-1; i>=0; i--)
			if (mi[i] != null)
				count++;
		
		string[] output = new string[count + (addDummyValue?1:0)];
		
		int index = 0;
		if (addDummyValue)
			output[index++] = " ";
		for(int i=mi.Length-1; i>=0; i--)
			if (mi[i] != null)
				output[index++] = mi[i].Name;
		return output;
	}

	// additional alignment stuff
	
	public static bool LeftAligned(TextAnchor a)
	{
		return
			a == TextAnchor.UpperLeft ||
			a == TextAnchor.MiddleLeft ||
			a == TextAnchor.LowerLeft;
	}

	public static bool CenterAligned(TextAnchor a)
	{
		return
			a == TextAnchor.UpperCenter ||
			a == TextAnchor.MiddleCenter ||
			a == TextAnchor.LowerCenter;
	}

	public static bool RightAligned(TextAnchor a)
	{
		return
			a == TextAnchor.UpperRight ||
			a == TextAnchor.MiddleRight ||
			a == TextAnchor.LowerRight;
	}

	public static bool UpperAligned(TextAnchor a)
	{
		return
			a == TextAnchor.UpperLeft ||
			a == TextAnchor.UpperCenter ||
			a == TextAnchor.UpperRight;
	}


	public static bool MiddleAligned(TextAnchor a)
	{
		return
			a == TextAnchor.MiddleLeft ||
			a == TextAnchor.MiddleCenter ||
			a == TextAnchor.MiddleRight;
	}

	public static bool LowerAligned(TextAnchor a)
	{
		return
			a == TextAnchor.LowerLeft ||
			a == TextAnchor.LowerCenter ||
			a == TextAnchor.LowerRight;
	}

}
