/*
 * Lunge-and-bite attack for an eel enemy, limited by the shared EnemyCounter. OnAttack starts Go
 * only when no attack is running and the counter allows one. Go registers the attack and jumps
 * toward the player over 2 seconds. It then plays the attack animation while closing onto the
 * head, with the hit and bite sound landing partway through. OnHalt and StopAll end a running
 * attack and release the counter slot. After StopAll, OnAttack refuses every new attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpaceEnemyEelAttack : MonoBehaviour
{
    private Animation anim;
    private AnimationProperties props;
    private SpaceEnemy enemy;
    public string[] biteSounds = new string[] { "eelbite1", "eelbite2" };
    private List<ManagedClip> _biteSounds;

    public float biteTime = 0.75f;
    /// <summary>
    /// Despite the name, this holds the EnemyCounter, which limits how many attacks run at once.
    /// </summary>
    private EnemyCounter spots;
    private bool attacking = false;
    private CharacterCollision player;
    private bool stopAll;
    public float attackDistance = 4f;

    void Start()
    {
        props = GetComponentInChildren<AnimationProperties>();
        anim = GetComponentInChildren<Animation>();
        enemy = GetComponent<SpaceEnemy>();
        spots = (EnemyCounter)FindObjectOfType(typeof(EnemyCounter));
        player = (CharacterCollision)FindObjectOfType(typeof(CharacterCollision));
        _biteSounds = new List<ManagedClip>();
        foreach (var s in biteSounds)
        {
            _biteSounds.Add(ManagedAudio.GetClip(s));
        }
    }

    void StopAll()
    {
        if (stopAll)
        {
            return;
        }
        stopAll = true;
        // The stopAll flag makes this run at most once.
        OnHalt();
    }

    void OnHalt()
    {
        if(attacking)
        {
            // Ending the attack here keeps the counter's StartAttack and EndAttack balanced when
            // an attack is cut short.
            spots.EndAttack();
            attacking = false;
            // Stopping all coroutines also cancels a pending SoundBite, so a halted eel does not
            // land its hit.
            StopAllCoroutines();
        }
    }

    public Coroutine OnAttack()
    {
        if (stopAll)
        {
            return null;
        }
        if(!attacking && spots.CanAttack())
        {
            return StartCoroutine("Go");
        }
        return null;
    }

    IEnumerator SoundBite(float animDuration)
    {
        var s = ((ManagedClip)Utils.PickRandom(_biteSounds));
        // biteTime is a fraction of the animation. For example, 0.75 of a 1.2 s animation waits
        // 0.9 s.
        yield return new WaitForSeconds(biteTime * animDuration);
        player.OnHit(HitType.eel);
        s.PlayOnce(gameObject);
    }

    IEnumerator Go()
    {
        attacking = true;
        spots.StartAttack();
        yield return enemy.JumpToPlayer(2f, attackDistance, true);
        anim.CrossFade("attack", props.GetFadeInTime("attack"));
        // Playback speed is taken into account, so a clip of length 2 at speed 2 lasts 1 second.
        var animDuration = (anim["attack"].length / anim["attack"].speed);
        // The bite timer runs alongside JumpToHead, so the hit lands during the final approach.
        StartCoroutine("SoundBite", animDuration);
        yield return enemy.JumpToHead(animDuration);
        // Blending to weight 0 fades the attack animation out over its fade time.
        anim.Blend("attack", 0f, props.GetFadeInTime("attack"));
        attacking = false;
        spots.EndAttack();
    }
}
