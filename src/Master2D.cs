using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Master2D class to manage 2D elements. This introduces
/// ways to position two-dimensional GUI elements relative
/// to certain anchors.
/// Like many things in Unity, the element sizes are
/// called Rects, but these are rectangles in 2D space.
/// At runtime, Master2D will read all positioning-settings
/// from game objects tagged as "Element2D". Each element
/// has a unique ID to reference it.
/// </summary>

[ExecuteInEditMode]
public class Master2D : MonoBehaviour {

	public GUIStyle editorManipulatorStyle;
	public GUIStyle editorSimpleBorderStyle;
	public GUIStyle editorLineStyle;
	public Texture2D editorAnchorIcon;
	public Texture2D editorPivotIcon;
	public Color editorAnchorColor;
	public Color editorPivotColor;
	public bool hideAllElements;
	public GUISkin gameSkin;
	Element2D editorSelection;

	static Master2D instance = null;
	Dictionary<string,Element2D> namesToElement;

	Master2D backupMaster2D;

	[HideInInspector]
	public int currentWidth;
	[HideInInspector]
	public int currentHeight;
	                          
	ElementSorter elementSorter = new ElementSorter();

	
	/// <summary>
	/// Returns an instance of Master2D.
	/// </summary>
	public static Master2D getMasterInEditor {
		get {
			if (Application.isPlaying == true) {
				throw new System.Exception("getMasterInEditor requires editor mode!");
			} else {
				GameObject tagged = GameObject.FindWithTag("Master2D");
				Master2D tempMaster = tagged == null ? null : tagged.GetComponent<Master2D>();
				if (tempMaster == null) {
					throw new System.Exception("A Master2D object is required to use Element2D objects!");
				} else {
					return tempMaster;
				}
			}
		}
	}

	/// <summary>
	/// If true, all Element2Ds will be set to hidden.
	/// </summary>
	public static bool hide {
		get { return getMasterInEditor.hideAllElements; }
		set { getMasterInEditor.hideAllElements = value; }
	}


	public static Element2D selection {
		get { return getMasterInEditor.editorSelection; }
		set { getMasterInEditor.editorSelection = value; }
	}
	public static GUIStyle manipulatorStyle {
		get {return getMasterInEditor.editorManipulatorStyle;}
	}
	
	public static GUIStyle borderStyle {
		get {return getMasterInEditor.editorSimpleBorderStyle;}
	}
	
	public static GUIStyle lineStyle {
		get {return getMasterInEditor.editorLineStyle;}
	}
	
	public static Texture2D anchorIcon {
		get {return getMasterInEditor.editorAnchorIcon;}
	}
	
	public static Color anchorColor {
		get {return getMasterInEditor.editorAnchorColor;}
	}
	
	public static Texture2D pivotIcon {
		get {return getMasterInEditor.editorPivotIcon;}
	}
	
	public static Color pivotColor {
		get {return getMasterInEditor.editorPivotColor;}
	}

	/// <summary>
	/// Awake() checks for an existing Master2D instance first and, if it finds one,
	/// stores it as a backupMaster2D object. This happens when the user reloads the
	/// level so the currently running master2D can be served. It then runs through
	/// all the objects tagged as Element2D and stores the names. Exceptions are
	/// issued when it finds same names.
	/// </summary>
	void Awake() {
		currentWidth = Screen.width;
		currentHeight = Screen.height;
		
		if (instance) {
			backupMaster2D = instance;
		}
		instance = this;
		namesToElement = new Dictionary<string, Element2D>();
		if (Application.isPlaying) {
			// Check for any previous instance of DontDestroyOnLoadSingleton
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Element2D");
			foreach(GameObject obj in objs) {
				Element2D e = obj.GetComponent<Element2D>() as Element2D;
				e.CheckPersistence();
			}
			// Find all elements and store names
			foreach(GameObject obj in objs) {
				Element2D e = obj.GetComponent<Element2D>() as Element2D;
				if (namesToElement.ContainsKey(e.identifier)) {
					throw new System.Exception("Duplicate identifier '" + e.identifier + "' detected");
				} else {
					namesToElement.Add(e.identifier, e);
				}
				
			}
		}
		// Performs a full update of elements
		OnResolutionChanged();
    }


