// Stand-in for the engine's 3D physics: colliders with a size, Rigidbody, CharacterController, trigger/collision messages, sphere queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shapes are reduced to world axis-aligned boxes and spheres. Each fixed step moves the
    /// bodies, then compares this step's overlapping pairs with the last step's pairs to decide
    /// which messages to send.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Collide = 2 }
    [Flags] public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }
    [Flags] public enum CollisionFlags { None = 0, Below = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => transform == null ? null : GetComponentInParent<Rigidbody>(true);
        // World-space axis-aligned box around the shape.
        public Bounds bounds => ComputeBounds();
        /// <summary>
        /// Every shape other than a sphere, including a CharacterController's capsule, is tested as
        /// this world box. A rotated box therefore overlaps and gives closest points as its larger
        /// axis-aligned box, whereas Unity uses the true shape.
        /// </summary>
        internal virtual Bounds ComputeBounds() => WorldBounds(LocalCenter, LocalSize);
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;
        internal virtual bool IsSphere => false;
        internal bool Counts => IsAlive && enabled && go.activeInHierarchy;
        internal Bounds WorldBounds(Vector3 c, Vector3 size)
        {
            var t = transform; var s = Vector3.Scale(size, t.lossyScale) * 0.5f; var r = t.rotation;
            Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
            var e = new Vector3(Math.Abs(ax.x * s.x) + Math.Abs(ay.x * s.y) + Math.Abs(az.x * s.z),
                                Math.Abs(ax.y * s.x) + Math.Abs(ay.y * s.y) + Math.Abs(az.y * s.z),
                                Math.Abs(ax.z * s.x) + Math.Abs(ay.z * s.y) + Math.Abs(az.z * s.z));
            return new Bounds(t.TransformPoint(c), e * 2f);
        }
        internal float WorldRadius => bounds.extents.x;   // spheres: extents are equal on all axes
        public Vector3 ClosestPoint(Vector3 p)
        {
            var b = bounds;
            if (!IsSphere) return b.ClosestPoint(p);
            var d = p - b.center; return d.magnitude <= WorldRadius ? p : b.center + d.normalized * WorldRadius;
        }
        internal bool Overlaps(Collider o)
        {
            Bounds a = bounds, b = o.bounds;
            if (!a.Intersects(b)) return false;
            if (IsSphere) return (o.ClosestPoint(a.center) - a.center).magnitude <= WorldRadius;
            if (o.IsSphere) return (ClosestPoint(b.center) - b.center).magnitude <= o.WorldRadius;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override bool IsSphere => true;
        internal override Bounds ComputeBounds()
        {
            var s = transform.lossyScale; float m = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * radius * m));
        }
    }

    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; } = Vector3.zero;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius);

        // Moves by motion; there is no ground to stop on, so a move that does not rise counts as grounded.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !IsAlive) return CollisionFlags.None;
            transform.position += motion;
            float dt = Time.deltaTime; velocity = dt > 0 ? motion / dt : Vector3.zero;
            isGrounded = motion.y <= 0;
            collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        internal Vector3? moveTo;
        public Vector3 velocity { get; set; }
        public Vector3 linearVelocity { get => velocity; set => velocity = value; }
        /// <summary>
        /// This is stored only: Step never rotates the body, unlike Unity, which turns a dynamic
        /// body by its angular velocity.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public void MovePosition(Vector3 p) => moveTo = p;

        // One fixed step: pending moves apply; a dynamic body moves by its velocity, and falls under gravity
        // onto the ground, the plane y = 0 (the stand-in has no other surfaces to land on).
        internal void Step(float dt)
        {
            if (moveTo.HasValue) { transform.position = moveTo.Value; moveTo = null; }
            if (isKinematic) return;
            if (useGravity && transform.position.y > 0) velocity += Physics.gravity * dt;
            if (velocity == Vector3.zero) return;
            var v = velocity;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            transform.position += v * dt;
            if (useGravity && transform.position.y < 0) { transform.position = new Vector3(transform.position.x, 0, transform.position.z); velocity = new Vector3(velocity.x, 0, velocity.z); }
            if (drag > 0) velocity *= Math.Max(0f, 1f - drag * dt);
        }
    }

    /// <summary>
    /// This carries only the other collider and the relative velocity. Unity's Collision also gives
    /// contact points, the impulse and the other body.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector3 relativeVelocity { get; internal set; }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly List<Collider> colliders = new List<Collider>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Register(Collider c) => colliders.Add(c);
        internal static void Unregister(Collider c) => colliders.Remove(c);
        internal static void ResetState() { colliders.Clear(); contacts.Clear(); }

        // One fixed step: bodies move, then pairs that came to overlap send Enter, pairs that stay send Stay, pairs that parted send Exit.
        internal static void Simulate(float dt)
        {
            foreach (var rb in Object.FindObjectsByType<Rigidbody>(FindObjectsSortMode.None)) rb.Step(dt);
            colliders.RemoveAll(c => !c.IsAlive);
            var act = colliders.FindAll(c => c.Counts);
            var boxes = new Dictionary<Collider, Bounds>(act.Count);
            foreach (var c in act) boxes[c] = c.bounds;
            act.Sort((a, b) => boxes[a].min.x.CompareTo(boxes[b].min.x));
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < act.Count; i++)
            {
                var a = act[i]; var ba = boxes[a]; var rbA = a.attachedRigidbody;
                for (int j = i + 1; j < act.Count; j++)
                {
                    var b = act[j]; var bb = boxes[b];
                    if (bb.min.x > ba.max.x) break;
                    var rbB = b.attachedRigidbody;
                    bool trig = a.isTrigger || b.isTrigger;
                    // No layer collision matrix is consulted, so colliders on any two layers can
                    // touch. A trigger pair also reports when neither side has a Rigidbody, which
                    // Unity needs (or a CharacterController) before it sends trigger messages.
                    if (!trig && rbA == null && rbB == null) continue;
                    if (a.go == b.go || (rbA != null && rbA == rbB)) continue;
                    if (!ba.Intersects(bb) || !a.Overlaps(b)) continue;
                    now.Add(a.instanceId < b.instanceId ? (a, b) : (b, a));
                }
            }
            var old = contacts; contacts = now;
            foreach (var p in now)
            {
                bool trig = p.Item1.isTrigger || p.Item2.isTrigger, entered = !old.Contains(p);
                if (trig) { var pick = entered ? (Func<Engine.Messages, System.Reflection.MethodInfo>)(m => m.TriggerEnter) : m => m.TriggerStay; Send(p.Item1, pick, p.Item2); Send(p.Item2, pick, p.Item1); }
                else if (entered) { Send(p.Item1, m => m.CollisionEnter, MakeCollision(p.Item1, p.Item2)); Send(p.Item2, m => m.CollisionEnter, MakeCollision(p.Item2, p.Item1)); }
            }
            foreach (var p in old)
            {
                if (now.Contains(p) || !p.Item1.Counts || !p.Item2.Counts) continue;
                if (p.Item1.isTrigger || p.Item2.isTrigger) { Send(p.Item1, m => m.TriggerExit, p.Item2); Send(p.Item2, m => m.TriggerExit, p.Item1); }
                else { Send(p.Item1, m => m.CollisionExit, MakeCollision(p.Item1, p.Item2)); Send(p.Item2, m => m.CollisionExit, MakeCollision(p.Item2, p.Item1)); }
            }
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Vector3 va = self.attachedRigidbody?.velocity ?? Vector3.zero, vb = other.attachedRigidbody?.velocity ?? Vector3.zero;
            return new Collision { collider = other, relativeVelocity = vb - va };
        }

        // Messages go to the collider's object and to its rigidbody's object when that is another one (disabled scripts get them too).
        static void Send(Collider to, Func<Engine.Messages, System.Reflection.MethodInfo> pick, object arg)
        {
            if (!to.Counts) return;
            var targets = new List<GameObject> { to.go };
            var rb = to.attachedRigidbody; if (rb != null && rb.go != to.go) targets.Add(rb.go);
            foreach (var g in targets)
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.IsAlive && b.awoken) Engine.Call(b, pick(Engine.Msg(b.GetType())), arg);
        }

        static bool Query(Collider c, int mask, QueryTriggerInteraction q) =>
            c.Counts && (mask & (1 << c.go.layer)) != 0 && (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers));

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var l = new List<Collider>();
            foreach (var c in colliders.ToArray()) if (Query(c, layerMask, q) && (c.ClosestPoint(position) - position).magnitude <= radius) l.Add(c);
            return l.ToArray();
        }
    }

}
