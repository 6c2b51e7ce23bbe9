using UnityEngine;

/// <summary>
/// A row of elements in a <see cref="InterfaceKeyGrid"/>.
/// </summary>
[System.Serializable]
public class ElementRow
{
    /// <summary>
    /// An array of all elements in this row.
    /// </summary>
    public InterfaceElement[] elements;
}

/// <summary>
/// This class organizes <see cref="InterfaceElement"/> objects into rows and columns
/// so that the user can navigate them using the arrow keys.  While a <see cref="InterfaceKeyGrid"/>
/// object is active, any component in <see cref="InterfaceScreen.elements"/> which
/// implements its own <see cref="InterfaceElement.OnKeyPress"/> will have its
/// behavior overriden; <see cref="InterfaceKeyGrid"/> takes over all keystrokes.
/// The proper way to allow the user to activate any given element is to register that element
/// in the <see cref="InterfaceKeyGrid"/>.
/// </summary>
///
/// Here is an example of a key grid.  As the user moves around, the active element
/// is highlighted:
///
/// <pre>
///   ****
///   *  *
///   *  *   *
///   ****   *   *
///          *****   *****
///           ***    *****
///           ***    *****
///           ***     ***
/// </pre>
/// 
public class InterfaceKeyGrid : MonoBehaviour
{
    public ElementRow[] rows;       ///< This keygrid's elements.
    public InterfaceElement autoFocusElement;  ///< If no element is focused, focus this one.
    public InterfaceElement defaultFocusElement;  ///< On 2D UI menus, the element where the selector normally starts (when you can't use the mouse to pick a position).
    
    protected int _row;                 ///< The row currently under focus in this key grid.
    protected int _col;                 ///< The column currently under focus in this key grid.
    protected int _lastRow = 0;         ///< The row which was under focus prior to the current one.
    protected int _lastCol = 0;         ///< The column which was under focus prior to the current one.
    protected Interface iface;
    protected bool arrowKeysOnly = false;   ///< If true, the user can only navigate with the keyboard arrows.
    
    protected int autoFocusRow = -1;
    protected int autoFocusCol = -1;
    protected int defaultFocusRow = -1;
    protected int defaultFocusCol = -1;
    
    /// <summary>
    /// A static variables indicating whether the user is using the mouse.
    /// </summary>
    protected static bool usingMouse = false;
    
    public bool ArrowKeysOnly {
        get { return arrowKeysOnly; }
        set { arrowKeysOnly = value; }
    }
    
    public int numRows {
        get { return rows.Length; }
    }
    
    public int numCols {
        get { return rows[_row].elements.Length; }
    }
    
    public InterfaceElement this[int row, int col] {
        get {
            if (row < 0 || row >= numRows || col < 0 || col >= rows[row].elements.Length) {
                return null;
            } else {
                return rows[row].elements[col];
            }
        }
    }
    
    public InterfaceElement CurrentElement {
        get {
            return this[_row, _col];
        }
    }
    

    public void PlaySound(InterfaceSounds.Sound sound)
    {
        if (iface != null) {
            iface.sounds.Play(sound);
        }
    }
    
    protected void FindInterfaceElement(InterfaceElement e, ref int row, ref int col)
    {
        for (int r=0; r<numRows; ++r) {
            for (int c=0; c<rows[r].elements.Length; ++c) {
                if (rows[r].elements[c] == e) {
                    row = r;
                    col = c;
                    return;
                }
            }
        }
        row = -1;
        col = -1;
        return;
    }
    
    /// <summary>
    /// Unity3d callback: Called once per screen, after other objects are initialized.  The <see cref="InterfaceKeyGrid"/>
    /// class uses this method to internally initialize itself.
    /// </summary>
    /// 
    /// 
    /// Note that the <see cref="InterfaceKeyGrid"/> doesn't activate any element.  This is
    /// done in anticipation of the <see cref="InterfaceScreen"/> class to call <see cref="Init"/>
    /// at a later point, which will properly activate one of the elements.
    ///
    public void Start()
    {
        _row = -1;
        _col = -1;
        _lastRow = 0;
        _lastCol = 0;
        usingMouse = false;
        iface = Interface.FindInParentOrGeneral(transform);
        
        FindInterfaceElement(autoFocusElement, ref autoFocusRow, ref autoFocusCol);
        FindInterfaceElement(defaultFocusElement, ref defaultFocusRow, ref defaultFocusCol);
    }
    
    private void DeactivateAll()
    {
        for (int r=0; r<numRows; ++r) {
            for (int c=0; c<rows[r].elements.Length; ++c) {
                rows[r].elements[c].SetFocus(false, true);
            }
        }
    }
    