	void OnDisable() {
		instance = backupMaster2D;
	}


    /// <summary>
    /// Returns the Element2D's raw rectangle.
    /// </summary>
    /// <returns> Rect, position and size of rectangle in 2D space</returns>
    /// <param name="identifier">Element2D identifier.</param>
	public static Rect Rectangle(string identifier) {
		return instance.GetElement(identifier).rect;
	}

    /// <summary>
    /// Table Grid Extension(!). If you enter more columns and rows than the shown grid represents, values should wrap resulting in multiple boxes next to and on top of each other.
    /// </summary>
    public static Rect Rectangle(string identifier, int column, int row) {
		Element2D el = instance.GetElement(identifier);
		return el.tableSettings.GetRect(el.rect, column, row);
    }

    /// <summary>
    /// Retrieves the size and position of a row of cells in a table.
    /// </summary>
    public static Rect RectangleRow(string identifier, int row) {
		Element2D el = instance.GetElement(identifier);
		return el.tableSettings.GetRectRow(el.rect, row);
    }

	/// <summary>
	/// Retrieves the size and position of a column of cells in a table.
	/// </summary>
	public static Rect RectangleColumn(string identifier, int col) {
		Element2D el = instance.GetElement(identifier);
		return el.tableSettings.GetRectColumn(el.rect, col);
    }

    /// <summary>
    /// Retrieves the size and position of multiple cells in a table where the starting row(a, col)
    /// and the stopping row(b, col) parameters represent the starting and stopping points in vertical and horizontal direction.
    /// For example: If you want one cell, the start and stop coordinates are the same.
    /// </summary>
    public static Rect RectangleStretch(string identifier, int rowA, int rowB, int colA, int colB) {
		if (rowA > rowB) {
			rowA = rowA + rowB;
			rowB = rowA - rowB;
			rowA = rowA - rowB;
		}
		if (colA > colB) {
			colA = colA + colB;
			colB = colA - colB;
			colA = colA - colB;
		}
		Element2D el = instance.GetElement(identifier);
		Rect start = el.tableSettings.GetRect(el.rect, colA, rowA);
		Rect stop = el.tableSettings.GetRect(el.rect, colB, rowB);
		start.xMax = stop.xMax;
		start.yMax = stop.yMax;
		return start;
    }

    /// <summary>
    /// Modifies an Element2D's rectangle (in-game).
    /// </summary>
    /// <param name="identifier">Identifier of the Element2D.</param>
    /// <param name="r">New size and position of the rectangle.</param>
    public static void SetRectangle(string identifier, Rect r) {
		instance.GetElement(identifier).SetRect(r);
	}

    /// <summary>
    /// Get the content of an Element2D. Use this to retrieve label text and images.
    /// </summary>
    /// <returns>GUIContent.</returns>
    /// <param name="identifier">Element2D ID.</param>
    public static GUIContent Content(string identifier) {
		return instance.GetElement(identifier).content;
	}


	public static void ApplyGUIMatrix(string identifier) {
		instance.GetElement(identifier).SetGUIMatrix();
	}

	public static void ApplyGUIMatrix(string identifier, float scaleOnHover, float scaleTime) {
		instance.GetElement(identifier).SetGUIMatrix(scaleOnHover, scaleTime);
	}

	static GUIStyle StyleImpl(Master2D src, Element2D elem) {
		GUIStyle tempStyle = null;
		GUISkin skin = src.gameSkin ?? GUI.skin;
		if (elem.style == StyleType.identifier) {
			tempStyle = skin.FindStyle(elem.identifier);
			if (tempStyle == null) {
				throw new System.Exception ("element '" + elem.name + "' uses style type 'identifier', but the master does not have a style defined for "+elem.identifier);
			}
		} else if (elem.style == StyleType.standard) {
			tempStyle = GUIStyle.none;
		} else {
			if (elem.style == StyleType.button) {
				tempStyle = skin.button;
			} else if (elem.style == StyleType.box) {
				tempStyle = skin.box;
			} else if (elem.style == StyleType.label) {
				tempStyle = skin.label;
			} else if (elem.style == StyleType.textField) {
				tempStyle = skin.textField;
			} else if (elem.style == StyleType.textArea) {
				tempStyle = skin.textArea;
			} else if (elem.style == StyleType.toggle) {
				tempStyle = skin.toggle;
			}
		}
		return tempStyle;
	}

