/*
 * Tracks one light beam of an alarm. MechlockPlayer calls Activate with a distance-based lenience
 * while inside the cone and Deactivate when it leaves. A positive lenience starts a grace
 * countdown that fades the beam toward the breached color and fails the game at zero. Leaving
 * early runs a reset that brings grace back to 1 over beamResetTime. Zero lenience sounds at once,
 * after which sounding stays true and both calls are ignored. grace, from 1 down to 0, carries
 * partial progress between these coroutines.
 */
using UnityEngine;
using System.Collections;

public class MechlockBeam : MonoBehaviour {
    public MechlockAlarm alarm;
    
    /// <summary>
    /// True while the player is counted as inside the beam.
    /// </summary>
    protected bool activated = false;
    protected bool sounding = false;
    protected Renderer mesh;
    
    public float range = 49;
    public float fieldOfView = 20;
    /// <summary>
    /// Fraction of the grace time still available: 1 is full, 0 is exhausted.
    /// </summary>
    protected float grace = 1;
    
    private void Start() {
        mesh = gameObject.GetComponentInChildren<Renderer>();
        // Mechlock.Instance is set in Mechlock.Awake, which runs before this Start.
        mesh.material.color = Mechlock.Instance.normalBeamColor;
    }

    public bool Sounding {
        get {
            return sounding;
        }
    }

    public void Activate(float lenience) {
        if (!activated && !sounding) {
            activated = true;
            // The grace coroutines are started by name so that stopping them by the same name
            // works; stopping the reset keeps it from raising grace during the countdown.
            StopCoroutine("ResetGracePeriod");
            // Only the sign of lenience is read here.
            if (lenience <= 0)
                StartCoroutine(SoundAlarm());
            else
                StartCoroutine("PerformGracePeriod");
        }
    }
    
    public void Deactivate() {
        if (activated && !sounding) {
            activated = false;
            StopCoroutine("PerformGracePeriod");
            StartCoroutine("ResetGracePeriod");
        }
    }
    
    /// <summary>
    /// Starting timeReference three quarters of a period back makes the first factor 0.75, where
    /// the sine is -1. The pulse therefore begins exactly at the current color. It reaches endColor
    /// at factor 1.25, half a period later, for example 0.35 s with a 0.7 s pulse. It then keeps
    /// pulsing against the breached color; nothing here clears sounding.
    /// </summary>
    private IEnumerator SoundAlarm() {
        Color startColor = mesh.material.color;
        Color endColor = Mechlock.Instance.breachedBeamColorSecondary;
        float pulseTime = alarm.breachedBeamPulseTime;
        float timeFactor = 1 / pulseTime;
        float timeReference = Time.time - pulseTime * 0.75f;
        sounding = true;
        
        float factor;
        float lerp;
        do {
            factor = (Time.time - timeReference) * (timeFactor);
            lerp = 0.5f * (Mathf.Sin(2 * Mathf.PI * factor) + 1);
            mesh.material.color = Color.Lerp(startColor, endColor, lerp);
            yield return null;
        } while (factor <= 1.25f);
        
        startColor = Mechlock.Instance.breachedBeamColor;
        while (sounding) {
            lerp = 0.5f * (Mathf.Sin(2 * Mathf.PI * (Time.time - timeReference) * (timeFactor)) + 1);
            mesh.material.color = Color.Lerp(startColor, endColor, lerp);
            yield return null;
        }
    }
    
    /// <summary>
    /// Raises grace linearly from its current value to 1 and eases the color back to normal. For
    /// example, grace 0.4 with a 0.25 s reset gives 0.7 after 0.125 s.
    /// </summary>
    private IEnumerator ResetGracePeriod() {
        Color startColor = mesh.material.color;
        Color endColor = Mechlock.Instance.normalBeamColor;
        float timeToComplete = alarm.beamResetTime;
        float timer = 0;
        float timeFactor = 1 / timeToComplete;
        float startGrace = grace;
        float graceRange = 1 - grace;
        while ((timer += Time.deltaTime) < timeToComplete) {
            grace = startGrace + timer * timeFactor * graceRange;
            mesh.material.color = Color.Lerp(startColor, endColor, timer * timeFactor);
            yield return null;
        }
        
        grace = 1;
        mesh.material.color = endColor;
    }
    
    /// <summary>
    /// The countdown starts at the lenience span times the current grace, so a partly recovered
    /// beam allows less time. For example, a span of 0.25 and grace 0.4 leave 0.1 s.
    /// </summary>
    private IEnumerator PerformGracePeriod() {
        Color startColor = Mechlock.Instance.normalBeamColor;
        Color endColor = Mechlock.Instance.breachedBeamColor;
        float timeToComplete = alarm.maxLenience - alarm.minLenience;
        float timer = timeToComplete * grace;
        float timeFactor = 1 / timeToComplete;
        while (activated && !sounding) {
            grace = timer * timeFactor;
            mesh.material.color = Color.Lerp(startColor, endColor, 1 - grace);
        
            if ((timer -= Time.deltaTime) <= 0) {
                // Cleared before GameFailed so that SoundAllAlarms can activate and sound this
                // beam as well.
                activated = false;
                Mechlock.GameFailed(false);
                grace = 0;
                break;
            }
            yield return null;
        }
        
        mesh.material.color = endColor;
    }
    
    /// <summary>
    /// Linear from minLenience at distance 0 to maxLenience at range. For example, min 0, max 0.25,
    /// range 49 and distance 24.5 give 0.125; distances past range exceed max.
    /// </summary>
    public float LenienceAtDistance(float distance) {
        return alarm.minLenience + (alarm.maxLenience - alarm.minLenience) * (distance / range);
    }
}
