// A plain stand-in for the Unity engine's 2D physics: bodies move by their velocity, every collider is a box,
// solids stop moving bodies, and contacts send their messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only impulses: a force changes the velocity at once (the mass is 1).
    /// </summary>
    public enum ForceMode2D
    {
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;
        public bool freezeRotation;

        public void AddForce(Vector2 force, ForceMode2D mode) => velocity = new Vector2(velocity.x + force.x, velocity.y + force.y);
        /// <summary>
        /// The stored spin is never applied by Step, and freezeRotation is not read, while Unity
        /// turns a body by its angular velocity.
        /// </summary>
        public void AddTorque(float torque, ForceMode2D mode) => angularVelocity += torque;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 size = new Vector2(1, 1);

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>
        /// The box is centered on the transform with no offset and ignores rotation, while Unity's
        /// bounds follow the collider's offset and a turned box.
        /// </summary>
        public Bounds bounds => new Bounds { center = transform.position, extents = Vector3.Scale(size, transform.lossyScale) * 0.5f };
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        const float Skin = 0.005f;
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static Collider2D[] Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();

        /// <summary>
        /// Every collider that the circle, swept from the origin on, touches, nearest first, triggers included.
        /// </summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            Vector2 d = direction.normalized;
            var hits = new List<(float, Collider2D)>();
            foreach (Collider2D c in Colliders())
            {
                Bounds b = c.bounds;
                float enter = 0;
                float exit = float.PositiveInfinity;
                if (Slab(origin.x, d.x, b.center.x, b.extents.x + radius, ref enter, ref exit) && Slab(origin.y, d.y, b.center.y, b.extents.y + radius, ref enter, ref exit))
                {
                    hits.Add((enter, c));
                }
            }
            return hits.OrderBy(h => h.Item1).Select(h => new RaycastHit2D { collider = h.Item2 }).ToArray();
        }

        static bool Slab(float origin, float direction, float center, float half, ref float enter, ref float exit)
        {
            if (direction == 0)
            {
                return MathF.Abs(origin - center) <= half;
            }
            float t1 = (center - half - origin) / direction;
            float t2 = (center + half - origin) / direction;
            enter = MathF.Max(enter, MathF.Min(t1, t2));
            exit = MathF.Min(exit, MathF.Max(t1, t2));
            return enter <= exit;
        }

        /// <summary>
        /// Moves each body, stops it against solids, then sends the contact messages.
        /// </summary>
        internal static void Step(float dt)
        {
            Collider2D[] colliders = Colliders();
            Dictionary<Collider2D, Rigidbody2D> bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.velocity.y -= 9.81f * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                foreach (Collider2D mine in colliders.Where(c => !c.isTrigger && bodies[c] == body))
                {
                    foreach (Collider2D other in colliders.Where(c => !c.isTrigger && bodies[c] != body))
                    {
                        PushOut(body, mine.bounds, other.bounds);
                    }
                }
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    var (x, y) = Overlap(a.bounds, b.bounds);
                    if (bodies[a] == bodies[b] || MathF.Min(x, y) <= (trigger ? 0 : -Skin))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    bool was = contacts.Contains((a, b));
                    // No OnTriggerStay2D, OnTriggerExit2D or OnCollisionExit2D is sent, unlike
                    // Unity; a trigger pair reports only its first frame of overlap.
                    if (trigger && !was)
                    {
                        Tell(a, "OnTriggerEnter2D", b);
                        Tell(b, "OnTriggerEnter2D", a);
                    }
                    else if (!trigger)
                    {
                        string message = was ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                        Tell(a, message, new Collision2D { gameObject = b.gameObject });
                        Tell(b, message, new Collision2D { gameObject = a.gameObject });
                    }
                }
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        /// <summary>
        /// How far two boxes overlap on each axis (below 0: apart).
        /// </summary>
        static (float x, float y) Overlap(Bounds a, Bounds b)
        {
            return (a.extents.x + b.extents.x - MathF.Abs(a.center.x - b.center.x), a.extents.y + b.extents.y - MathF.Abs(a.center.y - b.center.y));
        }

        static void PushOut(Rigidbody2D body, Bounds mine, Bounds other)
        {
            var (x, y) = Overlap(mine, other);
            if (x <= 0 || y <= 0)
            {
                return;
            }
            if (x < y)
            {
                body.transform.position += new Vector3(mine.center.x < other.center.x ? -x : x, 0, 0);
                body.velocity.x = 0;
            }
            else
            {
                body.transform.position += new Vector3(0, mine.center.y < other.center.y ? -y : y, 0);
                body.velocity.y = 0;
            }
        }

        /// <summary>
        /// To the scripts on the collider's object and on its body's object.
        /// </summary>
        static void Tell(Collider2D collider, string message, object other)
        {
            IEnumerable<Component> targets = collider.gameObject.components;
            Rigidbody2D body = collider.attachedRigidbody;
            if (body != null && body.gameObject != collider.gameObject)
            {
                targets = targets.Concat(body.gameObject.components);
            }
            foreach (MonoBehaviour script in targets.OfType<MonoBehaviour>().ToArray())
            {
                script.Send(message, other);
            }
        }
    }
}