	public static GUIStyle StyleEditor(Element2D elem) {
		return StyleImpl (getMasterInEditor, elem);
	}

	public static GUIStyle Style(string identifier) {
		Element2D elem = instance.GetElement(identifier);
		return StyleImpl (instance, elem);
	}

	/// <summary>
	/// Table Grid Extension. Grabs the style corresponding to the current cell. Use this for styling the raw rect.
	/// </summary>
	public static GUIStyle Style(string identifier, int column, int row) {
		return instance.GetElement(identifier).tableSettings.GetStyle(column, row);
	}

	/// <summary>
	/// Gets the Element2D of the current gameObject. Raise an exception
	/// if Element2D could not be found or a GUI element had the same name.
	/// </summary>
	Element2D GetElement(string identifier) {
		Element2D e;
		if (!instance.namesToElement.TryGetValue(identifier, out e) || e == null) {
			throw new System.Exception("GUI Element '" + identifier + "' not found");
		} else {
			return e;
		}
		
	}

	public static bool HasElement2D(string identifier) {
		return instance.namesToElement.ContainsKey(identifier);
	}


	public static Element2D GetElement2D(string identifier) {
		return instance.GetElement(identifier);
	}


    /// <summary>
    /// Displays and Unity Button. The user can click on it just
    /// like a normal Unity button.
    /// </summary>
    /// <param name="identifier">Identifier of the Element2D.</param>
	public static bool Button(string identifier) {
		return Button(identifier, -1f, -1f);
	}

	/// <summary>
	/// Creates a Unity button with the option to scale when the user hovers above the
	/// control. scale defines the size growth whereas time represents the time span in millisecons.
	/// If you disable a button (so Unity can't registure clicks and hover), scaling won't be animated.
	/// </summary>
	public static bool Button(string identifier, float scale, float time) {
		Element2D el = instance.GetElement(identifier);
		GUIStyle tempStyle = StyleImpl(instance, el);
		if (scale > 0f && time > 0f) {
			el.SetGUIMatrix(scale, time);
		} else {
			el.SetGUIMatrix();
		}
		bool btn;
		if (tempStyle != null) {
			btn = GUI.Button (el.rect, el.content, tempStyle);
		} else {
			btn = GUI.Button (el.rect, el.content);
		}
		GUI.matrix = Matrix4x4.identity;
		return btn;
	}

	public static void Box(string identifier) {
		Element2D el = instance.GetElement(identifier);
		GUIStyle tempStyle = StyleImpl(instance, el);
		el.SetGUIMatrix();
		if (tempStyle != null) {
			GUI.Box (el.rect, el.content, tempStyle);
		} else {
			GUI.Box (el.rect, el.content);
		}
		GUI.matrix = Matrix4x4.identity;
	}


    /// <summary>
    /// Draws an image (standard texture, no GUI element).
    /// Use this if you want to have complete control.
    /// </summary>
    /// <param name="identifier">Identifier.</param>
	public static void Image(string identifier) {
		Element2D el = instance.GetElement(identifier);
		el.SetGUIMatrix();
		if (el.content.image != null) {
			GUI.DrawTexture(el.rect, el.content.image);
		}
		GUI.matrix = Matrix4x4.identity;
	}

	/// <summary>
	/// This function has the power to read the alpha value from an instance of Texture2D.
	/// No need to specify texture or coordinates as Element2D object instance is sufficient.
	/// Returns true if pixel alpha value is bigger than threshold.
	/// </summary>
	public static bool OnPixelPerfectMouseOver(string identifier, float threshold) {
		Element2D el = instance.GetElement(identifier);
		Vector2 mousePosition = Event.current.mousePosition;
		if (el.rect.Contains(mousePosition)) {
			Texture2D tex = null;
			if (el.content.image != null) {
				tex = (Texture2D)el.content.image;
			} else {
				GUIStyle tempStyle = StyleImpl(instance, el);
				if (tempStyle != null && tempStyle.normal.background != null) {
					tex = tempStyle.normal.background;
				}
			}
			if (tex != null) {
				return Utils.ReadTexture(mousePosition, el.rect, tex).a > threshold;
			}
		}
		return false;
	}

