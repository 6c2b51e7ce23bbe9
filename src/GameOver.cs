/*
 * Game-over screen that fades in from a full fader, waits secondsToWait, then fades the music and
 * screen out and sets done. Any key skips the wait, and WaitUntilDone lets callers yield until
 * done is set.
 */
using System.Collections;
using UnityEngine;

public class GameOver : MonoBehaviour
{
    public float secondsToWait = 3.0f;
    public float fadeoutTime = 2.0f;
    public bool done;

    private bool fadingout;

    private IEnumerator Start()
    {
        Fader.Maxxed();
        Fader.FadeIn(0.3f);
        
        TimerReal wait = new TimerReal(secondsToWait);
        while(wait)
            yield return null;

        StartCoroutine("FadeOutAndGo");
    }

    private IEnumerator FadeAfterSeconds()
    {
        yield return new WaitForSeconds(secondsToWait);
        StartCoroutine("FadeOutAndGo");
    }

    private IEnumerator FadeOutAndGo()
    {
        // The guard keeps the timed path and a key press from both running the fade.
        if(fadingout)
            yield break;
        fadingout = true;
        Fader.color = Color.black;
        Fader.Clear();
        // The music channel's master volume is saved and restored once the screen is black, so the
        // channel ends at its earlier level.
        var vol = Channels.GetChannel("music").masterVolume;
        Channels.FadeVolumeForChannel("music",0,fadeoutTime);
        yield return Fader.FadeOut(fadeoutTime);
        Channels.GetChannel("music").masterVolume = vol;
        done = true;
    }

    public Coroutine WaitUntilDone()
    {
        return StartCoroutine("WaitUntilDoneImpl");
    }

    private IEnumerator WaitUntilDoneImpl()
    {
        while(!done)
            yield return null;
    }

    private void Update()
    {
        // A key cuts the wait short; when Start later calls FadeOutAndGo, the call returns at the
        // guard.
        if(Input.anyKey && !fadingout)
        {
            StopCoroutine("FadeAfterSeconds");
            StartCoroutine("FadeOutAndGo");
        }
    }
}
