/*
 * Drives a space enemy that rides the path at an offset from the player and can lunge at the
 * player's head. Start hides the renderers and records the enemy's curve position. Update
 * activates the enemy when the player comes within follow.distanceFromPlayer and the EnemyCounter
 * allows another of its type; spawned enemies activate at once. Activate sends OnActivate and
 * starts Move, which every frame combines the spline position, the SpaceEnemyOffset offset, the
 * avoidance force and any lunge blend. Deactivate sends OnHalt, plays the zap death and may drop
 * an orb. It then resets the enemy, sends OnDeactivate and frees the counter slot.
 */
using UnityEngine;
using System.Collections;

public class SpaceEnemy : MonoBehaviour
{
    public enum FocusType
    {
        player,
        offset
    }

    public GameObject zap;
    public Transform cube;
    public FocusType focusType;

    private SpaceEnemyFollowSpline follow;
    private SpaceEnemyOffset offset;
    private SpaceEnemeyAvoidObstacles avoid;
    private Transform head;
    private Radius radius;
    private bool activated = false;
    private bool dying = false;
    private bool ignorePlayer = false;
    private float curvePosition;
    private Vector3 start;
    private Renderer[] rens;
    public float moveSpeed = 3f;
    public EnemyType type;
    public bool isSpawn = false;
    public float dropOdds = 0.3f;
    public bool noDeathAnim = false;
    private EnemyCounter counter;
    public GameObject orbPrefab;
    private CharacterVictory playerVictory;

    /// <summary>
    /// Activate resets this to 3. JumpToPlayer replaces it and MoveToHead shrinks it toward zero.
    /// </summary>
    private float attackDistance = 3f;

    void Start()
    {
        var player = GameObject.FindWithTag("Player");
        playerVictory = player.GetComponentInChildren<CharacterVictory>();
        radius = GetComponentInChildren<Radius>();
        offset = GetComponent<SpaceEnemyOffset>();
        follow = GetComponent<SpaceEnemyFollowSpline>();
        avoid = GetComponent<SpaceEnemeyAvoidObstacles>();
        rens = GetComponentsInChildren<Renderer>();
        head = GameObject.FindWithTag("PlayerHead").transform;
        counter = (EnemyCounter)FindObjectOfType(typeof(EnemyCounter));
        // Renderers stay hidden until Activate turns them on.
        foreach(var r in rens)
        {
            r.enabled = false;
        }
        start = transform.position;
        float offs;
        float pos;

        radius.player.curve.curve.ClosestPointOnCurve(start, 75, out offs, out pos);
        curvePosition = pos * radius.player.curve.curve.length;
        // Keeping the radius inactive makes obstacle avoidance in other enemies ignore this one
        // until it is activated.
        radius.activated = false;
        if(isSpawn)
        {
            Activate();
        }
    }

    private void Activate()
    {
        radius.activated = true;
        // OnActivate is sent without DontRequireReceiver, so some component on this object is
        // expected to handle it, such as SpaceEnemyCircleOffset.
        SendMessage("OnActivate");
        StartCoroutine("Move");
        foreach(var r in rens)
        {
            r.enabled = true;
        }
        activated = true;
        attackDistance = 3f;
        // toPlayer is zeroed so Move begins with no lunge blend.
        toPlayer = 0f;
        // This Add pairs with the Remove at the end of DeactivateImpl.
        counter.Add(type);
    }

    public void Deactivate()
    {
        if(dying)
        {
            // dying blocks a second Deactivate while the death coroutine is still running.
            return;
        }
        dying = true;
        radius.activated = false;
        // OnHalt lets components such as the eel attack end an attack in progress before the enemy
        // is reset.
        SendMessage("OnHalt", null, SendMessageOptions.DontRequireReceiver);
        StartCoroutine("DeactivateImpl");
    }

    IEnumerator DeactivateImpl()
    {
        if(!noDeathAnim)
        {
            var z = (GameObject)Instantiate(zap, transform.position, transform.rotation);
            var zz = z.GetComponentInChildren<Zap>();
            zz.target = cube.gameObject;
            yield return new WaitForSeconds(0.4f);
            yield return zz.Fade(0.2f);
        }

        // The test passes with a chance of about dropOdds. With 0.3, an orb drops when the random
        // value exceeds 0.7.
        if(orbPrefab != null && Random.value > (1f - dropOdds))
        {
            Instantiate(orbPrefab, transform.position, Quaternion.identity);
        }

        // Returning to the start keeps the curvePosition from Start valid, so Update can
        // reactivate this enemy later.
        transform.position = start;
        SendMessage("OnDeactivate");
        StopCoroutine("Move");
        foreach(var r in rens)
        {
            r.enabled = false;
        }
        activated = false;
        counter.Remove(type);
        dying = false;
    }

    void Update()
    {
        if (playerVictory.complete)
        {
            // After victory, StopAll is sent only once, and Update skips the activation check from
            // then on.
            if (!ignorePlayer)
            {
                SendMessage("StopAll", null, SendMessageOptions.DontRequireReceiver);
                ignorePlayer = true;
            }
            return;
        }
        // Spawned enemies are activated in Start, so this check only wakes placed enemies that are
        // neither active nor dying.
        if(!isSpawn && !activated && !dying && radius != null && radius.sourceSegment != null && radius.player != null)
        {
            // This local toPlayer hides the field. It is a curve distance, not the lunge blend.
            var toPlayer = radius.sourceSegment.GetCyclicDistance(curvePosition, radius.player.currentPosition);
            if(toPlayer <= follow.distanceFromPlayer && counter.CanAdd(type))
            {
                Activate();
            }
        }
    }

