// Stand-in for the Unity engine: plain physics. Colliders have world bounds; rays and lines test those
// bounds; trigger and collision messages come from bounds overlap; rigidbodies move by velocity and
// gravity; CharacterController.Move moves, lands on what is below and is stopped by what is beside it.
// Also AudioSource, which plays for its clip's length without making a sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_enabled = true;
        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger;
        public PhysicMaterial material;
        public Rigidbody attachedRigidbody
        {
            get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
        }
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }
        public Bounds bounds { get { return Physics.TransformBounds(LocalBounds(), transform); } }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds() { return new Bounds(center, size); }
    }
    public sealed class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * radius * 2); }
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1;
        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * radius * 2;
            size[direction] = Mathf.Max(height, radius * 2);
            return new Bounds(center, size);
        }
    }
    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex, smoothSphereCollisions;
        internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); }
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }

    public sealed class CharacterController : Collider
    {
        public Vector3 center;
        /// <summary>
        /// slopeLimit is stored but Move never reads it, while Unity's controller will not climb
        /// slopes steeper than this angle.
        /// </summary>
        public float radius = 0.5f, height = 2, slopeLimit = 45, stepOffset = 0.3f;
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public Vector3 velocity { get; private set; }
        internal override Bounds LocalBounds() { return new Bounds(center, new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2)); }

        /// <summary>
        /// Move sends no OnControllerColliderHit message, which Unity sends for each surface the
        /// controller hits while moving.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            CollisionFlags flags = CollisionFlags.None;
            Bounds b = bounds;
            float bottom = b.min.y;
            transform.position = start + new Vector3(motion.x, 0, motion.z);
            foreach (Collider c in Physics.Solids(this))
            {
                Bounds o = c.bounds;
                if (o.max.y > bottom + stepOffset && Physics.Overlap(bounds, o))
                {
                    // A blocking solid cancels the whole horizontal step, so the controller stops
                    // dead at walls instead of sliding along them as it does in Unity.
                    transform.position = start;
                    flags |= CollisionFlags.Sides;
                    break;
                }
            }
            Vector3 mid = transform.position;
            transform.position = mid + new Vector3(0, motion.y, 0);
            Bounds moved = bounds;
            foreach (Collider c in Physics.Solids(this))
            {
                Bounds o = c.bounds;
                if (!Physics.Overlap(moved, o) && !(motion.y <= 0 && Physics.FootprintOver(moved, o) && o.max.y <= bottom + stepOffset && o.max.y >= moved.min.y)) continue;
                if (motion.y <= 0 && o.max.y <= bottom + stepOffset)
                {
                    transform.position = new Vector3(mid.x, mid.y + (o.max.y - bottom), mid.z);
                    flags |= CollisionFlags.Below;
                    moved = bounds;
                }
                else if (motion.y > 0 && o.min.y >= b.max.y - 0.001f)
                {
                    transform.position = mid;
                    flags |= CollisionFlags.Above;
                }
            }
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }
        public bool SimpleMove(Vector3 speed)
        {
            // The y of speed is kept, and gravity is added as a steady speed on every call, so
            // falls never speed up. Unity ignores speed.y and lets gravity build up the falling
            // speed over time.
            Move((speed + Physics.gravity) * Time.deltaTime);
            return isGrounded;
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, freezeRotation;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.deltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        /// <summary>
        /// The position is ignored and no torque is added, unlike Unity, where a force off the
        /// centre of mass also spins the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
        /// <summary>
        /// Simulate never applies angularVelocity or angularDrag, so torque never turns the body
        /// here.
        /// </summary>
        public void AddTorque(Vector3 torque) { if (!isKinematic) angularVelocity += torque / mass * Time.deltaTime; }
        public void AddExplosionForce(float force, Vector3 explosionPosition, float radius, float upwardsModifier)
        {
            Vector3 d = transform.position - explosionPosition;
            float dist = d.magnitude;
            if (dist > radius) return;
            Vector3 dir = (d + Vector3.up * upwardsModifier).normalized;
            // The push is applied as an impulse and measured from the body's pivot, while Unity's
            // default mode for this call is ForceMode.Force and it measures distance to the
            // collider's surface.
            AddForce(dir * force * (1 - dist / radius), ForceMode.Impulse);
        }
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<long> ignored = new HashSet<long>();
        static readonly HashSet<long> touching = new HashSet<long>();
        static readonly Dictionary<int, Collider> byId = new Dictionary<int, Collider>();
        static GameObject hovered;

        internal static void Reset() { ignored.Clear(); touching.Clear(); byId.Clear(); hovered = null; gravity = new Vector3(0, -9.81f, 0); }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        internal static Bounds TransformBounds(Bounds local, Transform t)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 mn = local.min, mx = local.max;
            Bounds r = new Bounds(m.MultiplyPoint3x4(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
                r.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
            return r;
        }
        // Overlap with some depth, so that touching faces (a body standing on the ground) do not count.
        internal static bool Overlap(Bounds a, Bounds b)
        {
            const float e = 0.0001f;
            return a.min.x < b.max.x - e && a.max.x > b.min.x + e && a.min.y < b.max.y - e && a.max.y > b.min.y + e && a.min.z < b.max.z - e && a.max.z > b.min.z + e;
        }
        internal static bool FootprintOver(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.z < b.max.z && a.max.z > b.min.z;
        }

        static IEnumerable<Collider> Colliders()
        {
            return Engine.Live<Collider>().Where(c => c.enabled && !c.m_destroyed);
        }
        internal static IEnumerable<Collider> Solids(Collider self)
        {
            return Colliders().Where(c => c != self && !c.isTrigger && !ignored.Contains(Key(self, c)) && !c.transform.IsChildOf(self.transform));
        }

        public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }

        static bool Cast(Ray ray, float distance, int mask, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in CastAll(ray, distance, mask))
                if (!found || h.distance < hit.distance) { hit = h; found = true; }
            return found;
        }
        static IEnumerable<RaycastHit> CastAll(Ray ray, float distance, int mask)
        {
            foreach (Collider c in Colliders().ToArray())
            {
                if ((mask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float d;
                if (b.Contains(ray.origin) || !b.IntersectRay(ray, out d) || d > distance) continue;
                Vector3 p = ray.GetPoint(d);
                yield return new RaycastHit { point = p, distance = d, collider = c, normal = Normal(b, p) };
            }
        }
        static Vector3 Normal(Bounds b, Vector3 p)
        {
            Vector3 rel = p - b.center, ext = b.extents;
            Vector3 n = Vector3.zero;
            float best = -1;
            for (int i = 0; i < 3; i++)
            {
                float f = ext[i] > 0 ? Mathf.Abs(rel[i]) / ext[i] : 1;
                if (f > best) { best = f; n = Vector3.zero; n[i] = Mathf.Sign(rel[i]); }
            }
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Cast(new Ray(origin, direction), Mathf.Infinity, DefaultRaycastLayers, out h); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Cast(new Ray(origin, direction), distance, DefaultRaycastLayers, out h); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Cast(new Ray(origin, direction), distance, layerMask, out h); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Cast(new Ray(origin, direction), Mathf.Infinity, DefaultRaycastLayers, out hit); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Cast(new Ray(origin, direction), distance, DefaultRaycastLayers, out hit); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Cast(new Ray(origin, direction), distance, layerMask, out hit); }
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Cast(ray, Mathf.Infinity, DefaultRaycastLayers, out hit); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Cast(ray, distance, DefaultRaycastLayers, out hit); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Cast(ray, distance, layerMask, out hit); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return CastAll(ray, distance, layerMask).ToArray(); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask)
        {
            Vector3 d = end - start;
            return Cast(new Ray(start, d), d.magnitude, layerMask, out hit);
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            Bounds s = new Bounds(position, Vector3.one * radius * 2);
            return Colliders().Where(c => c.bounds.Intersects(s)).ToArray();
        }

        // One physics step: bodies move, then overlaps give trigger and collision messages.
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody r in Engine.Live<Rigidbody>().ToArray())
            {
                if (r.isKinematic) continue;
                if (r.useGravity) r.velocity += gravity * dt;
                if (r.drag > 0) r.velocity *= Mathf.Clamp01(1 - r.drag * dt);
                // Bodies pass freely through solids: overlaps only send messages, with no
                // push-back or change of velocity like the response Unity's solver gives.
                r.transform.position += r.velocity * dt;
            }
            Collider[] all = Colliders().ToArray();
            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool bodyA = ra != null || a is CharacterController, bodyB = rb != null || b is CharacterController;
                    if (!bodyA && !bodyB || ra != null && ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic || rb != null && !rb.isKinematic)) continue;
                    long key = Key(a, b);
                    if (ignored.Contains(key) || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add(key);
                    byId[a.GetInstanceID()] = a; byId[b.GetInstanceID()] = b;
                    if (!touching.Contains(key)) Contact(a, b, trigger, true);
                }
            }
            foreach (long key in touching.ToArray())
            {
                if (now.Contains(key)) continue;
                Collider a, b;
                if (byId.TryGetValue((int)(key >> 32), out a) && byId.TryGetValue((int)(uint)key, out b) && a && b && a.enabled && b.enabled && a.gameObject.active && b.gameObject.active)
                    Contact(a, b, a.isTrigger || b.isTrigger, false);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Contact(Collider a, Collider b, bool trigger, bool enter)
        {
            // Only Enter and Exit are sent, never OnTriggerStay or OnCollisionStay, which Unity
            // sends on each step while the contact lasts.
            string message = (trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter" : "Exit");
            Tell(a, b, message, trigger);
            if (a && b) Tell(b, a, message, trigger);
        }
        static void Tell(Collider self, Collider other, string message, bool trigger)
        {
            object arg = trigger ? (object)other : new Collision { collider = other, relativeVelocity = Velocity(other) - Velocity(self) };
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody r = self.attachedRigidbody;
            if (r != null && r.gameObject != self.gameObject) r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
        static Vector3 Velocity(Collider c) { Rigidbody r = c.attachedRigidbody; return r != null ? r.velocity : Vector3.zero; }

        // OnMouseEnter, OnMouseExit and OnMouseDown from a ray from the main camera through the mouse.
        internal static void MouseEvents()
        {
            Camera cam = Camera.main;
            GameObject over = null;
            RaycastHit hit;
            if (cam != null && Cast(cam.ScreenPointToRay(Input.mousePosition), Mathf.Infinity, DefaultRaycastLayers, out hit)) over = hit.collider.gameObject;
            if (over != hovered)
            {
                if (hovered) hovered.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                hovered = over;
                if (over) over.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            }
            if (over && Input.GetMouseButtonDown(0)) over.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            // OnMouseOver, OnMouseDrag and OnMouseUpAsButton are never sent, and OnMouseUp goes to
            // whatever is under the mouse on release, not, as in Unity, to the object that was
            // pressed.
            if (over && Input.GetMouseButtonUp(0)) over.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute;
        public bool playOnAwake = true;
        public float minDistance = 1, maxDistance = 500, dopplerLevel = 1, panLevel = 1;
        public float time;
        public bool isPlaying { get; private set; }
        public void Play()
        {
            if (clip == null) return;
            time = 0;
            isPlaying = true;
        }
        public void Stop() { isPlaying = false; time = 0; }
        public void Pause() { isPlaying = false; }
        // Real time, as sound is not slowed by Time.timeScale; the clip lasts its length over pitch.
        internal void Advance(float dt)
        {
            if (!isPlaying || clip == null) return;
            time += Engine.frameTime * Mathf.Abs(pitch);
            if (time < clip.length) return;
            if (loop && clip.length > 0) time = Mathf.Repeat(time, clip.length);
            else Stop();
        }
    }
}
