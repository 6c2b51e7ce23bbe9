/*
 * AutoElement holds the drawing settings for one Element2D: its content type, alphas, highlight
 * and disabled content, style override and focus highlight. InterfaceAutoElements keeps a
 * serialized list of these entries and offers lookup, creation, removal, sorting and helpers that
 * classify entry types. In Awake it hands each entry to every InterfaceElement component on that
 * entry's Element2D game object. Find matches by reference and returns the first hit, so when
 * CreateAndAdd has added the same Element2D twice, Find and Expand only ever touch the earlier
 * entry.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AutoElement
{
    public Element2D element2D;
    public Type type = Type.None;
    public TextType textType = TextType.Text;
    public bool enabled = true;
    public DisableStyle disableStyle = DisableStyle.Tint;
    public MouseOver mouseOver = MouseOver.None;
    
    public GUIContent highlightContent;     // If assigned, the text/image to display when this element is highlighted
    public GUIContent disabledContent;      // If assigned, the text/image to display when this element is disabled
    public TextAnchor textAnchor = TextAnchor.MiddleCenter;
    public bool overrideStyle = false;      // Used to determine whether to use 'style' below
    public GUIStyle style;
    
    public InterfaceSceneDetail.Item sceneDetail;
    public string infoDetail;
    
    public float textAlpha = 1.0f;          // A value between 0.0f and 1.0f which controls the alpha value of any drawn text
    public float imageAlpha = 1.0f;         // A value between 0.0f and 1.0f which controls the alpha value of any drawn image
    
    public bool expand;
    public Texture2D focusHighlightTexture;   // A texture highlighting this element
    public Rect focusHighlightRect;           // The rectangle to draw the focus highlight texture into
    /// <summary>
    /// The screen draws the focus highlight only when this is above zero and focusHighlightTexture
    /// is assigned.
    /// </summary>
    public float focusHighlightAlpha = 0.0f;  // A value between 0.0f and 1.0f indicating the opacity of the focus highlight texture
    
    public enum TextType
    {
        Text,
        Title
    }
    
    public enum Type
    {
        None,
        Image,
        Text,
        Title,
        TextImage,
        SceneDetail,
        SceneDetailImage,
        InfoDetail
    }
    
    public enum DisableStyle
    {
        Tint,
        None
    }
    
    public enum MouseOver
    {
        None,
        Scale
    }
}

public class InterfaceAutoElements : MonoBehaviour
{
    public List<AutoElement> elements;
    
    protected bool _enabled = true;
    
    /// <summary>
    /// Makes sure elements is non-null, so Count, Find and CreateAndAdd work on a component with no
    /// saved entries.
    /// </summary>
    public InterfaceAutoElements()
    {
        if (elements == null) {
            elements = new List<AutoElement>();
        }
    }
        
    public bool Enabled
    {
        get { return _enabled; }
        set { _enabled = value; }
    }
    
    public List<AutoElement> Elements
    {
        get { return elements; }
    }
    
    public int Count
    {
        get { return elements.Count; }
    }

    void Awake()
    {
        foreach(AutoElement e in elements) {
            // Only components on the Element2D's own game object are linked, not its children;
            // each entry needs element2D set because it is dereferenced here.
            var es = e.element2D.gameObject.GetComponents<InterfaceElement>();
            foreach (var ee in es) {
                ee.AutoElement = e;
            }
        }
    }
    
    public AutoElement Find(Element2D element)
    {
        return elements.Find(e => e.element2D == element);
    }
    
    public void Expand(Element2D element, bool state)
    {
        AutoElement e = Find(element);
        if (e != null) e.expand = state;
    }
    
    /// <summary>
    /// Orders by identifier with string.Compare, which is culture-sensitive and sorts a null
    /// identifier first; List.Sort is not stable, so entries with equal identifiers may swap.
    /// </summary>
    protected static int CompareElements(AutoElement a, AutoElement b)
    {
        return string.Compare(a.element2D.identifier, b.element2D.identifier);
    }
    
    public void Sort()
    {
        elements.Sort(CompareElements);
    }
    
    /// <summary>
    /// Returns null when the element is already listed, letting callers tell an existing entry from
    /// a new one.
    /// </summary>
    public AutoElement CreateAndAddUnique(Element2D element, AutoElement.Type type)
    {
        if (Find(element) == null) {
            return CreateAndAdd(element, type);
        }
        return null;
    }
    
    public AutoElement CreateAndAdd(Element2D element, AutoElement.Type type)
    {
        AutoElement e = new AutoElement();
        e.element2D = element;
        e.type = type;
        e.expand = false;
        elements.Add(e);
        return e;
    }
    
    public AutoElement CreateAndAdd()
    {
        // The entry has no element and Type.None, so AutoElementsGUI skips it until both are
        // filled in.
        return CreateAndAdd(null, AutoElement.Type.None);
    }
    
    public void Remove(AutoElement e)
    {
        elements.Remove(e);
    }
    
    public void Clear()
    {
        elements.Clear();
    }
    
    /// <summary>
    /// SceneDetail and InfoDetail count as text, while SceneDetailImage counts only as an image
    /// here.
    /// </summary>
    public static bool TypeHasText(AutoElement.Type type)
    {
        return type == AutoElement.Type.Text || type == AutoElement.Type.Title || 
            type == AutoElement.Type.TextImage || type == AutoElement.Type.SceneDetail ||
                type == AutoElement.Type.InfoDetail;
    }
    
    public static bool TypeHasImage(AutoElement.Type type)
    {
        return type == AutoElement.Type.Image || type == AutoElement.Type.TextImage ||
            type == AutoElement.Type.SceneDetailImage;
    }
    
    public static bool TypeHasTextOrImage(AutoElement.Type type)
    {
        return TypeHasText(type) || TypeHasImage(type);
    }
    
    /// <summary>
    /// Image presence decides first, then text. For example, an image plus text "Play" gives
    /// TextImage, and no image with text on identifier "mainTitle" upper-cases to "MAINTITLE" and
    /// gives Title. Empty text and no image gives None.
    /// </summary>
    public static AutoElement.Type AutoType(Element2D e)
    {
        if (e.content.image != null) {
            if (e.content.text.Length > 0) {
                return AutoElement.Type.TextImage;
            } else {
                return AutoElement.Type.Image;
            }
        } else if (e.content.text.Length > 0) {
            if (e.identifier.ToUpper().IndexOf("TITLE") >= 0)
                return AutoElement.Type.Title;
            else
                return AutoElement.Type.Text;
        } else {
            return AutoElement.Type.None;
        }
    }
}
