// Stand-in for UnityEngine (Unity 4 engine): colliders, rigidbodies and a small axis-aligned 2D physics step
// (gravity, velocity, push-out from solid colliders, trigger and collision messages).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class PhysicsMaterial2D : Object { }
    public partial class Collision2D { }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public abstract partial class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        internal virtual Vector2 LocalCenter => Vector2.zero;
        internal virtual Vector2 LocalSize => Vector2.zero;

        internal void WorldBox(out Vector2 min, out Vector2 max)
        {
            Vector2 c = transform.TransformPoint(LocalCenter);
            Vector2 s = Vector3.Scale(LocalSize, transform.lossyScale);
            Vector2 e = new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)) * 0.5f;
            min = c - e;
            max = c + e;
        }

        internal Rigidbody2D Body()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var rb = t.GetComponent<Rigidbody2D>();
                if (rb != null) return rb;
            }
            return null;
        }

        public bool OverlapPoint(Vector2 point)
        {
            WorldBox(out var min, out var max);
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 center { get; set; }
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Vector2 LocalCenter => center;
        internal override Vector2 LocalSize => size;
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
    }

    public static partial class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    public static partial class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        sealed class Shape
        {
            public Collider2D c;
            public Rigidbody2D body;
            public Vector2 min, max;
            public bool Dynamic => body != null && !body.isKinematic;
        }

        static HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();

        static bool Overlap(Shape a, Shape b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

        // One physics step of Time.deltaTime, called by the frame loop.
        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (rb.isKinematic) continue;
                // Velocity takes gravity before the move, and no drag is applied, unlike Unity's
                // Rigidbody2D.
                rb.velocity += gravity * (rb.gravityScale * dt);
                rb.transform.position += (Vector3)(rb.velocity * dt);
            }
            // 3D rigidbodies are only moved; no 3D collider takes part in any contact test, unlike
            // Unity's physics.
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += Physics.gravity * dt;
                rb.transform.position += rb.velocity * dt;
            }

            var shapes = new List<Shape>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled) shapes.Add(new Shape { c = c, body = c.Body() });
            foreach (var s in shapes) s.c.WorldBox(out s.min, out s.max);

            // Dynamic bodies are pushed out of solid colliders that no dynamic body carries.
            foreach (var a in shapes)
            {
                if (!a.Dynamic || a.c.isTrigger) continue;
                foreach (var b in shapes)
                {
                    // Two dynamic bodies never push each other apart here, unlike Unity, which
                    // resolves those collisions as well.
                    if (b.Dynamic || b.c.isTrigger) continue;
                    float ox = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
                    float oy = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
                    if (ox <= 0f || oy <= 0f) continue;
                    Vector2 v = a.body.velocity, push;
                    if (ox < oy)
                    {
                        push = new Vector2(a.min.x + a.max.x < b.min.x + b.max.x ? -ox : ox, 0f);
                        if (v.x * push.x < 0f) v.x = 0f;
                    }
                    else
                    {
                        push = new Vector2(0f, a.min.y + a.max.y < b.min.y + b.max.y ? -oy : oy);
                        if (v.y * push.y < 0f) v.y = 0f;
                    }
                    a.body.velocity = v;
                    a.body.transform.position += (Vector3)push;
                    foreach (var s in shapes) if (s.body == a.body) s.c.WorldBox(out s.min, out s.max);
                }
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (a.c.gameObject == b.c.gameObject || (a.body != null && a.body == b.body) || !Overlap(a, b)) continue;
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    // A trigger pair that no rigidbody carries still gets messages here, whereas
                    // Unity needs a Rigidbody2D on one side for trigger messages.
                    if (!trigger && a.body == null && b.body == null) continue;
                    var key = a.c.GetInstanceID() < b.c.GetInstanceID() ? (a.c, b.c) : (b.c, a.c);
                    now.Add(key);
                    // Ongoing contacts send nothing, and collisions send no exit message, unlike
                    // Unity, which also sends OnTriggerStay2D, OnCollisionStay2D and
                    // OnCollisionExit2D.
                    if (s_contacts.Contains(key)) continue;
                    if (trigger) Send(key, "OnTriggerEnter2D");
                    else Send(key, "OnCollisionEnter2D");
                }
            foreach (var key in s_contacts)
                if (!now.Contains(key) && (key.Item1.isTrigger || key.Item2.isTrigger)) Send(key, "OnTriggerExit2D");
            s_contacts = now;
        }

        static void Send((Collider2D, Collider2D) pair, string message)
        {
            var (a, b) = pair;
            bool trigger = message != "OnCollisionEnter2D";
            // Collision messages carry an empty Collision2D with no contact data, unlike Unity's,
            // which describes the other collider and the contacts.
            if (a) a.gameObject.SendMessage(message, trigger ? b : (object)new Collision2D(), SendMessageOptions.DontRequireReceiver);
            if (b) b.gameObject.SendMessage(message, trigger ? a : (object)new Collision2D(), SendMessageOptions.DontRequireReceiver);
        }
    }
}
