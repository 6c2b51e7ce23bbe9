/*
 * Spins this alarm about its local z axis every frame by rotationSpeed degrees per second, scaled
 * by the difficulty's rotationFactor and signed by the direction enum. The lenience and timing
 * fields are read by the beams attached to it. SoundAllAlarms makes every beam in the scene sound
 * at once.
 */
using UnityEngine;
using System.Collections;

public class MechlockAlarm : MonoBehaviour {
    public enum RotationDirection {
        Clockwise = 1,
        Counterclockwise = -1
    }
    
    /// <summary>
    /// Set by Mechlock.SetupDifficulty for the chosen difficulty, so it is hidden from the
    /// inspector.
    /// </summary>
    [HideInInspector]
    public float rotationFactor = 1.0f;
    public float minLenience;
    public float rotationSpeed = 80;
    public RotationDirection rotationDirection = RotationDirection.Clockwise;
    /// <summary>
    /// MechlockBeam turns the gap between min and max lenience into its grace countdown in seconds.
    /// </summary>
    public float maxLenience = 0.25f;
    public float beamResetTime = 0.25f;
    public float breachedBeamPulseTime = 0.7f;
    
    public static void SoundAllAlarms() {
        MechlockBeam[] beams = (MechlockBeam[]) FindObjectsOfType(typeof(MechlockBeam));
        foreach (MechlockBeam b in beams) {
            // Zero lenience skips the grace period, so any beam not already sounding starts its
            // alarm.
            b.Activate(0);
        }
    }
    
    private void Start() {
        StartCoroutine(Movement());
    }
    
    private IEnumerator Movement() {
        while (true) {
            gameObject.transform.Rotate(0.0f, 0, Time.deltaTime
                                        * rotationSpeed * rotationFactor * (int) rotationDirection);
            yield return null;
        }
    }
}
