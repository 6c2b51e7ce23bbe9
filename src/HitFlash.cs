/*
 * Flashes a renderer when OnHit arrives. Flash pushes flashMaterial onto the renderer, raises its
 * alpha to targetAlpha, holds it, lowers it back, then pops the material; each phase takes a third
 * of flashDuration. A new hit stops a running flash and pops its material before restarting, and
 * it plays the hit animation when a hit clip exists. FadeImpl keeps only the last shared material
 * and fades it out.
 */
using UnityEngine;
using System.Collections;

// Make the target flash when it is hit
public class HitFlash : MonoBehaviour 
{
    public float flashDuration = 0.15f;
    public float targetAlpha = 1;
    public Material flashMaterial;
    public Renderer ren;
    Animation anim;
    AnimationProperties props;

    // ignore messages
    bool interrupt;
    bool running;

    // retrieve components
    void Start()
    {
        anim = GetComponentInChildren<Animation>();
        // The animation is kept only if it has a hit clip, and props are looked up only then,
        // since OnHit reads fade times from them.
        if (anim != null && !anim.HasClip("hit")) anim = null;
        if (anim != null) props = GetComponentInChildren<AnimationProperties>();

        // A skinned mesh renderer is preferred, with any renderer as the fallback.
        if (ren == null)
        {
            ren = this.GetComponentInChildren<SkinnedMeshRenderer>();
            if (ren == null)
            {
                ren = this.GetComponentInChildren<Renderer>();
            }
        }

    }

    // cancel out old ump-animation
    void OnHit()
    {
        // first cancel old animation
        if (running)
        {
            // Stopping by name works because Flash was started by name; popping removes the
            // material the cut-off flash had pushed.
            StopCoroutine("Flash");
            Utils.PopMaterial(ren);
        }
        StartCoroutine("Flash");
        if (anim != null) Utils.PlayAndFadeOutAnimation(anim, "hit", props.GetFadeInTime("hit"), props.GetFadeInTime("hit"));
    }

    void Die()
    {
        // ignore the rest
        interrupt = true;
    }

    /// <summary>
    /// Callers can yield on this to wait until no flash is running.
    /// </summary>
    public Coroutine WaitForCleanup()
    {
        return StartCoroutine("WaitForCleanupImpl");
    }

    IEnumerator WaitForCleanupImpl()
    {
        while (running)
        {
            yield return null;
        }
    }

    public Coroutine Fade()
    {
        return StartCoroutine("FadeImpl");
    }
    public IEnumerator FadeImpl()
    {
        Material m;
        // m is a shared material, so its color change is seen by every renderer using it.
        m = ren.sharedMaterials[ren.sharedMaterials.Length - 1];
        // hit material is always at the end 
        // so only keep the original(s)
        ren.sharedMaterials = new Material[] { m };

        // get its color
        Color src = m.color;
        Color dst = src;
        dst.a = 0;

        // fade it out
        Timer t = new Timer(flashDuration);
        while (t)
        {
            m.color = Color.Lerp(src, dst, t.progress);
            yield return null;
        }
        m.color = dst;

    }

    // flash the model
    IEnumerator Flash()
    {
        running = true;

        Material m;
        m = Utils.PushMaterial(ren, flashMaterial);
        Color src = m.color;
        Color dst = src;
        dst.a = targetAlpha;

        // Rise, hold and fall each take a third; with 0.15 seconds, that is 0.05 each.
        Timer t = new Timer(flashDuration / 3f);
        while (t)
        {
            m.color = Color.Lerp(src, dst, t.progress);
            yield return null;
        }
        m.color = dst;

        // After Die, the flash stops at full alpha and the pushed material stays in place.
        if (interrupt) yield break;
        yield return new WaitForSeconds(flashDuration / 3f);
        if (interrupt) yield break;

        t = new Timer(flashDuration / 3f);
        while (t)
        {
            m.color = Color.Lerp(src, dst, 1f - t.progress);
            yield return null;
        }
        m.color = src;

        Utils.PopMaterial(ren);

        // Cleared only on normal completion, so WaitForCleanup returns once the material has been
        // popped.
        running = false;

    }


}
