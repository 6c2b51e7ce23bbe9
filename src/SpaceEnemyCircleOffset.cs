/*
 * Supplies SpaceEnemy with an offset that places the enemy at a claimed spot in the player's
 * right/up plane, at a distance along the player's forward axis. OnActivate claims the spot. A
 * spawned enemy starts at 0.4 of the follow distance and flies in to minZ first. AnimateZ then
 * repeats a cycle: it moves z from minZ to maxZ over flyIn seconds, then faces the player and
 * waits for the eel attack. It then blends from the enemy's actual offset back to the spot over
 * one second. OnDeactivate stops both coroutines and returns the spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpaceEnemyCircleOffset : SpaceEnemyOffset
{
    public Vector3 offset;
    public float minZ;
    public float maxZ;
    public float flyIn = 10f;
    private SpaceEnemyEelAttack attack;
    private SpaceEnemy enemy;
    private SpaceEnemyFollowSpline follow;

    public void OnActivate()
    {
        attack = GetComponent<SpaceEnemyEelAttack>();
        enemy = GetComponent<SpaceEnemy>();
        follow = GetComponent<SpaceEnemyFollowSpline>();
        Vector2 newOffset = Vector2.zero;
        // If no spot is free, the offset is left as it was and no animation starts.
        if(spots.GetRandomSpot(this, out newOffset))
        {
            offset = newOffset;
            offset.z = (enemy.isSpawn) ? (follow.distanceFromPlayer * 0.4f) : minZ;
            if(enemy.isSpawn)
            {
                StartCoroutine("AnimateSpawn");
            }
            else
            {
                StartCoroutine("AnimateZ");
            }
        }
    }

    IEnumerator AnimateSpawn()
    {
        yield return new WaitForSeconds(1f);
        var src = offset;
        var dst = offset;
        dst.z = minZ;
        // The random factor staggers spawned enemies. With flyIn 10, the fly-in lasts 8 to 12
        // seconds.
        var timer = new Timer(flyIn * Random.Range(0.8f, 1.2f));
        while(timer)
        {
            offset = Vector3.Lerp(src, dst, timer.progress);
            yield return null;
        }
        StartCoroutine("AnimateZ");
    }

    IEnumerator AnimateZ()
    {
        while(true)
        {
            var timer = new Timer(flyIn);
            while(timer)
            {
                offset.z = Mathf.Lerp(minZ, maxZ, timer.progress);
                yield return null;
            }

            enemy.focusType = SpaceEnemy.FocusType.player;
            // OnAttack returns null when no attack starts, and yielding null only waits one frame.
            yield return attack.OnAttack();
            enemy.focusType = SpaceEnemy.FocusType.offset;
            offset.z = minZ;
            // The source is read before FinishJump, so the offset continues from where the lunge
            // ended instead of snapping back.
            var src = enemy.GetCurrentActualOffset();
            var dst = offset;

            offset = src;
            enemy.FinishJump();

            timer = new Timer(1f);
            while(timer)
            {
                offset = Vector3.Lerp(src, dst, timer.progress);
                yield return null;
            }
        }
    }

    public void OnDeactivate()
    {
        StopCoroutine("AnimateSpawn");
        StopCoroutine("AnimateZ");
        spots.AbandonSpot(this);
    }

    public override Vector3 Offset()
    {
        // Converts the offset into world space using the player's right, up and forward axes.
        return offset.x * radius.player.transform.right +
            offset.y * radius.player.transform.up + 
                offset.z * radius.player.transform.forward;
    }
}
