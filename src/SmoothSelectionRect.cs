/*
 * Tracks a selected index into an array of target rects and animates a current rect from where it
 * was toward the selected target with a sine ease-out. It also fades a GUI colour's alpha for
 * showing and hiding. The owner calls UpdateAll each frame and draws using Rectangle and GUIColor.
 * Init or the array constructor must supply the rects before selection or updates.
 */
using UnityEngine;

public class SmoothSelectionRect
{
   	protected bool visible;
   	public bool Visible
   	{
   		get
   		{
   			return visible;
   		}
   	}

    /// <summary>
    /// cr is the rect currently drawn, sr is where the running move started, and tr holds the
    /// targets.
    /// </summary>
    protected Rect cr; public Rect Rectangle { get { return cr; } }
    protected Rect sr; // start rect
    protected Rect[] tr; public Rect[] Rects { get { return tr; } } // target rects

    protected int selection; public int Selection { get { return selection; } }
    protected int max; public int Count { get { return max; } }

    protected float timeToTarget = 0.3f;
    public float TimeToTarget
    {
        get { return timeToTarget; }
        set { timeToTarget = value; }
    }

    /// <summary>
    /// A zero-length timer means no move is pending at first.
    /// </summary>
    protected Timer timer = new Timer(0);

	protected bool wrapSelection = true;
	public bool WrapSelection
	{
		get
		{
			return wrapSelection;
		}
		set
		{
			wrapSelection = value;
		}
	}

	protected Color guiColor = Color.white;
	public Color GUIColor
	{
		get
		{
			return guiColor;
		}
	}

	protected Color startColor = Color.white;
	protected Color targetColor = Color.white;
	protected Timer colorTimer = new Timer(0);
	protected float fadeTime = 0.5f;
	public bool Fading
	{
		get
		{
			return !colorTimer.expired;
		}
	}

	public SmoothSelectionRect()
	{
		// The parameterless constructor leaves no targets, so Init must be called before
		// SetSelection, UpdateAll or RectZeroChanged.
		tr = null;
		visible = false;
	}

	public SmoothSelectionRect(Rect[] selectionRects, bool show)
	{
		Init(selectionRects, show);
	}

	public void Init(Rect[] selectionRects, bool show)
	{
		tr = selectionRects;
		visible = show;
		
		max = tr.Length;
		selection = 0;

		// Init needs at least one rect, since it snaps both the current and start rects to element
		// 0.
		sr = cr = tr[selection];
	}
	
	public bool RectZeroChanged(Rect compareRect)
	{
		// Only the top-left corner of the first target is compared, so a change of size alone
		// returns false.
		Rect r1 = tr[0];
		Rect r2 = compareRect;
		return r1.xMin != r2.xMin || r1.yMin != r2.yMin;
	}

	public void Show(bool instant = true)
	{
		if (!visible)
		{
			if (instant)
			{
				colorTimer = new Timer(0.0f);
				guiColor = new Color(1, 1, 1, 1);
			}
			else
			{
				// A non-instant fade starts from the current colour, so reversing a fade part-way
				// continues from the present alpha.
				startColor = guiColor;
				targetColor = new Color(1, 1, 1, 1);
				colorTimer = new Timer(fadeTime);
			}
			visible = true;
		}
	}

	public void Hide(bool instant = true)
	{
		if (visible)
		{
			if (instant)
			{
				colorTimer = new Timer(0.0f);
				guiColor = new Color(1, 1, 1, 0);
			}
			else
			{
				startColor = guiColor;
				targetColor = new Color(1, 1, 1, 0);
				colorTimer = new Timer(fadeTime);
			}
			visible = false;
		}
	}

	public bool MoveSelection(int delta, bool moveInstantly)
	{
		return SetSelection(selection + delta, moveInstantly);
	}
	
	public bool SetSelection(int i, bool moveInstantly)
	{
		if (wrapSelection)
		{
			// With wrapping and 4 rects, -1 becomes 3 and 5 becomes 1. Without wrapping, an
			// out-of-range index returns false and leaves the selection unchanged.
			while (i < 0)
			{
				i += max;
			}
			while (i >= max)
			{
				i -= max;
			}
		}

		if (i >= 0 && i < max)
		{
			selection = i;
			if (moveInstantly)
			{
				sr = cr = tr[i];
			}
			else
			{
				timer = new Timer(timeToTarget);
				// The move starts from the currently drawn rect, so changing target mid-move does
				// not jump.
				sr = cr;
			}
            return true;
		}
        return false;
	}
	
	public void UpdateAll()
	{
		if (timer.expired)
		{
			cr = tr[selection];
		}
		else
		{
			// Sine easing maps progress 0.5 to about 0.707, so the rect moves fast at first and
			// slows as it arrives. Each edge is lerped separately, so the size changes along with
			// the position.
			float t = Mathf.Sin(timer.progress * 0.5f * Mathf.PI);
			
			cr.xMin = Mathf.Lerp(sr.xMin, tr[selection].xMin, t);
			cr.xMax = Mathf.Lerp(sr.xMax, tr[selection].xMax, t);

			cr.yMin = Mathf.Lerp(sr.yMin, tr[selection].yMin, t);
			cr.yMax = Mathf.Lerp(sr.yMax, tr[selection].yMax, t);
		}

		if (!colorTimer.expired)
		{
			// The colour uses the same sine easing, applied between the start and target colours
			// saved by Show or Hide.
			guiColor = Color.Lerp(startColor, targetColor,
				Mathf.Sin(colorTimer.progress * 0.5f * Mathf.PI));
		}
	}
}
