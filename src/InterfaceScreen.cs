using UnityEngine;

/// <summary>
/// This class is a base class for all interface screens.  In practice, you're likely
/// to use <see cref="MultipleChoiceInterfaceScreen"/> or <see cref="PaperInterfaceScreen"/>
/// for your derived class.  Note that this class *is* a <see cref="MonoBehaviour"/>
/// class.  It describes a collection of interface elements which share a common behavior --
/// for instance, all the items in an title screen or a main menu screen.
/// </summary>
public class InterfaceScreen : MonoBehaviour
{
    public InterfaceAutoElements[] autoElements;
    public GameObject[] activateObjects;
    public GameObject[] deactivateObjects;

    protected Interface iface;
    protected InterfaceElement[] elements;
    protected InterfaceSceneDetail sceneDetail;
    protected InterfaceKeyGrid keyGrid;
    
	///////////////////////////////////////////
    // Constructor //
    ///////////////////////////////////////////

    public InterfaceScreen()
    {
        sceneDetail = new InterfaceSceneDetail();
    }
    
    //////////////////////////////////////////
    // Properties //
    //////////////////////////////////////////
    
    public InterfaceSceneDetail Detail
    {
        get { return sceneDetail; }
        set { sceneDetail = value; }
    }
    
    //////////////////////////////////////////
    // Other code //
    //////////////////////////////////////////
    
    public virtual void OnOpen()
    {
        if (keyGrid != null) {
            keyGrid.Init();
        }
        foreach (InterfaceElement e in elements) {
            e.OnScreenStateChange(true);
        }
    }
    
    public virtual void OnClose()
    {
        foreach (InterfaceElement e in elements) {
            e.OnScreenStateChange(false);
        }
    }
    
    /// <summary>
    /// Unity3d callback: Called once per screen, after other objects are initialized.  The base
    /// class uses this method cache a reference to the interface object and to cache the list
    /// of elements.
    /// </summary>
    private void Start()
    {
        iface = (Interface)FindObjectOfType(typeof(Interface));
        elements = GetComponentsInChildren<InterfaceElement>();
        keyGrid = gameObject.GetComponent<InterfaceKeyGrid>();
    }
    
    public static void DumpText(Element2D e, GUIStyle style, bool dropShadow, Interface iface)
    {
        if (dropShadow) {
            Master2D.TextWithDropShadow(e.identifier, iface.translator.Translate(e.content.text),
                style, Color.black, iface.styles.dropShadowOffset);
        } else {
            GUI.Label(e.rect, iface.translator.Translate(e.content.text), style);
        }
    }
    
