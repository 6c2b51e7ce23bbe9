using UnityEngine;
using System.Collections;

/// <summary>
/// This class is used to manage game interfaces.  Typically the game will have two
/// interface objects, each one drawing to a different camera and containing different screens.
/// When Interface receives an update callback, it calls <see cref="InterfaceScreen.DoUpdate"/>
/// for the current screen.  When it receives a GUI callback, it calls
/// <see cref="InterfaceScreen.DoGUI"/> for the current screen.
/// </summary>
public class Interface : MonoBehaviour
{
    /// <summary>
    /// This enum defines the different types of axes
    /// that we support. Vertical and horizontal allow the player to
    /// control menus with the keyboard, mouse X and Y allows them to control
    /// menus with the mouse.
    /// </summary>
    public enum Axis {
        Vertical,
        Horizontal,
        MouseX,
        MouseY
    }
    
    /// <summary>
    /// This enum defines transitions used by <see cref="SetScreen"/>.
    /// </summary>
    public enum Transition {
        Instant, Fade
    }
    
    /// <summary>
    /// This is the screen that will be displayed the first time
    /// <see cref="Start"/> is called. Once that happens screens must
    /// be opened using <see cref="SetScreen"/>.
    /// </summary>
    public InterfaceScreen startScreen;
    
    /// <summary>
    /// This is the transition used when <see cref="startScreen"/> is opened
    /// by <see cref="Start"/>.
    /// </summary>
    public Transition startTransition = Transition.Fade;
    
    /// <summary>
    /// This is an external game info object which this Interface object
    /// should use.
    /// </summary>
    public Info info;
    
    /// <summary>
    /// This lists the subjects that this interface will translate.
    /// The first element in this list is considered to be the default
    /// subject.
    /// </summary>
    public string[] translatorSubjects = new string[] {"interface"};
    
    public float interfaceFadeTime = 0.3f;
    public float interfaceFocusHighlightFadeTime = 0.2f;
    
    protected static string[] axisNames = new string[] {"Vertical", "Horizontal", "Mouse X", "Mouse Y"};
    protected static int[] axisSigns = new int[4];
    protected static float[] axisLastValues = new float[4];
    
    public InterfaceSounds sounds;
    public InterfaceStyles styles;
    
    protected InterfaceScreen currentScreen;
    protected InterfaceScreen lastScreen;
    protected ManagedClip snd_music;
    protected AudioSource musicAudioSource;
    protected bool disabled;
    protected static Interface instance;
    
    /// <summary>
    /// Sets the Interface object to be "enabled".
    /// </summary>
    public void Enable()
    {
        disabled = false;
    }
    
    /// <summary>
    /// Sets the Interface object to be "disabled".  In this state, the interface object
    /// will not call <see cref="InterfaceScreen.DoUpdate"/> or
    /// <see cref="InterfaceScreen.DoGUI"/>.  Disabling an Interface object can be used
    /// to lock the user out of the interface while showing a separate game such as pop-up
    /// web player games.
    /// </summary>
    public void Disable()
    {
        disabled = true;
    }
    
    protected int resW = 0;
    protected int resH = 0;
    
    protected Translator[] translators;        // A list of translators associated with this interface
    protected int currentTranslator;           // The current translator
    
    //////////////////////////////////////////////
    // Translator support //
    //////////////////////////////////////////////
    
    /// <summary>
    /// This property returns the current translator object.  This
    /// object is used by <see cref="InterfaceScreen"/> and elements to
    /// obtain translated strings.
    /// </summary>
    public Translator translator
    {
        get {
            return translators[currentTranslator];
        }
    }
    
