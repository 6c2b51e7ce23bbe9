/*
 * Grows this object from startScale to endScale over duration, then shrinks it back over
 * fadeOutDuration, all in one coroutine started by Unity. The object is left at startScale and is
 * not destroyed.
 */
using UnityEngine;
using System.Collections;

public class ScaleIn : MonoBehaviour {
    public Vector3 startScale = Vector3.one * 0.01f;
    public Vector3 endScale = Vector3.one;

    public float duration = 1.5f;
    public float fadeOutDuration = 0.4f;

    public float power = 1;
    public float shrinkPower = 1;

    IEnumerator Start() {
        var timer = new Timer(duration);

        while (timer) {
            // power shapes the curve: with power 2 at half time, progress 0.5 becomes 0.25, so the
            // scale is a quarter of the way.
            transform.localScale = Vector3.Lerp(startScale, endScale, Mathf.Pow(timer.progress, power));

            yield return null;
        }

        // The last loop frame may stop short of progress 1, so the end scale is set exactly.
        transform.localScale = endScale;

        timer = new Timer(fadeOutDuration);
        while (timer) {
            transform.localScale = Vector3.Lerp(endScale, startScale, Mathf.Pow(timer.progress, shrinkPower));

            yield return null;
        }
        transform.localScale = startScale;

    }

}
