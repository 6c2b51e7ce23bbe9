/*
 * Steers a projectile toward its target each physics step, reports what it hits and then removes
 * itself. Start runs the lifetime as a coroutine: it waits lifeTime minus fadeTime unless Abort
 * ends that wait early, fades the material alpha to zero over fadeTime, then destroys the object.
 * Collisions and triggers go through CollideWith, which aborts and sends HitByBullet up the hit
 * object's hierarchy; the abort flag then blocks further steering and hits.
 */
using System.Collections;
using UnityEngine;

public class BulletControl : BulletBase {
    public float lifeTime = 3;
    public float fadeTime = 0.3f;
    public float force = 300;
    public float maxAngle = 0.5f;
    public bool bounce = true;
    public Renderer render;

    bool abort;
    
    IEnumerator Start() {
        // With lifeTime 3 and fadeTime 0.3, the fade begins after 2.7 seconds, or sooner if Abort
        // sets the flag.
        Timer timer = new Timer(lifeTime - fadeTime);
        while (timer && !abort) {
            yield return null;
        }
        timer = new Timer(fadeTime);
        Color startColor = Utils.GetColor(render.material);
        Color endColor = startColor;
        endColor.a = 0;
        while (timer) {
            Utils.SetColor(render.material, Color.Lerp(startColor, endColor, timer.progress));
            yield return null;
        }
        Utils.SafeDestroy(gameObject);
    }
    
    public override void Abort() {
        rigidbody.velocity = Vector3.zero;
        abort = true;
    }
    
    void FixedUpdate() {
        if (target != null && !abort) {
            Vector3 pointAt = target.transform.position - transform.position;
            Vector3 shootingDir = rigidbody.velocity;
            // The stop test uses the length after Utils.FlattenY, while the steering direction
            // keeps the full offset.
            float length = Utils.FlattenY(pointAt).magnitude;
            
            if (length == 0) {
                return;
            }

            // A dot below maxAngle (0.5 by default, so more than 60 degrees off the flight
            // direction) stops steering for this step.
            if (Vector3.Dot(pointAt.normalized, shootingDir.normalized) < maxAngle) {
                return;
            }

            // Removing the part along the velocity leaves a sideways push that bends the path
            // rather than adding speed.
            pointAt -= Vector3.Project(pointAt, shootingDir);

            if (length < 1) {
                CollideWith(target.transform);
                return;
            }

            rigidbody.AddForce(pointAt.normalized * force);
        }
    }
    
    void CollideWith(Transform t) {
        Abort();
        t.SendMessageUpwards("HitByBullet", this, SendMessageOptions.DontRequireReceiver);
    }
    
    void OnCollisionEnter(Collision c) {
        if (!abort) {
            CollideWith(c.transform);
        }
    }

    void OnTriggerEnter(Collider c) {
        if (!abort) {
            if (!(c.isTrigger && c.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast"))) {
                CollideWith(c.transform);
            }
        }
    }
    
    void OnCollisionExit() {
        // After a bounce the bullet faces its new velocity, keeping its old facing when slower
        // than 0.1.
        transform.forward = rigidbody.velocity.magnitude > 0.1f ? rigidbody.velocity : transform.forward;
    }
}