    /// <summary>
    /// This method sets the currently active translator.  If the translation
    /// subject identified by id was already specified in
    /// <see cref="translatorSubjects"/>, then it is simply used as the current
    /// translator object.  Otherwise, if loadIfNecessary is true, it is added
    /// to the translatorSubjects and then set as the current translator.
    /// </summary>
    /// <param name="id">The identifier of the translation subject to activate.</param>
    /// <param name="loadIfNecessary">If true, a translation subject is loaded if
    /// necessary.</param>
    public void SetTranslator(string id, bool loadIfNecessary)
    {
        int i = System.Array.IndexOf(translatorSubjects, id);
        if (i >= 0) {
            currentTranslator = i;
        }
        else if (loadIfNecessary) {
            int newind = translatorSubjects.Length;
            System.Array.Resize(ref translatorSubjects, newind + 1);
            System.Array.Resize(ref translators, newind + 1);
            translatorSubjects[newind] = id;
            translators[newind] = Languages.GetTranslator(id);
            currentTranslator = newind;
        }
    }
    
    /// <summary>
    /// Return the current translator subject -- equivalent to translatorSubjects[currentTranslator].
    /// </summary>
    public string CurrentTranslatorSubject()
    {
        return translatorSubjects[currentTranslator];
    }
    
    /// <summary>
    /// Finds an <see cref="Interface"/> component within a parent object.  This method
    /// first uses <see cref="Utils.GetComponentInParents{T}"/> to find such a component.  If that
    /// fails to find a component, then it tries to find any <see cref="Interface"/> component in
    /// the scene.  As such, this method should generally succeed... so long as at least one
    /// <see cref="Interface"/> component has been created.
    /// </summary>
    /// <returns>The interface.</returns>
    /// <param name="t">The <see cref="UnityEngine.Transform"/> whose parents should be searched.</param>
    public static Interface FindInParentOrGeneral(Transform t)
    {
        Interface iface = Utils.GetComponentInParents<Interface>(t);
        if (iface == null) {
            iface = (Interface)FindObjectOfType(typeof(Interface));
        }
        return iface;
    }
    
    /// <summary>
    /// Unity3d callback: This callback is invoked once, after all other objects are initialized.
    /// In it, the interface object allocates the translator objects specified in its <see cref="translatorSubjects"/>
    /// property and then opens the initial screen specified in its <see cref="startScreen"/> property.
    /// </summary>
    private void Start()
    {
        resW = UnityEngine.Screen.width;
        resH = UnityEngine.Screen.height;
        
        translators = new Translator[translatorSubjects.Length];
        for (int i = translators.Length-1; i >= 0; --i) {
            translators[i] = Languages.GetTranslator(translatorSubjects[i]);
        }
        
        sounds.Initialize();
        GameSettings.Load();
        
        currentTranslator = 0;
        
        if (currentScreen == null && startScreen != null) {
            SetScreen(startScreen, startTransition);
        }
    }
    
    /// <summary>
    /// This method enables or disables the renderers, GUI texts and GUI textures of each
    /// game object in gos and of their children.  Note that the game object itself remains 'active'.
    /// </summary>
    private void SetGameObjectStates(GameObject[] gos, bool enabled)
    {
        if (gos != null) {
            foreach (GameObject go in gos) {
                if (go != null) {
                    Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
                    GUIText[] texts = go.GetComponentsInChildren<GUIText>();
                    GUITexture[] textures = go.GetComponentsInChildren<GUITexture>();
                    foreach (Renderer rend in renderers) { rend.enabled = enabled; }
                    foreach (GUIText text in texts) { text.enabled = enabled; }
                    foreach (GUITexture tex in textures) { tex.enabled = enabled; }
                }
            }
        }
    }
    
    /// <summary>
    /// This method sets the current screen -- if it is not already the current screen.  First
    /// the current screen's <see cref="InterfaceScreen.OnClose"/> method is called, then the new
    /// screen's <see cref="InterfaceScreen.OnOpen"/> method is called.  Screen transitions
    /// may include a fade-to-black and a fade-to-screen effect by specifying
    /// <see cref="Transition.Fade"/> (or belay the effect by specifying
    /// <see cref="Transition.Instant"/>).
    /// </summary>
    public void SetScreen(InterfaceScreen screen, Transition transition)
    {
        if (currentScreen == screen) return;
        
        if (currentScreen != null && transition == Transition.Fade) {
            FadeOut(interfaceFadeTime);
        }
        if (screen != null) {
            SetGameObjectStates(screen.deactivateObjects, false);
            SetGameObjectStates(screen.activateObjects, true);
            if (currentScreen != null) currentScreen.OnClose();
            lastScreen = currentScreen;
            currentScreen = screen;
            OnResolutionChanged();
            currentScreen.OnOpen();
            if (transition == Transition.Fade) {
                FadeIn(interfaceFadeTime);
            }
        }
        else {
            if (currentScreen != null) currentScreen.OnClose();
            lastScreen = null;
            currentScreen = null;
        }
    }
    
