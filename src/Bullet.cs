/*
 * Describes a projectile with a source, a target and damage, which can ignore colliders or objects
 * and can be aborted.
 */
using UnityEngine;

public interface Bullet
{
    GameObject source { get; set; }
    GameObject target { get; set; }
    float damage { get; set; }

    void Ignore(Collider c);
    void Ignore(GameObject go);
    void Abort();
}
