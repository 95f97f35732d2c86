// Stand-in for the Unity engine's physics types (Rigidbody, colliders, Collision, Physics queries).
// Physics.Step (called by the frame loop after FixedUpdate) moves rigidbodies by their velocity and sends the
// trigger/collision messages of overlapping collider bounds; the queries test those bounds. No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Rigidbody gathers AddForce input as a pending velocity change. Physics.Step adds that change
    /// and gravity, zeroes frozen axes and moves the transform, then compares colliders as
    /// axis-aligned boxes, as Raycast and CheckSphere also do. The pairs found touching in one step
    /// decide whether the next step sends Stay or Exit.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        /// <summary>
        /// This is only stored: Step never rotates a body, unlike Unity, which turns the body by
        /// this each step.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Sets the transform at once, where Unity applies the move at the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) force *= Time.fixedDeltaTime;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass > 0 ? mass : 1;
            pending += force;
        }
        // Forces added during a frame change the velocity at the next physics step, as in the engine.
        internal Vector3 pending;
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
        /// <summary>
        /// The position is ignored, so no torque results, unlike Unity, which also spins the body
        /// when the point is off its center of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
        // Pushes away from the explosion, falling off linearly to nothing at radius.
        public void AddExplosionForce(float force, Vector3 explosionPosition, float radius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
        {
            // The upwardsModifier argument is ignored here, while Unity uses it to shift the
            // apparent explosion point so the body is lifted.
            var d = transform.position - explosionPosition;
            if (radius > 0 && d.magnitude > radius) return;
            AddForce(d.normalized * force * (radius > 0 ? 1 - d.magnitude / radius : 1), mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => WorldBounds(transform, LocalCenter, LocalSize);
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;
        // A mesh collider without a mesh has no shape: nothing touches it.
        internal bool Solid => enabled && (this is not MeshCollider m || m.sharedMesh != null);
        // Axis-aligned box of a local box placed by the transform's position and scale (rotation ignored).
        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            var s = t.lossyScale;
            return new Bounds(t.position + Vector3.Scale(center, s), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
        }
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            return Vector3.Max(b.min, Vector3.Min(b.max, position));
        }
        /// <summary>
        /// Gives the nearest point on the axis-aligned box rather than on the collider's real
        /// shape, as Unity does.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => ClosestPointOnBounds(position);
        internal Rigidbody Body
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT) if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
                return null;
            }
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter => center;
        /// <summary>
        /// The box scales per axis, while Unity keeps the sphere round and scales the radius by the
        /// largest axis of the scale.
        /// </summary>
        internal override Vector3 LocalSize => Vector3.one * radius * 2;
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        internal override Vector3 LocalCenter => center;
        /// <summary>
        /// The capsule always stands along Y, but Unity's capsule can lie along X or Z through its
        /// direction property, which this stub lacks.
        /// </summary>
        internal override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override Vector3 LocalCenter => sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero;
        internal override Vector3 LocalSize => sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero;
    }

    // What a collision message hands over: the other object's collider and the contacts.
    public class Collision
    {
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static Dictionary<(Collider a, Collider b), bool> touching = new Dictionary<(Collider, Collider), bool>();

        static List<Component> Live() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).ToList();
        static IEnumerable<Collider> Colliders() => Live().OfType<Collider>().Where(c => c.Solid);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = Hits(origin, direction, maxDistance).OrderBy(h => (h.point - origin).sqrMagnitude).FirstOrDefault();
            return hitInfo.collider != null;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity) => Hits(origin, direction, maxDistance).ToArray();
        /// <summary>
        /// Tests the boxes, so it can report contact near the corners of a sphere or capsule where
        /// Unity, which uses the real shapes, would not.
        /// </summary>
        public static bool CheckSphere(Vector3 position, float radius) => Colliders().Any(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius);
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        // Ray against each collider's box (slab test); a box holding the origin is not hit, as in the engine.
        static IEnumerable<RaycastHit> Hits(Vector3 o, Vector3 d, float max)
        {
            d = d.normalized;
            if (d == Vector3.zero) yield break;
            foreach (var c in Colliders())
            {
                Vector3 lo = c.bounds.min, hi = c.bounds.max;
                float near = 0, far = max;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float oi = At(o, i), di = At(d, i), a = At(lo, i), z = At(hi, i);
                    if (Math.Abs(di) < 1e-7f) { if (oi < a || oi > z) far = -1; continue; }
                    float t1 = (a - oi) / di, t2 = (z - oi) / di;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near > 0) yield return new RaycastHit { collider = c, point = o + d * near };
            }
        }

        // One physics step: move, then Enter/Stay/Exit messages for pairs whose boxes overlap. A pair needs a
        // rigidbody on one side; it is a trigger pair if either collider is a trigger, else it needs a moving body.
        internal static void Step()
        {
            float dt = Time.deltaTime;
            if (dt <= 0) return;
            var live = Live();
            foreach (var rb in live.OfType<Rigidbody>().Where(r => !r.isKinematic))
            {
                rb.velocity += rb.pending;
                rb.pending = Vector3.zero;
                if (rb.useGravity) rb.velocity += gravity * dt;
                var v = rb.velocity;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                rb.velocity = v;
                rb.transform.position += v * dt;
            }
            var cols = live.OfType<Collider>().Where(c => c.Solid).Select(c => (c, rb: c.Body, b: c.bounds)).ToList();
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (x, y) = (cols[i], cols[j]);
                    if (x.rb == y.rb || !Overlap(x.b, y.b) || ignored.Contains((x.c, y.c))) continue;
                    bool trigger = x.c.isTrigger || y.c.isTrigger;
                    if (trigger || x.rb != null && !x.rb.isKinematic || y.rb != null && !y.rb.isKinematic) now[(x.c, y.c)] = trigger;
                }
            sent.Clear();
            foreach (var p in now) Send(p.Key.Item1, p.Key.Item2, p.Value, touching.ContainsKey(p.Key) ? "Stay" : "Enter");
            foreach (var p in touching) if (!now.ContainsKey(p.Key)) Send(p.Key.a, p.Key.b, p.Value, "Exit");
            touching = now;
        }

        static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;

        static void Send(Collider a, Collider b, bool trigger, string phase)
        {
            Send(a, b, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger);
            Send(b, a, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger);
        }
        // To the scripts of the collider's object and of its rigidbody's object (disabled ones too, as the engine does).
        // A body whose blank part models stack their colliders on one spot hears of another collider once a step.
        static readonly HashSet<(GameObject, Collider, string)> sent = new HashSet<(GameObject, Collider, string)>();
        static void Send(Collider self, Collider other, string name, bool trigger)
        {
            if (self.destroyed || other.destroyed || !self.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy) return;
            object arg = trigger ? other : new Collision { collider = other, contacts = new[] { new ContactPoint { point = other.ClosestPointOnBounds(self.bounds.center) } } };
            var body = self.Body?.gameObject;
            foreach (var g in body != null && body != self.gameObject ? new[] { self.gameObject, body } : new[] { self.gameObject })
                if (g != body || sent.Add((g, other, name)))
                foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && g.activeInHierarchy) Engine.Message(mb, name, arg);
        }
    }

    public enum ForceMode { Force, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16,
        FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
}
