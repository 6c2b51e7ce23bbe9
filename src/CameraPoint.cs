/*
 * Stores a camera position and a look-at target as offsets from this object, so both follow it
 * when it moves. In the editor, selecting it drives the main camera to that view through the
 * selection gizmo. It also draws a warning box in OnGUI, and deselecting restores the camera pose
 * saved at selection. EditorSelect must be called with true before false, because the false branch
 * writes back _position and _forward, which only the true branch fills.
 */
using UnityEngine;

[ExecuteInEditMode]

public class CameraPoint : MonoBehaviour
{
	public Vector3 relativePoint;
	public Vector3 lookatPoint;
	
	protected Vector3 		_position;
	protected Vector3 		_forward;
	[HideInInspector]
	public bool				_selected;
	
	protected float _count = 0f;

	/// <summary>
	/// Point and Lookat convert between world space and the stored offsets. Setting Point to
	/// (5,0,0) on an object at (2,0,0) stores relativePoint (3,0,0).
	/// </summary>
	public Vector3 Point
	{
		get {return transform.position + relativePoint;}
		set {relativePoint = value - transform.position;}
	}

	public Vector3 Lookat
	{
		get {return transform.position + lookatPoint;}
		set {lookatPoint = value - transform.position;}
	}
	
	public Vector3 Forward
	{
		// The transform position cancels out, so this equals Lookat minus Point. The result is not
		// normalized.
		get {return lookatPoint - relativePoint;}
	}

    /// <summary>
    /// The caller must pass true before false. The true branch saves the main camera pose, and the
    /// false branch writes that saved pose back.
    /// </summary>
    public void EditorSelect(bool selected)
    {
        if (selected)
        {
            _position = Camera.main.transform.position;
            _forward = Camera.main.transform.forward;

            _selected = true;
        }
        else
        {
            Camera.main.transform.position = _position;
            Camera.main.transform.forward = _forward;
            _selected = false;
        }

        // handles scene repaint
        transform.position += Vector3.zero;
    }	
    
    void OnGUI()
    {
    	if (Application.isPlaying || !_selected)
    		return;    	
    	
    	GUI.depth = 2000;
    	
    	float x = 20;
    	float y = 20;
    	float w = 140;
    	float h = 80;
    	
    	GUIStyle style = new GUIStyle(GUI.skin.box);
    	style.normal.textColor = Color.yellow;
    	style.alignment = TextAnchor.MiddleCenter;
    	style.wordWrap = true;
    	
    	string text = "Warning!\n\nDeselect this object before pressing Play!";
    	
    	Rect rect = new Rect(x,y,w,h);
    	
    	GUI.Box(rect, string.Empty, style);
    	
    	Master2D.TextWithDropShadow(rect, text, style, Color.black, new Vector2(1,1));
    }
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(Point, Lookat);
		Gizmos.DrawSphere(Point, 0.5f);
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(Lookat, 0.5f);
		
		// Each gizmo redraw while selected outside play mode snaps the main camera to this view.
		// EditorSelect(false) then puts the camera back.
		if (_selected && !Application.isPlaying)
		{
			Camera.main.transform.position = Point;
			Camera.main.transform.LookAt(Lookat);
		}		
	}
	
}
