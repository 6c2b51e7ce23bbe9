/*
 * Shows one minigame status line: a countdown, a get-ready, well-done or failed message, or
 * nothing. Setting Status stops any running coroutine and starts ChangeContent. ChangeContent
 * fades the old text out over half of statusTransitionTime, switches status and raises
 * updateContent, then fades the new text in over the other half. DoUpdate rewrites the element
 * text whenever updateContent is set. DoGUI draws that text at the current alpha, in a Title style
 * aligned by the anchor of the matching details.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Countdown settings: textID is translated with the minutes and seconds substituted, each
/// formatted by its own specifier, and time is set through GLMinigameStatus.Time.
/// </summary>
[System.Serializable]
public class TimeDetails
{
    public TextAnchor anchor = TextAnchor.MiddleCenter;
    public string textID = "TimeRemainingNNN";

    [HideInInspector]
    public float time;

    /// <summary>
    /// With d1 and d2, 65 seconds shows minutes as 1 and seconds as 05.
    /// </summary>
    public string minutesFormatSpecifier = "d1";
    public string secondsFormatSpecifier = "d2";
}

/// <summary>
/// A translatable message key, plus the text alignment used while that status is shown.
/// </summary>
[System.Serializable]
public class MessageDetails
{
    public string textID;
    public TextAnchor anchor = TextAnchor.MiddleCenter;
}

public class GLMinigameStatus : InterfaceElement
{
    public TimeDetails timeRemaining;
    public MessageDetails getReadyMessage;
    public MessageDetails wellDoneMessage;
    public MessageDetails failedMessage;

    public enum StatusType { TimeRemaining, GetReady, WellDone, Failed, None }

    /// <summary>
    /// Starts at None, so the first real status skips the fade-out step in ChangeContent.
    /// </summary>
    protected StatusType status = StatusType.None;

    protected float alpha = 0;
    protected Color guiColor;

    public float statusTransitionTime = 0.4f;

    /// <summary>
    /// Tells DoUpdate to rewrite the element text; Start and ChangeContent set it to true.
    /// </summary>
    protected bool updateContent = false;

    public override bool SelfRendering
    {
        // get all mouse input
        get { return true; }
    }

    public float Time
    {
        set { timeRemaining.time = value; }
        get { return timeRemaining.time; }
    }


    public StatusType Status
    {
        get { return status; }
        set { SetStatus(value); }
    }

    void SetStatus(StatusType value)
    {
        // The same status again lets its running fade go on.
        if (value == status) return;
        // Stopping first keeps two ChangeContent runs from writing alpha at once; the new fade-out
        // starts again from full opacity even if the old fade-in was partway.
        StopAllCoroutines();
        StartCoroutine(ChangeContent(value));
    }

    public override void Start()
    {
        base.Start();

        // It should be hidden at first
        SetAlpha(0);

        // No status
        status = StatusType.None;

        // Update content
        updateContent = true;

    }

    void SetAlpha(float a)
    {
        alpha = a;
        guiColor = new Color(1, 1, 1, alpha);
    }

    public IEnumerator ChangeContent(StatusType value)
    {
        if (status == value) yield break;

        // Fade out content first
        if (status != StatusType.None)
        {
            // Each half takes statusTransitionTime / 2, so with 0.4 the fade-out and the fade-in
            // last 0.2 seconds each.
            Timer t = new Timer(statusTransitionTime / 2f);
            while (t)
            {
                // 1 - sin(progress·π/2) runs from 1 down to 0, falling slowly at first and fast
                // near the end.
                SetAlpha(1 - Mathf.Sin(t.progress * Mathf.PI * 0.5f));
                yield return null;
            }
        }

        // Hide it
        SetAlpha(0f);
        // The status changes only once the old text is invisible, so the swap is never seen.
        status = value;
        updateContent = true;

        // Waits one frame so DoUpdate can write the new text before it starts to show.
        yield return null;

        // Fade in new content 
        if (value != StatusType.None)
        {
            Timer t = new Timer(statusTransitionTime / 2f);
            while (t)
            {
                // 1 - cos(progress·π/2) rises from 0 to 1, slowly at first; halfway through it is
                // about 0.29.
                SetAlpha(1 - Mathf.Cos(t.progress * Mathf.PI * 0.5f));
                yield return null;
            }
            // Sets the final value directly rather than relying on the last frame's progress.
            SetAlpha(1f);
        }

    }


    public override void DoGUI()
    {
        // Show status
        if (status == StatusType.None) return;

        // GUI.color is global, so it is reset to white after drawing to leave later controls
        // unaffected.
        GUI.color = guiColor;

        GUIStyle style;


        switch (status)
        {
            case StatusType.TimeRemaining:
                style = iface.AdjustStyle(InterfaceStyles.Style.Title, timeRemaining.anchor);
                break;
            case StatusType.GetReady:
                style = iface.AdjustStyle(InterfaceStyles.Style.Title, getReadyMessage.anchor);
                break;
            case StatusType.WellDone:
                style = iface.AdjustStyle(InterfaceStyles.Style.Title, wellDoneMessage.anchor);
                break;
            case StatusType.Failed:
                style = iface.AdjustStyle(InterfaceStyles.Style.Title, failedMessage.anchor);
                break;
            default:
                style = GUI.skin.box;
                break;
        }

        InterfaceScreen.DumpText(element, style, true, iface);

        GUI.color = Color.white;

    }

    public override void DoUpdate()
    {
        if (!updateContent) return;

        switch (status)
        {
            case StatusType.TimeRemaining:
                // Rounding up keeps 0.2 seconds showing as 0:01. For 125.3: the ceiling is 126,
                // minutes are 126 × 1/60 truncated to 2, and seconds are 126 - 120 = 6, shown with
                // d2 as 06.
                int secondsLeft = Mathf.CeilToInt(timeRemaining.time);
                int minutesLeft = (int)(secondsLeft * 0.01666666667);
                secondsLeft = secondsLeft - minutesLeft * 60;
                // Update timer content
                element.content.text = iface.translator.TranslateReplace(timeRemaining.textID,
                    minutesLeft.ToString(timeRemaining.minutesFormatSpecifier),
                    secondsLeft.ToString(timeRemaining.secondsFormatSpecifier));
                break;

            case StatusType.GetReady: element.content.text = iface.translator.Translate(getReadyMessage.textID); break;

            case StatusType.WellDone: element.content.text = iface.translator.Translate(wellDoneMessage.textID); break;

            case StatusType.Failed: element.content.text = iface.translator.Translate(failedMessage.textID); break;

            // None clears the text, so nothing is left over for the next fade-in.
            case StatusType.None: element.content.text = string.Empty; break;

        }
    }
}