    /// <summary>
    /// This method is called at the time the <see cref="InterfaceScreen"/> is activated. 
    /// Unless the mouse is in use, it focuses the auto-focus element if there is one,
    /// otherwise the current element of the key grid.
    /// </summary>
    public void Init()
    {
        arrowKeysOnly = false;
        
        if (usingMouse) {
            DeactivateAll();
        } else if (autoFocusRow >= 0 && autoFocusCol >= 0) {
            DeactivateAll();
            SetActiveElement(autoFocusRow, autoFocusCol);
        } else {
            InterfaceElement e = CurrentElement;
            if (e != null) {
                DeactivateAll();
                e.SetFocus(true, true);
            }
        }
    }
    
    /// <summary>
    /// This method is called as part of the update lifecycle.  It checks and processes
    /// changes to the keyboard state.
    /// </summary>
	public void DoUpdate()
    {
        bool mouse = false;
        if (usingMouse && Interface.AnyKeyboardKeyDown()) {
            if (defaultFocusRow >= 0 && defaultFocusCol >= 0) {
                SetActiveElement(defaultFocusRow, defaultFocusCol);
            } else {
                SetActiveElement(_lastRow, _lastCol);
                
            }
            usingMouse = false;
            mouse = true;
        }
        
        int horiz, vert;
        if (arrowKeysOnly) {
            horiz = Input.GetKeyDown(KeyCode.LeftArrow) ? -1 : Input.GetKeyDown(KeyCode.RightArrow) ? 1 : 0;
            vert = Input.GetKeyDown(KeyCode.DownArrow) ? -1 : Input.GetKeyDown(KeyCode.UpArrow) ? 1 : 0;
        } else {    
            horiz = Interface.GetAxis(Interface.Axis.Horizontal);
            vert = Interface.GetAxis(Interface.Axis.Vertical);
        }
        
        bool play = false;
        if (vert > 0) {
            play = SetActiveElementRelative(-1, 0);
        }
        if (vert < 0) {
            play = SetActiveElementRelative(1, 0);
        }
        if (horiz < 0) {
            play = SetActiveElementRelative(0, -1);
        }
        if (horiz > 0) {
            play = SetActiveElementRelative(0, 1);
        }
        if (play) {
            PlaySound(InterfaceSounds.Sound.MoveFocus);
        }
        
        if (!mouse && !usingMouse && Input.GetButtonDown("Jump")) {
            InterfaceElement e;
            if ((e = CurrentElement) != null) {
                PlaySound(InterfaceSounds.Sound.Click);
                e.DoAction();
            }
        }
    }
    
    protected bool ElementClick(InterfaceElement e, int button)
    {
        if (e.ClickToFocus) {
            return Input.GetMouseButtonDown(button);
        } else {
            return true;
        }
    }
    
    /// <summary>
    /// This method is called as part of the OnGUI lifecycle.  It checks and processes
    /// changes to the mouse state.
    /// </summary>
    public void DoGUI()
    {
        if (Interface.MouseMoved()) {
            usingMouse = true;
        }
        if (usingMouse) {
            int fr = -1;
            int fc = -1;
            for (int r=0; r<numRows; ++r) {
                for (int c=0; c<rows[r].elements.Length; ++c) {
                    if (rows[r].elements[c].MouseInside && ElementClick(rows[r].elements[c],0)) {
                        fr = r;
                        fc = c;
                        break;
                    }
                }
                if (fr >= 0 && fc >= 0) {
                    break;
                }
            }
            if (fr >= 0 && fc >= 0 || (defaultFocusRow < 0 && defaultFocusCol < 0)) {
                SetActiveElement(fr, fc);
            } else {
                SetActiveElement(defaultFocusRow, defaultFocusCol);
            }
            if (fr >= 0) _lastRow = fr;
            if (fc >= 0) _lastCol = fc;
        }
    }
    
    private bool SetActiveElementRelative(int dr, int dc)
    {
        if (dr == 0 && dc == 0) return false;
        
        int nr = Utils.ClampInt(_row + dr, 0, numRows-1);
        int nc = Utils.ClampInt(_col + dc, 0, rows[nr].elements.Length-1);
        
        return SetActiveElement(nr, nc);
    }
    
    private bool SetActiveElement(int row, int col)
    {
        if (row == _row && col == _col) {
            return false;
        }
        
        InterfaceElement e = CurrentElement;
        if (e != null) {
            e.SetFocus(false, false);
        }
        
        _lastRow = _row;
        _lastCol = _col;
        _row = row;
        _col = col;
        
        e = CurrentElement;
        if (e != null) {
            e.SetFocus(true, false);
        }
        
        return true;
    }
}
