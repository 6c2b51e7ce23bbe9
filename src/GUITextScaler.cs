using UnityEngine;

public class GUITextScaler : MonoBehaviour
{
    // SOME CONTEXT STUFF
    public Element2D relativeTo;
    public Rect baseRect;
    public Rect baseParent;
    public Rect baseResolution = new Rect( 0, 0, 688, 375 );

    // ASPECT
    protected Aspect aspectSettings;
    public PivotType anchorType = PivotType.fixedAlign;
    public AspectType aspectType = AspectType.scaleWidth;

    // THE 2D RELATIVE RECT FOR THIS TEXT.
    protected Rect parentRect;
    protected Rect screenRect;
    protected Rect rect;

    private void NormalizeRect( ref Rect r, float parentWidth, float parentHeight )
    {
        float width = r.width / parentWidth;
        float height = r.height / parentHeight;

        r.x /= parentWidth;
        r.y /= parentHeight;
        r.width = width;
        r.height = height;
    }

    private void ScreenNormalizeVector2( ref Vector2 v )
    {
        v.x /= Screen.width;
        v.y /= Screen.height;
    }

    private bool ResolutionChanged( )
    {
        if( relativeTo != null )
        {
            Rect r = GetParentRect( );
            return ( r.x != parentRect.x || r.y != parentRect.y || r.width != parentRect.width || r.height != parentRect.height );
        }
        return ( screenRect.width != Screen.width || screenRect.height != Screen.height );
    }

    // INVERT THE VERTICAL ORIGIN SO THAT IT IS RELATIVE TO THE TOP LEFT CORNER, NOT THE BOTTOM LEFT CORNER
    private Rect VertInvertRect( Rect r, float parentHeight )
    {
        r.y = parentHeight - ( r.y + r.height );
        return r;
    }

    // TO WORK OUT THE NORMALIZED ANCHOR
    private Rect ParentRelativeRect( )
    {
        Rect q = new Rect( rect );
        q.x -= parentRect.x;
        q.y -= parentRect.y;

        return q;
    }

    // FIND THE PARENT RECT
    private Rect GetParentRect() 
	{
        if( relativeTo != null ) return relativeTo.rect;
        return screenRect;
    }

    // WE WANT RECT IN THE SAME ORIGIN TYPE [TOP-LEFT] AS THE OTHERS
	private void SetRects ()
	{
        // ATTEMPT TO RELOAD THE CONTEXT RELATIVE TO
        parentRect = new Rect( GetParentRect( ) );

        // NOW COMPUTE RULING RECT
        rect = VertInvertRect( guiText.GetScreenRect( ), Screen.height );
    }

    private void OnResolutionChanged( Rect oldContext, Rect newContext, float screenWidthFactor, float screenHeightFactor )
    {
        Rect oldrect = rect;
        Rect newrect = aspectSettings.ConvertRectToNewContext( oldrect, oldContext, newContext );

        // WORK OUT THE POSITION TO ANCHOR THE NEW SIZE TO
        Vector3 vNewPosition = guiText.transform.position;
        Vector3 vNewScale = guiText.transform.localScale;

        Rect normOldRect = new Rect( oldrect );
        Rect normNewRect = new Rect( newrect );

        // WE PERFORM A NORMALIZING OPERATION ON RECT TO IGNORE THE INTERNAL SCALING
        // THAT THE GUITEXT COMPONENT MAY PLACE ON TEXT CORE TO FORCE AUTO-ADJUSTMENT.
        // WE WANT THE ADJUSTMENT, BUT NOT THE AUTO PART.
        // THEN WE PERFORM ANOTHER ADJUSTMENT BASED ON OLD SIZE/NEW SIZE.
        NormalizeRect( ref normOldRect, oldContext.width, oldContext.height );
        NormalizeRect( ref normNewRect, newContext.width, newContext.height );

        vNewScale.x *= ( newrect.width / oldrect.width ) / screenWidthFactor;
        vNewScale.y *= ( newrect.height / oldrect.height ) / screenHeightFactor;

        // FINALLY COMPUTE WORLD POSITION.
        Vector2 pTrans = Aspect.TransformFromRect( aspectSettings.anchor.anchorPoint, newrect );
        ScreenNormalizeVector2( ref pTrans );

        // UPDATE THE NEW POSITION
        vNewPosition.x = pTrans.x;
        vNewPosition.y = 1.0f - pTrans.y;

        // UPDATE THE GUITEXT RECT TRANSFORM
        guiText.transform.position = vNewPosition;
        guiText.transform.localScale = vNewScale;
    }

    void LateUpdate()
    {
        // IF THE ORIGINAL OR CURRENT RESOLUTION CHANGED
        if( ResolutionChanged( ) )
        {
            float wf = ( Screen.width / screenRect.width );
            float hf = ( Screen.height / screenRect.height );

            // DO THE LAYOUT CHANGE
            screenRect = new Rect( 0, 0, Screen.width, Screen.height );
            OnResolutionChanged( parentRect, GetParentRect( ), wf, hf );

            // RECALCULATE
            SetRects( );
        }
    }
	
	// Use this for initialization
	void Start ()
    {
        aspectSettings = new Aspect();
        aspectSettings.anchor.anchorType = anchorType;
        aspectSettings.aspect.aspectType = aspectType;

        switch( guiText.anchor )
        {
            case( TextAnchor.LowerLeft ):   aspectSettings.anchor.anchorPoint = new Vector2( 0.0f, 0.0f ); break;
            case( TextAnchor.LowerCenter ): aspectSettings.anchor.anchorPoint = new Vector2( 0.5f, 0.0f ); break;
            case( TextAnchor.LowerRight ):  aspectSettings.anchor.anchorPoint = new Vector2( 1.0f, 0.0f ); break;

            case( TextAnchor.MiddleLeft ):  aspectSettings.anchor.anchorPoint = new Vector2( 0.0f, 0.5f ); break;
            case( TextAnchor.MiddleCenter ):aspectSettings.anchor.anchorPoint = new Vector2( 0.5f, 0.5f ); break;
            case( TextAnchor.MiddleRight ): aspectSettings.anchor.anchorPoint = new Vector2( 1.0f, 0.5f ); break;

            case( TextAnchor.UpperLeft ):   aspectSettings.anchor.anchorPoint = new Vector2( 0.0f, 1.0f ); break;
            case( TextAnchor.UpperCenter ): aspectSettings.anchor.anchorPoint = new Vector2( 0.5f, 1.0f ); break;
            case( TextAnchor.UpperRight ):  aspectSettings.anchor.anchorPoint = new Vector2( 1.0f, 1.0f ); break;
        }

        screenRect = baseResolution;
        rect = baseRect;
        parentRect = baseParent;
    }
}