    private void DumpText(AutoElement e, GUIStyle style, bool dropShadow, bool highlight)
    {
        float alpha = GUI.color.a;
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, e.textAlpha);
        string txt = highlight && e.highlightContent.text.Length > 0 ? e.highlightContent.text : e.element2D.content.text;
        if (dropShadow) {
            Master2D.TextWithDropShadow(e.element2D.identifier, iface.translator.Translate(txt),
                style, Color.black, iface.styles.dropShadowOffset);
        } else {
            GUI.Label(e.element2D.rect, iface.translator.Translate(txt), style);

        }
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
    }
    
    private void DumpImage(AutoElement e, bool highlight)
    {
        float alpha = GUI.color.a;
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, e.imageAlpha);
        if (!e.enabled && e.disabledContent.image != null) {
            GUI.DrawTexture(e.element2D.rect, e.disabledContent.image);
        } else if (highlight && e.highlightContent.image != null) {
            GUI.DrawTexture(e.element2D.rect, e.highlightContent.image);
        }
        else {
            Master2D.Image(e.element2D.identifier);
        }
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);

    }
    
    protected virtual void AutoElementsUpdate() {}
    
    public GUIStyle GetStyle(AutoElement e, InterfaceStyles.Style style)
    {
        if (e.overrideStyle) {
            return e.style;
        } else {
            TextAnchor anchor = InterfaceAutoElements.TypeHasText(e.type) ? e.textAnchor : TextAnchor.UpperLeft;
            return iface.AdjustStyle(style, anchor);
        }
    }

    protected virtual void AutoElementsGUI()
    {
        for(int j=0; j<autoElements.Length; ++j) {
            if (autoElements[j].Elements != null && autoElements[j].Enabled) {
                for(int i=0; i<autoElements[j].Elements.Count; ++i) {
                    AutoElement a = autoElements[j].Elements[i];
                    if (a.type == AutoElement.Type.None || a.element2D == null) continue;
                    Rect r = a.element2D.rect;
                    bool mouse = a.enabled && r.Contains(Event.current.mousePosition);
                    
                    switch (a.mouseOver) {
                    case AutoElement.MouseOver.Scale:
                        if (mouse) {
                            GUIUtility.ScaleAroundPivot(iface.styles.scale, new Vector2(r.x + r.width/2, r.y + r.height/2));
                        }
                        break;
                    }
                    
                    if (a.focusHighlightTexture != null && a.focusHighlightAlpha > 0.0f) {
                        Color c = Color.white;
                        c.a = a.focusHighlightAlpha;
                        GUI.color = c;
                        GUI.DrawTexture(a.focusHighlightRect, a.focusHighlightTexture);
                        GUI.color = Color.white;
                    }
                    
                    if (!a.enabled) {
                        switch (a.disableStyle) {
                        case AutoElement.DisableStyle.Tint:
                            GUI.color = iface.styles.disableTint;
                            break;
                        }
                    }
                    switch (a.type) {
                    case AutoElement.Type.Image:
                        DumpImage(a, mouse);
                        break;
                    case AutoElement.Type.Text:
                        DumpText(a, GetStyle(a, InterfaceStyles.Style.Text), true, mouse);
                        break;
                    case AutoElement.Type.Title:
                        DumpText(a, GetStyle(a, InterfaceStyles.Style.Title), true, mouse);
                        break;
                    case AutoElement.Type.TextImage:
                        DumpImage(a, mouse);
                        DumpText(a, GetStyle(a, InterfaceStyles.Style.Title), false, mouse);
                        break;
                    case AutoElement.Type.SceneDetailImage:
                        DumpImage(a, mouse);
                        a.element2D.content.text = sceneDetail.GetString(a.sceneDetail);
                        DumpText(a, GetStyle(a, a.textType == AutoElement.TextType.Text ? InterfaceStyles.Style.Text : InterfaceStyles.Style.Title), true, mouse);
                        break;
                    case AutoElement.Type.SceneDetail:
                        a.element2D.content.text = sceneDetail.GetString(a.sceneDetail);
                        DumpText(a, GetStyle(a, a.textType == AutoElement.TextType.Text ? InterfaceStyles.Style.Text : InterfaceStyles.Style.Title), true, mouse);
                        break;
                    case AutoElement.Type.InfoDetail:
                        a.element2D.content.text = iface.info == null ? string.Empty : (string)iface.info[a.infoDetail];
                        DumpText(a, GetStyle(a, InterfaceStyles.Style.Title), true, mouse);
                        break;
                    }
                    GUI.color = Color.white;
                    GUI.matrix = Matrix4x4.identity;
                }
            }
        }
    }
    
    /// <summary>
    /// This method is called whenever the resolution of the screen changes.  
    /// Classes which cache transformed versions
    /// of the rectangle described by their associated <see cref="Element2D"/> will
    /// need to override this method and compute new transformed rectangles.
    /// </summary>
    /// <param name="width">The new (current) screen width.</param>
    /// <param name="height">The new (current) screen height.</param>
    public virtual void OnResolutionChanged(int width, int height)
    {
        foreach(InterfaceElement e in elements) {
            e.OnResolutionChanged(width, height);
        }
    }
    
    //////////////////////////////////////////
    // Update and GUI //
    //////////////////////////////////////////
    
    protected void ElementsDoUpdate()
    {
        foreach(InterfaceElement e in elements) {
            if (e.Visible) {
                e.DoUpdate();
            }
        }
    }
    
    protected void ElementsDoGUI()
    {
        foreach(InterfaceElement e in elements) {
            if (e.Visible) {
                e.DoGUI();
            }
        }
    }

    /// <summary>
    /// This method is called at update time to process screen logic; by default, this
    /// method just delegates to <see cref="InterfaceElement.DoUpdate"/>, but derived
    /// classes should also use this method to update item animation and to check
    /// for keypress state changes.
    /// </summary>
	public virtual void DoUpdate() {
        AutoElementsUpdate();
        ElementsDoUpdate();
        if (keyGrid != null) {
            keyGrid.DoUpdate();
        }
    }
    
    /// <summary>
    /// This method is called as part of the OnGUI lifecycle.  By default, this
    /// method just delegates to <see cref="InterfaceElement.DoGUI"/>.
    /// </summary>
	public virtual void DoGUI() {
        AutoElementsGUI();
        ElementsDoGUI();
        if (keyGrid != null) {
            keyGrid.DoGUI();
        }
    }
}