	/// <summary>
	/// Static method to shortly display a label with dropshadow.
	/// </summary>
	public static void TextWithDropShadow(Rect r, string text, GUIStyle style, Color dropColor, Vector2 offset) {

		GUIStyle shadowStyle = new GUIStyle(style);
		GUIStyle normalStyle = new GUIStyle(style);
		normalStyle.normal.textColor = dropColor;
		normalStyle.contentOffset += offset;
		shadowStyle.normal.background = null;

		GUI.Label(r,text,normalStyle);
		GUI.Label(r,text,shadowStyle);
	}

	/// <summary>
	/// Static method to shortly display a label with dropshadow. Requires identifier of an existing and applicable Element2D object. No need to call ApplyGUIMatrix.
	/// No need to specify a style, because the Master2D applies defaults. offset specifies how much the dropshadow lags behind. dropColor is the drop shadow color.
	/// </summary>
	public static void TextWithDropShadow(string identifier, string text, GUIStyle style, Color dropColor, Vector2 offset) {
		Element2D el = instance.GetElement(identifier);
		GUIStyle shadowStyle = new GUIStyle(style);
		GUIStyle normalStyle = new GUIStyle(shadowStyle);
		normalStyle.normal.textColor = dropColor;
		normalStyle.contentOffset += offset;
		shadowStyle.normal.background = null;
		el.SetGUIMatrix();

		GUI.Label(el.rect,text,normalStyle);
		GUI.Label(el.rect,text,shadowStyle);
		GUI.matrix = Matrix4x4.identity;
	}

	public static void TextWithDropShadow(string identifier, string text, GUIStyle style, Color dropColor) {
		TextWithDropShadow(identifier, text, style, dropColor, new Vector2(1f,1f));
	}

	/// <summary>
	/// Static method to shortly display a label with dropshadow with predefined dropshadow settings (Black, 1,1 transform). Requires identifier of an existing and applicable Element2D object.
	/// </summary>
	public static void TextWithDropShadow(string identifier, string text, Color dropColor, Vector2 offset) {
		Element2D el = instance.GetElement(identifier);
		GUIStyle shadowStyle = new GUIStyle(StyleImpl(instance, el));
		GUIStyle normalStyle = new GUIStyle(shadowStyle);
		normalStyle.normal.textColor = dropColor;
		normalStyle.contentOffset += offset;
		shadowStyle.normal.background = null;
		el.SetGUIMatrix();

		GUI.Label(el.rect,text,normalStyle);
		GUI.Label(el.rect,text,shadowStyle);
		GUI.matrix = Matrix4x4.identity;
	}

	/// <summary>
	/// Static method to shortly display a disabled or enabled button with dropshadow style at a given rect.
	/// Uses the default drop shadow settings (black, offset of 1,1). No need to call ApplyGUIMatrix.
	/// </summary>
	public static bool DropShadowButton(string identifier, Rect rect, string text, GUIStyle style, bool disabled) {
		return DropShadowButton(identifier, rect, text, style, Color.black, new Vector2(1f,1f), disabled);
	}

