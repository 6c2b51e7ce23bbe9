using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class Element2D : MonoBehaviour
{
    // CHANGE THIS TO MAKE YOUR 2D GUI WHATEVER IT NEEDS TO BE
    public StyleType style;

    // CHANGE THIS TO MAKE YOUR CONTENT DRAW RELATIVE TO THE RECT. IT MUST BE UNIQUE!!!
    //
    // Depth can be used to automatically sort the rects. Rects that are higher up are drawn
    // over rects that are lower down. Try to keep this value in sync with the rect sorting
    public string identifier = "enter GUI element name here";
    public int depth;
    public bool lockPosition;
    public bool hide;

    // DATA CONTAINER FOR VARIOUS SETTINGS
    // POSITION, CONTENT, ANCHORS, DOCKING, ROTATION, SCROLLVIEW
    public Rect rect = new Rect( 100, 100, 100, 100 );
    public GUIContent content = new GUIContent();
    public Aspect aspectSettings = new Aspect();
    public RotationSettings rotation = new RotationSettings();
    public TableSettings tableSettings = new TableSettings();
    
    // SHOULD THE ELEMENT BE AUTOMATICALLY NAMED
    // IN THE GAMEOBJECT HIERARCHY, BASED ON ITS IDENTIFIER?
    public bool autoName = true;

    // SHOULD THE IMAGE BE AUTOMATICALLY SCALED 
    // BACK TO ITS FULL DIMENSIONS?
    public bool autoScale = true;

    // SETTINGS FOR MASTER2D
    // CLICK HANDLING, EDITOR UPDATING AND SORTING
    private string idHistory = string.Empty;
    private float _ct = -100;
    private Vector2 selectionPointRelative, selectionPointAbsolute; 
    private Vector2 baseVector, baseSide;
    private float baseAngle;
    private Rect selectionRect;
    private bool anchorMode, rotationMode;
    private bool _wc = false;

    // USED TO DETECT IMAGE CHANGES FOR AUTOSCALING
    [HideInInspector]
    public Texture imageHistory;

    // SCREEN SIZE, FOR IN-GAME RESOLUTION SCALING.
    // DEFAULTS TO THE CURRENT SIZE WHEN CREATED
    public int screenWidth = -1;
    public int screenHeight = -1;

    // HOVER SCALING
    private bool contained = false;
    private float currentScale = 1;

    // GETTERS
    public float clickTime { get { return _ct; } }
    public bool wasClicked { get { return _wc; } }
    public bool selected { get { return ( Element2D )Master2D.selection == this; } }

	void Awake ()
	{
        // NEVER LET IT BE 0. SET TO CURRENT SCREEN RESOLUTION BY DEFAULT
        if( screenWidth < 0 ) screenWidth = Screen.width;
        if( screenHeight < 0 ) screenHeight = Screen.height;

        // SIMPLY DISABLE THIS UPDATE FUNCTION AT RUNTIME TO SAVE PERFORMANCE
        // WE DON'T NEED IT ANYWAY
        if( Application.isPlaying ) enabled = false;
	}

    public void CheckPersistence()
    {
    }

    // WE DO THIS TO GET ACCESS TO 'active'
    private void RefreshGraphic()
    {
        transform.position += Vector3.zero;
    }

    private void CheckSelection()
    {
        if( rect.Contains( Event.current.mousePosition ) )
        {
            _wc = true;
            _ct = Time.realtimeSinceStartup;

            selectionPointAbsolute = Event.current.mousePosition;
            selectionPointRelative = selectionPointAbsolute - new Vector2( rect.x, rect.y );
            selectionRect = rect;
        } else _wc = false;

        Master2D.UpdateSelection();
    }

    private void PerformEditorInteract()
    {
        Vector3 mpos = ( Vector3 )Event.current.mousePosition;
        Rect origbbx = rect;

        bool leftCorner = ( selectionPointRelative.x <= Master2D.manipulatorStyle.border.left );
        bool rightCorner = ( selectionPointRelative.x >= selectionRect.width - Master2D.manipulatorStyle.border.right );

        bool bottomCorner = ( selectionPointRelative.y <= Master2D.manipulatorStyle.border.bottom );
        bool topCorner = ( selectionPointRelative.y >= selectionRect.height - Master2D.manipulatorStyle.border.top );

        // RESIZE FROM LEFT CORNERS
        if( leftCorner )
        {
            rect.xMin = Mathf.Min( rect.xMax - Master2D.manipulatorStyle.border.left - Master2D.manipulatorStyle.border.right, 
                selectionRect.xMin + mpos.x - selectionPointAbsolute.x );
        }
        // RESIZE FROM RIGHT CORNERS
        else if( rightCorner )
        {
            rect.xMax = Mathf.Max( rect.xMin + Master2D.manipulatorStyle.border.left + Master2D.manipulatorStyle.border.right,
              selectionRect.xMax + mpos.x - selectionPointAbsolute.x );
        }

        // RESIZE FROM TOP CORNERS
        if( bottomCorner )
        {
            rect.yMin = Mathf.Min( rect.yMax - Master2D.manipulatorStyle.border.top - Master2D.manipulatorStyle.border.bottom,
                selectionRect.yMin + mpos.y - selectionPointAbsolute.y );
        }
        // RESIZE FROM BOTTOM CORNERS
        else if( topCorner )
        {
            rect.yMax = Mathf.Max( rect.yMin + Master2D.manipulatorStyle.border.top + Master2D.manipulatorStyle.border.bottom,
                 selectionRect.yMax + mpos.y - selectionPointAbsolute.y );
        }

        // ELSE JUST MOVE
        if( !leftCorner && !rightCorner && !topCorner && !bottomCorner )
        {
            rect.x = mpos.x - selectionPointRelative.x;
            rect.y = mpos.y - selectionPointRelative.y;
        }

        // NOW ADJUST ALL CHILDREN
        UpdateChildren( origbbx, rect );
    }

    //
    // COORDINATE OPERATIONS
    //
    public static Vector2 TransformToRect( Vector2 vec, Rect bbx )
    {
        return new Vector2( ( vec.x - bbx.x ) / bbx.width, ( vec.y - bbx.y ) / bbx.height );
    }

    // CREATES A SET OF DISCRETE VALUES, DIVIDING 0-1.0 INTO 3 EQUAL PARTS
    private float SetVal( float x )
    {
        if( x <= 0.25f ) return 0.0f;
        if( x < 0.75f ) return 0.5f;
                        return 1.0f;
    }

    private Vector2 GetAnchorValue( Vector2 click, PivotType type )
    {
        Vector2 res = new Vector2();

        // DISCRETE
        if( type == PivotType.fixedAlign )
        {
            res.x = SetVal( Mathf.Clamp01( click.x ) );
            res.y = SetVal( Mathf.Clamp01( click.y ) );
        }

        // FREE
        else if( type == PivotType.freeAlign ) res = click;

        return res;
    }

    private void SetAnchor()
    {
        Vector2 apoint = TransformToRect( Event.current.mousePosition, rect );
        aspectSettings.anchor.anchorPoint = GetAnchorValue( apoint, aspectSettings.anchor.anchorType );
    }

    private void SetRotation()
    {
        Vector2 rpoint = TransformToRect( Event.current.mousePosition, rect );

        // CLICK EVENT
        if( ( Event.current.type == EventType.mouseDown ) || ( Event.current.type == EventType.mouseDrag ) )
        {
            // RIGHT CLICK->SET PIVOT POINT
            if( Event.current.button == 1 ) rotation.pivot = GetAnchorValue( rpoint, rotation.type );

            // SET NEW ANGLE
            else
            {
                // THE CURRENT DIRECTION FROM PIVOT
                Vector2 dir = ( Vector2 )Vector3.Normalize( rpoint - rotation.pivot );

                // IS THIS THE FIRST CLICK EVENT?-save the base vector
                if( Event.current.type == EventType.mouseDown )
                {
                    baseVector = dir;
                    baseSide = ( Vector2 )Vector3.Cross( baseVector, Vector3.forward ).normalized;
                    baseAngle = rotation.angle;
                }
                // ELSE DETECT ANGLE CHANGE
                else
                {
                    // DETERMINE DIRECTION
                    float posneg = ( Vector2.Dot( baseSide, dir ) > 0 ) ? -1.0f : 1.0f;

                    // REGULAR DIFFERENCE
                    rotation.angle = baseAngle + posneg * Vector3.Angle( dir, baseVector );
                }
            }
        }
    }

    private void UpdateNaming()
    {
        if( identifier == "enter GUI element name here" ) name = "Element2D (REQUIRES IDENTIFIER)";
        else name = "Element2D (" + identifier + ")";
        idHistory = identifier;
    }

    private void DoInteraction()
    {
        rotationMode = Event.current.alt;
        if( !rotationMode && ( Event.current.type == EventType.mouseDown ) && ( Event.current.button == 1 ) ) anchorMode = true;

        // IS ANCHOR MODE?
        if( selected && anchorMode && ( aspectSettings.anchor.anchorType != PivotType.none ) ) SetAnchor( );

        // ROTATION MODE? (ALLOW OVERLAP WITH ANCHOR MODE)
        else if( selected && rotationMode ) SetRotation( );

        // NORMAL EDIT
        else
        {
            if( Event.current.type == EventType.mouseDown ) CheckSelection( );
            if( selected && ( Event.current.type == EventType.mouseDrag ) ) PerformEditorInteract( );
        }
        // CANCEL ANCHOR MODE
        if( Event.current.type == EventType.mouseUp ) anchorMode = false;
    }

    //
    // HOVER SUPPORT
    //
    private void SetHoverState( bool state, float scale, float time )
    {
        contained = state;
        StopAllCoroutines( );
        StartCoroutine( ScaleTo( state ? scale : 1, time ) );
    }

    IEnumerator ScaleTo( float to, float time )
    {
        float startTime = Time.realtimeSinceStartup;
        float from = currentScale;

        // SCALE TO THE NEW POSITION
        while( Time.realtimeSinceStartup - startTime < time )
        {
            currentScale = Mathf.Lerp( from, to, ( Time.realtimeSinceStartup - startTime ) / time );
            yield return 1;
        }

        // SET FINAL FRAME
        currentScale = to;
    }

    private void CheckScaleMatrix( float scale, float time )
    {
        bool iscontained = rect.Contains( Event.current.mousePosition );
        if( iscontained != contained ) SetHoverState( iscontained, scale, time );
    }

    private void SetScaleMatrix()
    {
        if( currentScale != 1 ) GUIUtility.ScaleAroundPivot( new Vector2( currentScale, currentScale ),
            new Vector2( rect.x + rotation.pivot.x * rect.width, rect.y + rotation.pivot.y * rect.height ) );
    }

    //
    // ROTATION
    //
    public void SetGUIMatrix()
    {
        if( rotation.angle != 0 ) GUIUtility.RotateAroundPivot( rotation.angle, 
            new Vector2( rect.x + rotation.pivot.x * rect.width, rect.y + rotation.pivot.y * rect.height ) );
    }

    //
    // OVERLOADED VERSION WITH SCALE SUPPORT
    //
    public void SetGUIMatrix( float scale, float time )
    {
        SetGUIMatrix();
        SetScaleMatrix();
        CheckScaleMatrix( scale, time );
    }

    //
    // SET EDITOR DEPTH
    //
    public void SetDepth()
    {
        GUI.depth = depth;
    }

    private void DrawContent()
    {
        // SET GUI STATE
        SetDepth();
        SetGUIMatrix();
        
        switch( style )
        {
            default:
                GUI.Label( rect, content, Master2D.StyleEditor( this ) );
                break;

            case( StyleType.image ):

                // USE THE IMAGE IF SET
                if( content.image != null ) GUI.DrawTexture( rect, content.image );
                break;
        }

        // ALWAYS RESET IF NECESSARY
        if( rotation.angle != 0 ) GUI.matrix = Matrix4x4.identity;
    }

    private void DrawIcon( Texture image, Vector2 pos, Color col )
    {
        Rect tr = new Rect( rect.x + pos.x * rect.width - image.width / 2, rect.y + pos.y * rect.height - image.height / 2,
            image.width, image.height );
        GUI.color = col;
        GUI.DrawTexture( tr, image );
    }

    private void DrawTable()
    {
        if( tableSettings.columns > 0 || tableSettings.rows > 0 )
        {
            GUI.color = new Color( 1, 1, 1, 0.3f );
            tableSettings.UpdateArrays();

            for( int i = 0; i < tableSettings.columnWidths.Length; i++ )
            {
                GUIStyle s = Master2D.lineStyle;
                float w = s.normal.background.width;

                Vector2 p = Aspect.TransformFromRect( new Vector2( tableSettings.columnWidths[ i ], 1 ), rect );
                Vector2 p2 = Aspect.TransformFromRect( new Vector2( tableSettings.columnWidths[ i ], 0 ), rect );

                Rect r = new Rect( p2.x - w / 2, p2.y, w, p.y - p2.y );
                GUI.Box( r, "", s );
            }

            for( int j = 0; j < tableSettings.rowHeights.Length; j++ )
            {
                GUIStyle s = Master2D.lineStyle;
                float w = s.normal.background.width;

                Vector2 p = Aspect.TransformFromRect( new Vector2( 0, tableSettings.rowHeights[ j ] ), rect );
                Vector2 p2 = Aspect.TransformFromRect( new Vector2( 1, tableSettings.rowHeights[ j ] ), rect );

                Rect r = new Rect( p.x, p.y - w / 2, p2.x - p.x, w );
                GUI.Box( r, "", s );
            }
        }
    }

    private void DrawBorder()
    {
        // NOW DRAW OUR BORDERS
        if( selected && !lockPosition )
        {
            // DRAW THE MANIPULATOR BORDER
            GUI.Box( rect, "", Master2D.manipulatorStyle );

            // DRAW THE PIVOT (FROM ROTATION)
            if( rotation.type != PivotType.none ) DrawIcon( Master2D.pivotIcon, rotation.pivot, Master2D.pivotColor );

            // DRAW THE ANCHOR (FROM ASPECT)
            if( aspectSettings.anchor.anchorType != PivotType.none )
                DrawIcon( Master2D.anchorIcon, aspectSettings.anchor.anchorPoint, Master2D.anchorColor );
        }

        // NON-SELECTED CSG LOCK ONLY
        else
        {
            // DISPLAY LOCKED STATE
            if( lockPosition )
            {
                if( selected ) GUI.color = new Color( 1, 0, 0, 0.4f );
                else GUI.color = new Color( 1, 1, 1, 0.2f );
            }

            // DRAW THE BORDER BOX
            GUI.Box( rect, "", Master2D.borderStyle );
        }

        // DRAW THE TAILORING LEVEL LINES
        DrawTable();
    }

    private void DoRendering()
    {
        DrawContent();
        Color color = GUI.color;
        DrawBorder();
        GUI.color = color;
    }

    private void UpdateScaling()
    {
        Rect origContext = rect;
        imageHistory = content.image;

        if( content.image != null )
        {
            // FEED THE ORIGINAL DIMENSIONS BACK INTO THE CSG
            rect.width = imageHistory.width;
            rect.height = imageHistory.height;

            UpdateChildren( origContext, rect );
        }
    }

    private void ExecuteEditorMode()
    {
        // HIDE THE INTERFACE IF WE WANT
        if( Master2D.hide ) return;

        // PERFORM AUTONAMING
        if( autoName && ( identifier != idHistory ) ) UpdateNaming();

        // PERFORM AUTOSCALING
        if( autoScale && ( imageHistory != content.image ) ) UpdateScaling();

        // DO NOTHING IF WE ARE HIDDEN
        if( hide ) return;

        // PERFORM INTERACTIONS, THEN RENDER, THEN PERFORM TRANSFORMS
        if( !lockPosition ) DoInteraction();
        DoRendering();
        if( !lockPosition ) RefreshGraphic();
    }

    // OUTSIDE ACCESS
    public void OnResolutionChanged( int oldWidth, int oldHeight )
    {
        OnResolution( new Rect( 0, 0, screenWidth, screenHeight ), new Rect( 0, 0, Screen.width, Screen.height ) );
    }

    // INTERNAL CALL
    private void OnResolution( Rect oldContext, Rect newContext )
    {
        Rect origContext = rect;

        // FEED THE NEW DIMENSIONS BACK INTO THE CSG
        rect = aspectSettings.ConvertRectToNewContext( rect, oldContext, newContext );
        UpdateChildren( origContext, rect );

        // UPDATE LAST SCREEN RESOLUTION
        screenWidth = Screen.width;
        screenHeight = Screen.height;
    }

    private void UpdateChildren( Rect oldContext, Rect newContext )
    {
        // MOVE THE CHILDREN TOO
        foreach( Transform child in transform )
        {
            // ONLY IF THEY ARE 2D CSG
            Element2D el = ( Element2D )child.GetComponent( typeof( Element2D ) );
            if( el != null ) el.OnResolution( oldContext, newContext );
        }
    }

    //
    // NON SIDE-EFFECT MODIFIES RECT
    //
    public void SetRect( Rect r )
    {
        Rect origContext = rect;

        rect = r;
        UpdateChildren( origContext, rect );
    }

    //
    // CHECKS FOR EDITOR MODE ON
    //
    private void OnGUI()
    {
        // DO INTERACTION AS NORMAL
        if( !Application.isPlaying ) ExecuteEditorMode();
    }
}
