/*
 * Start runs the whole lifetime in order: it starts the looping wind sound and fades the graphic
 * in. For duration it circles and follows the source, easing its height toward the Surface layer
 * below. It then fades sound and graphic out together, cleans up the sound and destroys itself.
 * Hit sends HitByBullet up from an enemy collider reported by StormTrigger.
 */
using UnityEngine;
using System.Collections;

public class StormControl : BulletBase
{
    public Transform stormGraphic;
    public float circleSpeed = 20f;
    public float duration = 20f;
    public float fadeTime = 1f;

    /// <summary>
    /// Accumulated yaw: at circleSpeed 20 degrees per second a full turn takes 18 seconds.
    /// </summary>
    Quaternion rot = Quaternion.identity;

    IEnumerator Start()
    {
        ManagedClip shotSound = ManagedAudio.GetClip("howlingwindstorm");
        var ac = shotSound.PlayLooping();

        yield return StartCoroutine(FadeTo(0f, 1f, fadeTime));
        yield return StartCoroutine(Run());
        // The sound fade runs alongside the graphic fade that follows.
        shotSound.channel.FadeSingleSource(shotSound, ac, 0f, fadeTime);
        yield return StartCoroutine(FadeTo(1f, 0f, fadeTime));
        shotSound.CleanUp(ac);
        Utils.SafeDestroy(gameObject);
    }

    public void Hit(Collider c)
    {
        c.SendMessageUpwards("HitByBullet", this, SendMessageOptions.DontRequireReceiver);
    }

    IEnumerator FadeTo(float src, float tgt, float duration)
    {
        Renderer[] rens = stormGraphic.GetComponentsInChildren<Renderer>();

        var timer = new Timer(duration);
        while (timer)
        {
            foreach (var r in rens)
            {
                var c = Utils.GetColor(r.material);
                c.a = Mathf.Lerp(src, tgt, timer.progress);
                Utils.SetColor(r.material, c);
            }
            yield return null;
        }
        // Sets alpha exactly to tgt after the loop, whatever progress the last frame reached.
        foreach (var r in rens)
        {
            var c = Utils.GetColor(r.material);
            c.a = tgt;
            Utils.SetColor(r.material, c);
        }
    }

    IEnumerator Run()
    {
        var timer = new Timer(duration);
        while (timer)
        {
            rot = rot * Quaternion.Euler(0f, circleSpeed * Time.deltaTime, 0f);
            transform.rotation = rot;
            Vector3 pos = transform.position;
            // Moves a deltaTime*2 share of the gap to the source each frame, about 3% at 60 frames
            // per second.
            Vector3 newPos = Vector3.Lerp(pos, source.transform.position, Time.deltaTime * 2f);
            RaycastHit hit;
            // Casts down 100 units from 10 above the graphic; on a miss the height just follows
            // the source lerp.
            if (Physics.Raycast(stormGraphic.position + Vector3.up * 10f, -Vector3.up, out hit, 100f, Utils.GetLayer("Surface")))
            {
                newPos.y = Mathf.Lerp(pos.y, hit.point.y, Time.deltaTime * 2f);
            }
            transform.position = newPos;
            yield return null;
        }
    }
}
