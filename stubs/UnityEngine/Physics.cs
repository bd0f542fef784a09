// Engine stand-in (not Unity): plain physics over axis-aligned bounds (rotation of colliders is
// ignored): colliders, CharacterController.Move, rigidbodies, trigger and collision messages,
// ray casts and sphere queries, and the cloth the scripts read.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    /// A collider counts only while it is enabled and on an active object.
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
        /// World-space axis-aligned bounds; the shape's centre follows the object, its size is scaled by it.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            Vector3 min = b.min, max = b.max;
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }

        internal Vector3 Scale { get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }

        /// Bounds of an upright capsule (box of radius × height along y, at least a sphere).
        internal Bounds Capsule(Vector3 center, float radius, float height)
        {
            Vector3 s = Scale;
            float r = radius * Mathf.Max(s.x, s.z);
            float h = Mathf.Max(height * s.y, 2 * r);
            return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, h, 2 * r));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, Scale)); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Scale;
                float d = 2 * radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
                return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public override Bounds bounds { get { return Capsule(center, radius, height); } }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public override Bounds bounds { get { return Capsule(center, radius, height); } }

        /// Moves by motion, stopping on the solid colliders it meets (not those it overlaps at the
        /// start), and sends OnControllerColliderHit to its object for each of them.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            // There is no step offset or slope limit here, unlike Unity's CharacterController,
            // which climbs steps and slopes within those settings.
            collisionFlags = Physics.Sweep(this, motion, hits);
            isGrounded = (collisionFlags & CollisionFlags.Below) != 0;
            foreach (ControllerColliderHit hit in hits)
            {
                hit.controller = this;
                gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            }
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public float mass = 1;
        internal Vector3 force;
        /// A force (ForceMode.Force): changes the velocity by force / mass over the next physics step.
        public void AddForce(Vector3 force) { this.force += force; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    /// <summary>
    /// Only collider, point and distance are filled in this stub, unlike Unity's RaycastHit, which
    /// also gives the surface normal, transform and rigidbody.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        const float Eps = 1e-4f;   // overlaps smaller than this are contact, not overlap
        const float Skin = 1e-3f;  // solid colliders this close count as touching

        class PairComparer : IEqualityComparer<KeyValuePair<Collider, Collider>>
        {
            public bool Equals(KeyValuePair<Collider, Collider> p, KeyValuePair<Collider, Collider> q)
            {
                return ReferenceEquals(p.Key, q.Key) && ReferenceEquals(p.Value, q.Value);
            }
            public int GetHashCode(KeyValuePair<Collider, Collider> p) { return p.Key.GetHashCode() * 31 + p.Value.GetHashCode(); }
        }
        static HashSet<KeyValuePair<Collider, Collider>> triggerPairs = NewPairs(), touchPairs = NewPairs();
        static HashSet<KeyValuePair<Collider, Collider>> NewPairs() { return new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer()); }

        internal static void Reset()
        {
            gravity = new Vector3(0, -9.81f, 0);
            triggerPairs = NewPairs();
            touchPairs = NewPairs();
        }

        static bool Counts(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

        static List<Collider> Colliders()
        {
            List<Collider> r = new List<Collider>();
            foreach (Component c in Engine.components) if (c is Collider && Counts((Collider)c)) r.Add((Collider)c);
            return r;
        }

        /// Whether a and b overlap by more than -margin on every axis (a positive margin: come within it), skipping axis skip.
        static bool Overlaps(Bounds a, Bounds b, float margin, int skip = -1)
        {
            for (int i = 0; i < 3; i++)
                if (i != skip && (a.min[i] >= b.max[i] + margin || a.max[i] <= b.min[i] - margin)) return false;
            return true;
        }

        /// Moves self's object by motion one axis at a time (y first), each stopped at the nearest solid
        /// collider ahead; colliders overlapped at the start are passed through. Hits are added to hits.
        internal static CollisionFlags Sweep(Collider self, Vector3 motion, List<ControllerColliderHit> hits)
        {
            List<Collider> solids = new List<Collider>();
            Bounds start = self.bounds;
            foreach (Collider c in Colliders())
                if (c != self && !c.isTrigger && !Overlaps(start, c.bounds, -Eps)) solids.Add(c);

            CollisionFlags flags = CollisionFlags.None;
            foreach (int i in new[] { 1, 0, 2 })
            {
                float d = motion[i];
                if (d == 0) continue;
                Bounds b = self.bounds;
                float allowed = Mathf.Abs(d);
                List<KeyValuePair<Collider, float>> ahead = new List<KeyValuePair<Collider, float>>();
                foreach (Collider c in solids)
                {
                    Bounds o = c.bounds;
                    float gap = d > 0 ? o.min[i] - b.max[i] : b.min[i] - o.max[i];
                    if (gap < -Eps || gap >= Mathf.Abs(d) || !Overlaps(b, o, -Eps, i)) continue;
                    ahead.Add(new KeyValuePair<Collider, float>(c, gap));
                    allowed = Mathf.Min(allowed, Mathf.Max(0, gap));
                }
                Vector3 step = Vector3.zero;
                step[i] = d > 0 ? allowed : -allowed;
                self.transform.position += step;
                if (ahead.Count == 0) continue;

                flags |= i != 1 ? CollisionFlags.Sides : d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                Vector3 normal = Vector3.zero;
                normal[i] = d > 0 ? -1 : 1;
                foreach (KeyValuePair<Collider, float> a in ahead)
                    if (a.Value <= allowed + Eps)
                        hits.Add(new ControllerColliderHit
                        {
                            collider = a.Key, point = a.Key.ClosestPointOnBounds(self.bounds.center),
                            normal = normal, moveDirection = motion.normalized
                        });
            }
            return flags;
        }

        /// One physics step: rigidbodies move, then trigger and collision messages are sent.
        internal static void Simulate(float deltaTime)
        {
            foreach (Component comp in Engine.components.ToArray())
            {
                Rigidbody body = comp as Rigidbody;
                if (body == null || body.destroyed || body.isKinematic || !body.gameObject.activeInHierarchy) continue;
                if (body.useGravity) body.velocity += gravity * deltaTime;
                body.velocity += body.force / body.mass * deltaTime;
                body.force = Vector3.zero;
                Collider shape = null;
                foreach (Collider c in body.gameObject.GetComponents<Collider>())
                    if (shape == null && Counts(c) && !c.isTrigger) shape = c;
                if (shape == null) { body.transform.position += body.velocity * deltaTime; continue; }
                List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
                Sweep(shape, body.velocity * deltaTime, hits);
                Vector3 v = body.velocity;
                foreach (ControllerColliderHit hit in hits)
                    for (int i = 0; i < 3; i++) if (hit.normal[i] != 0) v[i] = 0;
                body.velocity = v;
            }
            Contacts();
        }

        static bool Dynamic(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }

        /// Trigger enter/exit and collision enter, to both objects, for pairs where one side has a
        /// Rigidbody or is a CharacterController. A collider that stops counting leaves without a message.
        static void Contacts()
        {
            List<Collider> all = Colliders();
            HashSet<KeyValuePair<Collider, Collider>> triggers = NewPairs(), touches = NewPairs();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || !Dynamic(a) && !Dynamic(b)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (Overlaps(a.bounds, b.bounds, trigger ? 0 : Skin)) (trigger ? triggers : touches).Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
            List<KeyValuePair<Collider, Collider>> exited = new List<KeyValuePair<Collider, Collider>>();
            List<KeyValuePair<Collider, Collider>> hit = new List<KeyValuePair<Collider, Collider>>();
            foreach (KeyValuePair<Collider, Collider> p in triggers) if (!triggerPairs.Contains(p)) entered.Add(p);
            foreach (KeyValuePair<Collider, Collider> p in triggerPairs) if (!triggers.Contains(p) && Counts(p.Key) && Counts(p.Value)) exited.Add(p);
            foreach (KeyValuePair<Collider, Collider> p in touches) if (!touchPairs.Contains(p)) hit.Add(p);
            triggerPairs = triggers;
            touchPairs = touches;

            foreach (KeyValuePair<Collider, Collider> p in exited) { Send(p.Key, "OnTriggerExit", p.Value); Send(p.Value, "OnTriggerExit", p.Key); }
            foreach (KeyValuePair<Collider, Collider> p in entered) { Send(p.Key, "OnTriggerEnter", p.Value); Send(p.Value, "OnTriggerEnter", p.Key); }
            // Only entering contacts get a collision message here, unlike Unity, which also sends
            // OnCollisionStay, OnCollisionExit and OnTriggerStay.
            foreach (KeyValuePair<Collider, Collider> p in hit)
            {
                Send(p.Key, "OnCollisionEnter", new Collision { collider = p.Value });
                Send(p.Value, "OnCollisionEnter", new Collision { collider = p.Key });
            }
        }

        static void Send(Collider to, string message, object value)
        {
            if (!to.destroyed) to.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
        }
        /// The nearest collider the ray enters within distance; one the ray starts inside (or on) is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float enter = 0, exit = distance;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i];
                    if (d == 0) { if (o < b.min[i] || o > b.max[i]) enter = exit + 1; continue; }
                    float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (enter > exit || Inside(b, ray.origin)) continue;
                if (found && enter >= hitInfo.distance) continue;
                found = true;
                hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * enter, distance = enter };
            }
            return found;
        }

        static bool Inside(Bounds b, Vector3 p) { return Overlaps(b, new Bounds(p, Vector3.zero), Eps); }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, ~0);
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> r = new List<Collider>();
            foreach (Collider c in Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius) r.Add(c);
            return r.ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }
    }

    /// The host sets the vertices (Unity reads them from the simulated cloth).
    public class Cloth : Component
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class InteractiveCloth : Cloth
    {
        /// The collider the cloth holds (not Unity API: the host reads it).
        public Collider attachedCollider { get; private set; }
        public void AttachToCollider(Collider collider) { attachedCollider = collider; }
    }
}
