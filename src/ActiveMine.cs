/*
 * Turns a mine into a homing mine tied to its enclosing PathSegment. Each frame Update reads the
 * segment's distance to the player and checks it against two thresholds. Inside the scaled
 * activation distance it switches the mine's texture, colour, sound and spin rate. Inside
 * runDistance it starts the Run coroutine and pulls the mine toward the player's offset from the
 * path. That pull is capped by a speed limit that ramps up over 0.2 seconds. Update relies on
 * segment and basePoint, which Start sets.
 */
using UnityEngine;
using System.Collections;

public class ActiveMine : MonoBehaviour
{
    public float activationDistance = 30f;
    public float runDistance = 10f;
    public float followSpeed = 2f;
    public float maxFolo;
    public Texture activatedBodyTexture;
    public Texture deactivatedBodyTexture;
    public Renderer body;
    public AnimateAlpha alphaAnimator;
    public Color activatedColor;
    public Color deactivatedColor;
    private float maxSpeed = 0f;
    private bool activated = false;
    private bool running = false;
    private Vector3 basePoint;
    private PathSegment segment;
    private ManagedClip bleepBleep;
    private float levelStart;

    void Start()
    {
        levelStart = Time.time;
        segment = Utils.GetComponentInParents<PathSegment>(transform);
        // basePoint is the point on the path curve closest to the mine. The homing target is this
        // point plus the player's current offset from the path.
        basePoint = segment.GetPathBase(transform);
        bleepBleep = ManagedAudio.GetClip("minehomingtrigger");
    }

    void Activate()
    {
        // The one-second guard keeps the trigger sound silent for mines that are already in range
        // when the level starts.
        if (Time.time - levelStart > 1f)
        {
            bleepBleep.PlayOnce();
        }
        // Deactivate divides by the same factors. The activated flag in Update makes the two calls
        // alternate, so rotation and alpha speed return to their earlier values.
        GetComponent<Mine>().rotationSpeed *= 20f;
        activated = true;
        alphaAnimator.LerpToColor(activatedColor, 0.3f);
        alphaAnimator.speed *= 8f;
        body.material.mainTexture = activatedBodyTexture;
    }

    void Deactivate()
    {
        alphaAnimator.speed /= 8f;
        GetComponent<Mine>().rotationSpeed /= 20f;
        activated = false;
        running = false;
        alphaAnimator.LerpToColor(deactivatedColor, 0.3f);
        body.material.mainTexture = deactivatedBodyTexture;
    }

    IEnumerator Run()
    {
        running = true;
        maxSpeed = 0f;
        var startTime = Time.time;
        while ((Time.time - startTime) < 0.2f)
        {
            // The cap ramps linearly from 0 to 10 × speedFactor over 0.2 s. With speedFactor 1, it
            // is 5 at 0.1 s. After the loop it keeps the last value it reached.
            maxSpeed = Mathf.Lerp(0f, 10f * GameSettings.speedFactor, (Time.time - startTime) / 0.2f);
            yield return null;
        }
    }

    void Update()
    {
        var dist = segment.GetDistanceToPlayer();
        // Only the activation threshold scales with speedFactor; runDistance is compared unscaled.
        if(!activated && dist < (activationDistance * GameSettings.speedFactor))
        {
            Activate();
        }
        else if(activated && dist >= (activationDistance * GameSettings.speedFactor))
        {
            Deactivate();
        }

        if(!running && dist < runDistance)
        {
            StartCoroutine("Run");
        }
        else if(running && dist >= runDistance)
        {
            // StopCoroutine with a name only stops coroutines that were started by that name,
            // which is why Run is started with a string.
            StopCoroutine("Run");
            running = false;
        }

        if(running)
        {
            var offset = segment.GetPathOffsetPlayer();
            // mul grows from 0 at runDistance to 3 when the player reaches the mine's path
            // position. For example, runDistance 10 and distance 5 give mul 1.5, so both the lerp
            // rate and the speed cap are multiplied by 2.5.
            var mul = (1f - segment.GetDistanceToPlayer() / runDistance) * 3f;
            var step = Vector3.Lerp(transform.position, offset + basePoint, Time.deltaTime * followSpeed * (1f + mul)) - transform.position;
            // The cap applies to this frame's step as it stands and is not multiplied by
            // deltaTime.
            step = Utils.ClampVector(step, maxSpeed * (1f + mul));
            transform.position += step;
        }
    }
}