	/// <summary>
	/// Static method to shortly display a disabled or enabled button with dropshadow style. Requires identifier of an existing and applicable Element2D object.
	/// You manually specify a rect to draw the button. This is different to other drop shadow button methods of Master2D. No need to call ApplyGUIMatrix.
	/// Style is the GUIStyle to draw your button with. dropColor is the drop shadow color and offset is how much it lags behind, text is the button text.
	/// </summary>
	static Texture2D flipbackTexture;
	public static bool DropShadowButton(string identifier, Rect rect, string text, GUIStyle style, Color dropColor, Vector2 offset, bool disabled) {

		Element2D el = Master2D.GetElement2D(identifier);

		GUIStyle buttonStyle = new GUIStyle(style);
		GUIStyle shadowStyle;
		if (flipbackTexture == null) {
			flipbackTexture = new Texture2D(1,1);
			flipbackTexture.SetPixels(0,0,1,1,new Color[]{new Color(0f,0f,0f,0f)});
			flipbackTexture.Apply();
		}
		buttonStyle.normal.background = buttonStyle.hover.background = buttonStyle.active.background = flipbackTexture;
		// Style handling, we want to simulate the disabled state if the Button is disabled.
		if (disabled == true) {
			buttonStyle.active.textColor = buttonStyle.hover.textColor = buttonStyle.normal.textColor;
		}
		// Caution: new GUIStyle(normalStyle) does not save the transparent background in normalStyle.normal.background -
		// which would result in background = null and GUI.button returning a rect not updateable by user clicks. Unless drawn with a label.
		shadowStyle = new GUIStyle(style);
		shadowStyle.normal.textColor = dropColor;
		shadowStyle.active.textColor = dropColor;
		shadowStyle.hover.textColor = dropColor;
		shadowStyle.contentOffset += offset;

		if (shadowStyle.normal.background == null) {
			shadowStyle.normal.background = flipbackTexture;
		}
		if (shadowStyle.active.background == null) {
			shadowStyle.active.background = shadowStyle.normal.background;
		}
		if (shadowStyle.hover.background == null) {
			shadowStyle.hover.background = shadowStyle.normal.background;
		}

		el.SetGUIMatrix();

		bool ret = GUI.Button(rect,text,shadowStyle);
		GUI.Button(rect,text,buttonStyle);
		GUI.matrix = Matrix4x4.identity;

		return !disabled && ret;
	}

	/// <summary>
	/// Static method to shortly display an enabled button with a custom click area. Requires identifier of an existing and applicable Element2D object. No need to call ApplyGUIMatrix.
	/// Style is the GUIStyle to draw your button with, text the button text and dropShadow to specify a drop shadow that lags behind to create a looks-3D-like effect, also the drop shadow color.
	/// This function adds support for massive texts with re-writable transparent background to perform clicks (anywhere), but only displays a small part of the same text, which is then has to be worked with
	/// a custom offset.
	/// </summary>
	public static bool ButtonWithSeparateClickArea(string identifier, string clickID, string text, GUIStyle style, Vector2 dropShadow) {
		return ButtonWithSeparateClickArea(identifier,clickID,text,style,dropShadow,false);
	}

	/// <summary>
	/// Static method to shortly display an enabled button with a custom click area. Requires identifier of an existing and applicable Element2D object. No need to call ApplyGUIMatrix.
	/// Style is the GUIStyle to draw your button with, text the button text and dropShadow to specify a drop shadow that lags behind to create a looks-3D-like effect, also the drop shadow color.
	/// This function adds support for massive texts with re-writable transparent background to perform clicks (anywhere), but only displays a small part of the same text, which is then has to be worked with
	/// a custom offset.
	/// </summary>
	public static bool ButtonWithSeparateClickArea(string identifier, string clickID, string text, GUIStyle style, bool forceHighlight) {
		return ButtonWithSeparateClickArea(identifier,clickID,text,style,Vector2.zero,forceHighlight);
	}

	/// <summary>
	/// Static method to shortly display an enabled button with a custom click area. Requires identifier of an existing and applicable Element2D object. No need to call ApplyGUIMatrix.
	/// Style is the GUIStyle to draw your button with, text the button text and dropShadow to specify a drop shadow that lags behind to create a looks-3D-like effect, also the drop shadow color.
	/// This function adds support for massive texts with re-writable transparent background to perform clicks (anywhere), but only displays a small part of the same text, which is then has to be worked with
	/// a custom offset.
	/// </summary>
	public static bool ButtonWithSeparateClickArea(string identifier, string clickID, string text, GUIStyle style) { 
		return ButtonWithSeparateClickArea(identifier,clickID,text,style,Vector2.zero,false);
	}