    /// <summary>
    /// Gets the current interface screen.  The returned object will be the last screen
    /// successfully set using <see cref="SetScreen"/> or <c>null</c> if no screens are
    /// currently active.
    /// </summary>
    public InterfaceScreen Screen { get { return currentScreen; } }
    public InterfaceScreen LastScreen { get { return lastScreen; } }
    
    public static Coroutine FadeIn(float time) {
        Fader.Maxxed();
        return Fader.FadeIn(time);
    }
    public static Coroutine FadeOut(float time) {
        Fader.color = Color.black;
        Fader.Clear();
        return Fader.FadeOut(time);
    }
    
    public GUIStyle AdjustStyle(InterfaceStyles.Style style, TextAnchor anchor) {
        GUIStyle ostyle = styles.Fetch(style);
        AdjustStyle(styles, ref ostyle, anchor);
        return ostyle;
    }
    public GUIStyle AdjustStyle(InterfaceStyles.Style style, TextAnchor anchor, bool wordWrap) {
        GUIStyle ostyle = new GUIStyle(styles.Fetch(style));
        AdjustStyle(styles, ref ostyle, anchor);
        ostyle.wordWrap = wordWrap;
        return ostyle;
    }
    public static void AdjustStyle(InterfaceStyles styles, ref GUIStyle style, TextAnchor anchor) {
        style.alignment = anchor;
        if (anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.MiddleRight) {
            style.contentOffset = styles.middleAlignOffset;
        } else {
            style.contentOffset = styles.normalOffset;
        }
    }
    public Texture2D GetTexture(InterfaceStyles.Style style) {
        return styles.Fetch(style).normal.background;
    }
    public Texture2D GetTexture(InterfaceTextures.Texture tex) {
        return styles.textures.Fetch(tex);
    }
    
    /// <summary>
    /// Called when a new menu option is chosen, to reset pressed keys.
    /// </summary>
    public static void ResetAxes() {
        for (int i = 0; i < axisSigns.Length; ++i) {
            axisLastValues[i] = Input.GetAxisRaw(axisNames[i]);
            if (axisLastValues[i] < 0) {
                axisSigns[i] = -1;
            } else if (axisLastValues[i] > 0) {
                axisSigns[i] = 1;
            } else {
                axisSigns[i] = 0;
            }
        }
    }
    