    Vector3 currentSplinePosition;
    public Vector3 currentVelocity;
    
    public Vector3 GetCurrentSplinePosition()
    {
        return currentSplinePosition;
    }

    Vector3 currentOffset;
    Vector3 previousOffset;
    Vector3 currentActual;

    public Vector3 GetCurrentActualOffset()
    {
        // Expresses currentActual in the player's right, up and forward axes, the same frame
        // SpaceEnemyCircleOffset uses. That lets the offset resume from where a lunge ended.
        return new Vector3(Vector3.Dot(currentActual, radius.player.transform.right),
            Vector3.Dot(currentActual, radius.player.transform.up),
            Vector3.Dot(currentActual, radius.player.transform.forward));
    }

    IEnumerator Move()
    {
        if(isSpawn)
        {
            float time;
            Vector3 pos;
            Vector3 dir;
            follow.GetSplinePosition(out time, out pos, out dir);
            // A spawned enemy starts from its placed position by measuring its offset from the
            // spline point, so it does not jump.
            currentOffset = transform.position - pos;
        }
        else
        {
            currentOffset = Vector3.zero;
        }
        while(!GameSettings.gameOver)
        {
            Vector3 force = Vector3.zero;
            Vector3 localOffset = Vector3.zero;
            float time;
            Vector3 dir;
            follow.GetSplinePosition(out time, out currentSplinePosition, out dir);
            if(avoid != null)
            {
                force = avoid.GetForce(dir);
            }
            localOffset = offset.Offset();

            // Eases toward the target offset each frame. With moveSpeed 3 at 60 fps, each frame
            // covers 5% of the remaining gap.
            currentOffset = Vector3.Lerp(currentOffset, localOffset + force, Time.deltaTime * moveSpeed);

            // currentVelocity briefly holds the old position. After the move it becomes this
            // frame's displacement.
            currentVelocity = transform.position;
            if(toPlayer != 0f)
            {
                var playerVec = head.position - currentSplinePosition;
                // The lunge target lies on the line from the spline point to the head,
                // attackDistance short of the head. If the head is 10 units away and
                // attackDistance is 4, the target is 6 units out. With toPlayer 0.5, the enemy
                // sits halfway between its offset and that target.
                currentActual = Vector3.Lerp(currentOffset, playerVec - playerVec.normalized * attackDistance, toPlayer);
            }
            else
            {
                currentActual = currentOffset;
            }

            transform.position = currentSplinePosition + currentActual;
            currentVelocity = transform.position - currentVelocity;
            if(focusType == FocusType.player)
            {
                var lookDir = head.position - transform.position;
                // Removing the player-up component keeps the enemy's facing level in the player's
                // frame.
                lookDir -= Vector3.Project(lookDir, radius.player.transform.up);
                transform.forward = Vector3.Slerp(transform.forward, lookDir, Time.deltaTime * 3f);
            }
            else
            {
                // The enemy only turns when the offset has moved noticeably, which avoids slerping
                // toward a near-zero vector. previousOffset is updated only in this branch.
                if((currentOffset - previousOffset).magnitude > 0.001f)
                {
                    transform.forward = Vector3.Slerp(transform.forward, currentOffset - previousOffset, Time.deltaTime * 10f);
                }
                previousOffset = currentOffset;
            }
            yield return null;
        }
    }

    float toPlayer;

    /// <summary>
    /// Returns the coroutine so callers can yield until the blend ends. With to true, toPlayer
    /// ramps from 0 to 1; with false, it ramps from 1 to 0.
    /// </summary>
    public Coroutine JumpToPlayer(float duration, float distance, bool to)
    {
        attackDistance = distance;
        return StartCoroutine(MoveToPlayer(duration, to));
    }

    public void FinishJump()
    {
        // Copying currentActual makes the next Move frame continue from where the lunge left the
        // enemy. Zeroing toPlayer ends the blend.
        currentOffset = currentActual;
        toPlayer = 0f;
    }

    IEnumerator MoveToPlayer(float dur, bool to)
    {
        var timer = new Timer(dur);
        while(timer)
        {
            toPlayer = to ? timer.progress : (1f - timer.progress);
            yield return null;
        }
        // The end value is set explicitly, so the blend finishes exactly at 1 or 0 whatever the
        // last progress was.
        toPlayer = to ? 1f : 0f;
    }

    public Coroutine JumpToHead(float duration)
    {
        return StartCoroutine(MoveToHead(duration));
    }

    IEnumerator MoveToHead(float dur)
    {
        // This local start hides the start-position field. It only holds the attack distance at
        // the beginning of the shrink.
        var start = attackDistance;
        var timer = new Timer(dur);
        while(timer)
        {
            attackDistance = Mathf.Lerp(start, 0f, timer.progress);
            yield return null;
        }
    }
}