	/// <summary>
	/// Static method to shortly display an enabled button with a custom click area. Requires identifier of an existing and applicable Element2D object. No need to call ApplyGUIMatrix.
	/// Style is the GUIStyle to draw your button with, text the button text and dropShadow to specify a drop shadow that lags behind to create a looks-3D-like effect, also the drop shadow color.
	/// This function adds support for massive texts with re-writable transparent background to perform clicks (anywhere), but only displays a small part of the same text, which is then has to be worked with
	/// a custom offset.
	/// </summary>
	public static bool ButtonWithSeparateClickArea(string identifier, string clickID, string text, GUIStyle style, Vector2 dropShadow, bool forceHighlight) {

		Rect element = Master2D.GetElement2D(identifier).rect;
		Rect clickArea = Master2D.GetElement2D(clickID).rect;

		GUIContent lbl = new GUIContent(text);

		if (Event.current.type == EventType.Repaint) {
			bool isHover = clickArea.Contains(Event.current.mousePosition) || forceHighlight;
			bool isActive = isHover && Input.GetMouseButton(0);


			if (dropShadow == Vector2.zero) {
				style.Draw(element, lbl, isHover, isActive, false, false);
			} else {
				Color txtNormal = style.normal.textColor;
				Color txtActive = style.active.textColor;
				Color txtHover = style.hover.textColor;

				style.contentOffset += dropShadow;
				style.normal.textColor = Color.black;
				style.active.textColor = Color.black;
				style.hover.textColor = Color.black;
				
				style.Draw(element, lbl, isHover, isActive, false, false);

				Texture2D bgNormal = style.normal.background;
				Texture2D bgActive = style.active.background;
				Texture2D bgHover = style.hover.background;
				style.normal.background = null;
				style.active.background = null;
				style.hover.background = null;

				style.normal.textColor = txtNormal;
				style.active.textColor = txtActive;
				style.hover.textColor = txtHover;

				style.contentOffset -= dropShadow;
				style.Draw(element, lbl, isHover, isActive, false, false);

				style.normal.background = bgNormal;
				style.active.background = bgActive;
				style.hover.background = bgHover;
			}
		} else {
			
			// * * * Dev-Note: This is working for clicking the button! (Surprisingly)
			return GUI.Button(clickArea,string.Empty,GUIStyle.none);
		}
		return false;
	}
	
	/// <summary>
	/// Static method to shortly display a disabled or enabled button with dropshadow style. Requires identifier of an existing and applicable Element2D object.
	/// No need to specify drop shadow settings, it assumes default and calculates the rect to draw the button with. No need to call ApplyGUIMatrix.
	/// </summary>
	public static bool DropShadowButton(string identifier, string label, GUIStyle style, bool disabled = false) {
		return DropShadowButton(identifier, Rectangle(identifier), label, style, Color.black, new Vector2(1f,1f), disabled);
	}

	/// <summary>
	/// call UpdateSelection to merely update the selected element.
	/// </summary>
	public static void UpdateSelection()
	{
		SelectionChanged();
	}

	/// <summary>
	/// Shifts the Element2D selection to a specific Element2D.
	/// </summary>
	public static void SelectionChanged() {
		List<Element2D>tempList = new List<Element2D>();
		GameObject[] gos = GameObject.FindGameObjectsWithTag("Element2D");
		foreach(GameObject o in gos) {
			Element2D e = o.GetComponent<Element2D>();
			if (e.wasClicked && !e.lockPosition) {
				tempList.Add(e);
			}
		}
		tempList.Sort(getMasterInEditor.elementSorter);
		if (tempList.Count > 0) {
			getMasterInEditor.editorSelection = tempList[0];
		} else {
			getMasterInEditor.editorSelection = null;
		}
	}

	/// <summary>
	/// This function traverses the entire hierarchy for Element2Ds.
	/// </summary>
	void OnResolutionChanged() {

		GameObject[] gos = GameObject.FindGameObjectsWithTag("Element2D");
		foreach (GameObject o in gos) {
			Element2D e = o.GetComponent<Element2D>();
			// Check if it's an element without a parent element (top parent)
			if (e.transform.parent == null || e.transform.parent.tag != "Element2D") {
				e.OnResolutionChanged(currentWidth, currentHeight);
			}
		}
		currentWidth = Screen.width;
		currentHeight = Screen.height;
	}
	
	void Update() {
		// Look for changes
		if(currentWidth != Screen.width || currentHeight != Screen.height)
			OnResolutionChanged();
	}
}
