/*
 * A spinning mine that explodes when the player touches it or after enough bullet hits. Each
 * bullet hit aborts the bullet, plays a sound and lowers hitPoints. At zero, the mine awards
 * experience and explodes. Explode spawns the explosion prefab and hides every child.
 * SetActive(false), broadcast by the path segment, restores hit points and children so the mine
 * can be met again.
 */
using UnityEngine;

public class Mine : MonoBehaviour
{
    public GameObject explosionPrefab;
    public float rotationSpeed = 10f;
    public int maxHitpoints = 3;
    public CharacterStats.ExperienceType experience = CharacterStats.ExperienceType.KillMine;
    /// <summary>
    /// Awake overwrites this value with maxHitpoints.
    /// </summary>
    private int hitPoints = 3;
    private Vector3 axis;
    private ManagedClip hitAudio;

    void Awake()
    {
        hitPoints = maxHitpoints;
        transform.rotation = Random.rotation;
        axis = Random.onUnitSphere;
        hitAudio = ManagedAudio.GetClip("minehitlaser");
    }

    void Reset()
    {
        hitPoints = maxHitpoints;
        foreach(Transform t in transform)
        {
            t.gameObject.SetActiveRecursively(true);
        }
    }

    void Explode(Transform player)
    {
        var expl = (GameObject)Instantiate(explosionPrefab, transform.position, transform.rotation);
        if(player != null)
        {
            // When the player caused the explosion, it is parented to the player and moves with
            // them. A bullet kill passes null and leaves it in the world.
            expl.transform.parent = player;
        }
        foreach(Transform t in transform)
        {
            t.gameObject.SetActiveRecursively(false);
        }
    }

    public void HitByPlayer(GameObject player)
    {
        Explode(player.transform);
    }

    public void HitByBullet(Bullet bullet)
    {
        bullet.Abort();
        hitAudio.PlayOnce(transform.position);
        // With maxHitpoints 3, the third bullet hit sets off the explosion.
        --hitPoints;
        if(hitPoints <= 0)
        {
            CharacterStats.AddExperience(experience);
            Explode(null);
        }
    }

    void SetActive(bool to)
    {
        if(!to)
        {
            Reset();
        }
    }

    void Update()
    {
        transform.Rotate(axis * rotationSpeed * Time.deltaTime);
    }
}
