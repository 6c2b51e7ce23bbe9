/*
 * Flickers the first light found on this object or its children. Each pass lerps intensity toward
 * intensityMin or intensityMax in turn, jittered by intensityVar, over a random 0.05-to-phase
 * seconds, then restarts.
 */
using UnityEngine;
using System.Collections;

public class FireFlicker : MonoBehaviour
{
    private Light fireLight;
    private bool goingUp;

    public float intensityMin = 3f;
    public float intensityMax = 5f;
    public float intensityVar = 1f;
    public float intensityFactor = 1f;
    public float phase = 0.2f;

    void Awake()
    {
        fireLight = gameObject.GetComponentInChildren<Light>();
        StartCoroutine("Flicker");
    }

    private IEnumerator Flicker()
    {
        if (fireLight == null)
            yield break;

        float sourceInt = fireLight.intensity;
        float destInt = intensityMin;
        if (goingUp)
            destInt = intensityMax;

        // For example, going up with max 5 and var 1 aims somewhere between 4 and 6.
        destInt += UnityEngine.Random.Range(-intensityVar, intensityVar);

        float flickerPhase = UnityEngine.Random.Range(0.05f, phase);

        Timer timer = new Timer(flickerPhase);
        while (timer)
        {
            if (fireLight != null)
            {
                // The next pass starts from this value, which already includes intensityFactor.
                fireLight.intensity = Mathf.Lerp(sourceInt, destInt, timer.progress) * intensityFactor;
            }
            yield return null;
        }
        goingUp = !goingUp;
        // Started by name, so StopCoroutine("Flicker") can end the cycle.
        StartCoroutine("Flicker");
    }
}
