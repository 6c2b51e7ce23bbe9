// Show reminders in the GUI based on the remaining time

using UnityEngine;
using System.Collections;

/// <summary>
/// A reminder is live while the remaining time is below time and above endtime; with time 60 and
/// duration 10, it shows between 60 and 50 seconds left.
/// </summary>
[System.Serializable]
public class ReminderPoint
{
    public string textID;
    public float time, duration;
    public float endtime { get { return time - duration; } }
}


public class GLReminder : InterfaceElement
{
	public ReminderPoint[] reminders;
	
    public TextAnchor anchor = TextAnchor.MiddleCenter;
    public float fadeTime = 0.4f;

    public string minutesFormatSpecifier = "d1";
    public string secondsFormatSpecifier = "d2";


    /// <summary>
    /// Replaces Enabled with a local flag, which DoGUI, DoUpdate and DoReminders all check.
    /// </summary>
    public override bool Enabled
    {
        get { return _enabled; } 
        set { _enabled = value; }
    }
    protected bool _enabled = true;



	public override void Start() 
	{
		base.Start();

		// Starts fully transparent and not visible until a reminder begins.
		guiColor = Color.white; guiColor.a = 0;
        _visible = false;
        _currentReminder = -1;

        StartCoroutine(DoReminders());
	}

    public float Time
    {
        set { time = value; }
        get { return time; }
    }

	protected float time = -1;
	
	protected bool _visible;
    protected int _currentReminder = -1;
	
	protected Color guiColor;

	// Act out fades
	protected IEnumerator Fade(bool fadein, float fadeTime) 
	{
		// Alpha moves linearly with timer progress, and the end value is set explicitly after the
		// loop.
		float alpha = fadein ? 0 : 1;
		Color c = Color.white;
		c.a = alpha;
		guiColor = c;
		
		Timer t = new Timer(fadeTime);
		while(t)
		{
			alpha = fadein ? t.progress : 1 - t.progress;
			c.a = alpha;
			guiColor = c;
			yield return null;
		}
		
        c.a = fadein ? 1 : 0;
		guiColor = c;
	}
	
	public override void DoGUI()
	{
		if (!_enabled || !_visible) return;
		
		GUI.color = guiColor;
		
		if (element.content.image != null)
		{
			Master2D.Image(element.identifier);
		}
		
		InterfaceScreen.DumpText(element, iface.AdjustStyle(InterfaceStyles.Style.Title, anchor), true, iface);
		
		GUI.color = Color.white;
		
	}
	
	public override void DoUpdate()
	{
        // show current reminder text and time
		if (_currentReminder < 0) return;
        // visible is inherited from the base element, while _visible is this class's own flag for
        // a reminder being on screen.
        if (!_enabled || !_visible || !visible) return;

        // The text is rebuilt every frame so the countdown under the message keeps updating.
        element.content.text = iface.translator.Translate(reminders[_currentReminder].textID) + "\n" + TimeString();
	}

	bool InitiateReminder()
	{
        int i = -1;
        // Scans in array order and takes the first live reminder other than the current one, so
        // earlier entries win when ranges overlap.
        while (++i < reminders.Length)
        {
			if(_currentReminder != i && time < reminders[i].time && time > reminders[i].endtime)
			{
				_currentReminder = i;
				return true;
			}
		}	
		return false;
	}
	
	IEnumerator DoReminders()
	{
        while (true)
        {
            // While hidden or disabled, the loop only waits a frame, so no reminder starts then.
            if (!visible || !_enabled)
            {
                yield return null;
                continue;
            }

			if(InitiateReminder())
			{
				_visible = true;
				yield return StartCoroutine(Fade(true, fadeTime));
				// The hold is duration minus both fades, so the whole appearance lasts duration;
				// with duration 5 and fadeTime 0.4, it holds for 4.2 seconds.
				yield return new WaitForSeconds(reminders[_currentReminder].duration - fadeTime * 2f);
				yield return StartCoroutine(Fade(false, fadeTime));
				_visible = false;
                // Reset to -1 so DoUpdate stops writing text until the next reminder starts.
                _currentReminder = -1;
			}
			
			yield return null;
		}
	}

    string TimeString()
    {
		// Same split as in the status timer: 75.2 rounds up to 76, giving 1 minute and 16 seconds.
		int seconds = Mathf.CeilToInt(time);
        int minutes = (int)(seconds * 0.01666666667);
		seconds = seconds - minutes * 60;
		return iface.translator.TranslateReplace("TimeNNN",
		                                               minutes.ToString(minutesFormatSpecifier),
		                                               seconds.ToString(secondsFormatSpecifier));
    }
}