    public static bool MouseMoved() {
        return GetAxis(Axis.MouseX) != 0 || GetAxis(Axis.MouseY) != 0;
    }
    public static bool AnyKeyboardKeyDown() {
        return Input.anyKeyDown && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2);
    }
    
    /// <summary>
    /// Returns a value representing what button has been pushed (down, up, left, right).
    /// </summary>
    /// <returns>0 if no key pressed, -1 for left or down, 1 for right or up.</returns>
    /// <param name="axis">Different axes may be different control axes.</param>
    public static int GetAxis(Axis axis) {
        int iaxis = (int)axis;
        float raw = Input.GetAxisRaw(axisNames[iaxis]);
        
        int toret = 0;
        if (Mathf.Abs(axisLastValues[iaxis]) < Mathf.Abs(raw)) {
            if (raw < 0) {
                toret = -1;
            }
            else if (raw > 0) {
                toret = 1;
            }
        }
        axisLastValues[iaxis] = raw;
        
        if (toret != axisSigns[iaxis]) {
            axisSigns[iaxis] = toret;
            return toret;
        }
        return 0;
    }
    
    /// <summary>
    /// Returns true if either the key or the button have been pushed. Key must be a valid
    /// KeyCode, button may be empty to specify a lack of button.
    /// </summary>
    public static bool Pressed(KeyCode key, string button) {
        return Input.GetKeyDown(key) || (button.Length > 0 && Input.GetButtonDown(button));
    }
    
    /// <summary>
    /// Wrapper around GUI.Button.
    /// </summary>
    public bool Button(string identifier, string label) {
        return Button(Master2D.GetElement2D(identifier), label);
    }
    
    public bool Button(Element2D e, string label) {
        return GUI.Button((e.rect), label, GUI.skin.button);
    }
    
    /// <summary>
    /// If an application needs to block until the interface has no active screen,
    /// it can use this method; it returns a Coroutine which completes when currentScreen is
    /// null (or when the Coroutine is stopped by whatever means).
    /// </summary>
    /// <example>
    /// IEnumerator Start()
    /// {
    ///    SetInterfaceScreen(someNewScreen);
    ///    yield return instance.WaitForInterfaceToStop();
    /// }
    /// </example>
    public Coroutine WaitForInterfaceToStop() {
        return StartCoroutine("WaitForInterfaceToStopImpl");
    }
    private IEnumerator WaitForInterfaceToStopImpl() {
        while (currentScreen != null) {
            yield return null;
        }
    }
    
    public bool ResolutionChanged {
        get {return UnityEngine.Screen.width != resW || UnityEngine.Screen.height != resH;}
    }
    private void OnResolutionChanged() {
        if (currentScreen != null) {
            currentScreen.OnResolutionChanged(UnityEngine.Screen.width, UnityEngine.Screen.height);
        }
    }
    
    /// <summary>
    /// Unity3d callback: Called once per frame; checks for changes  in the display resolution
    /// and notifies all elements when they happen.  This method checks
    /// <see cref="ResolutionChanged"/> every frame, so don't override it. 
    /// (Use <see cref="OnResolutionChanged"/> instead).
    /// </summary>
    private void LateUpdate() {
        if (ResolutionChanged) {
            OnResolutionChanged();
            resW = UnityEngine.Screen.width;
            resH = UnityEngine.Screen.height;
        }
    }
    
    /// <summary>
    /// Unity3d callback: Called once per frame; delegates a call to
    /// <see cref="InterfaceScreen.DoUpdate"/> for the current screen.
    /// </summary>
    private void Update() {
        if (currentScreen != null && !disabled) {
            currentScreen.DoUpdate();
        }
    }
    
    /// <summary>
    /// Unity3d callback: Called for GUI events; delegates a call to
    /// <see cref="InterfaceScreen.DoGUI"/> for the current screen.
    /// </summary>
	private void OnGUI() {
        if (currentScreen != null && !disabled) {
            currentScreen.DoGUI();
        }
    }
    
    //////////////////////////////////////////////
    // Multiple Interface Objects //
    //////////////////////////////////////////////
    
    /// <summary>
    /// Invokes the <see cref="Enable"/> method for all <see cref="Interface"/> components
    /// in the scene.
    /// </summary>
    public static void EnableAllInterfaces() {
        Interface[] ifaces = (Interface[]) FindObjectsOfType(typeof(Interface));
        for (int i = ifaces.Length-1; i >= 0; --i) ifaces[i].Enable();
    }
    
    /// <summary>
    /// Invokes the <see cref="Disable"/> method for all <see cref="Interface"/> components
    /// whose <see cref="UnityEngine.GameObject"/> is not on the specified layer.
    /// </summary>
    public static void DisableInterfacesNotInLayer(string layer) {
        Interface[] ifaces = (Interface[]) FindObjectsOfType(typeof(Interface));
        for (int i = ifaces.Length-1; i >= 0; --i) {
            if (LayerMask.LayerToName(ifaces[i].gameObject.layer) != layer) {
                ifaces[i].Disable();
            }
        }
    }
}
