// The physics step the engine would run after each fixed update (StandIn.Host.FixedStep): it moves the
// rigidbodies, puts a moving body that has run into a solid collider back out of it (a falling body comes
// to rest on what is under it), then finds the overlapping pairs (a rigidbody's colliders against the
// others, by their bounds, a box by its turned box) and sends OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit to
// the scripts on both objects and on their bodies' objects, disabled scripts included, as the engine does. A pair whose side
// is disabled, deactivated or destroyed exits.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static Dictionary<(int, int, bool), (Collider a, Collider b)> touching = new Dictionary<(int, int, bool), (Collider, Collider)>();

        static PhysicsWorld() { Host.FixedStep += Step; }

        internal static void Add(Collider c) { if (!colliders.Contains(c)) colliders.Add(c); }

        internal static void Remove(Collider c) => colliders.Remove(c);

        internal static void Add(Rigidbody body) { if (!bodies.Contains(body)) bodies.Add(body); }

        internal static void Remove(Rigidbody body) => bodies.Remove(body);

        /// <summary>The colliders that take part now: enabled, on active objects, not destroyed.</summary>
        internal static List<Collider> LiveColliders() => colliders.Where(c => c.TakesPart).ToList();

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            float len = ab.sqrMagnitude;
            return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        /// <summary>The point of a ball nearest to p (p itself when inside).</summary>
        internal static Vector3 OntoBall(Vector3 centre, float radius, Vector3 p)
        {
            var d = p - centre;
            return d.sqrMagnitude <= radius * radius ? p : centre + d.normalized * radius;
        }

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Solid[] solids = null;
            foreach (var body in bodies.ToList())
                if (!body.destroyed && body.gameObject.activeInHierarchy)
                {
                    body.Step(dt);
                    if (body.isKinematic || body.sleeping || body.controlled) continue;
                    KeepOut(body, solids ?? (solids = LiveColliders().Where(c => !c.isTrigger).Select(c => new Solid(c)).ToArray()));
                }
            FindContacts();
        }

        /// <summary>A solid collider as the step found it: its body and its bounds.</summary>
        readonly struct Solid
        {
            internal readonly Collider collider;
            internal readonly Rigidbody body;
            internal readonly Bounds bounds;

            internal Solid(Collider c)
            {
                collider = c;
                body = c.attachedRigidbody;
                bounds = c.WorldBounds();
            }
        }

        /// <summary>The body's solid colliders are put out of the solid colliders of other objects (but what it
        /// carries and the characters, which keep out of it themselves) by the shortest way, and its motion
        /// into them stops; a body on top of something comes to rest there.</summary>
        static void KeepOut(Rigidbody body, Solid[] solids)
        {
            foreach (var own in solids)
            {
                if (!ReferenceEquals(own.body, body)) continue;
                var bounds = own.collider.WorldBounds();
                foreach (var other in solids)
                {
                    if (ReferenceEquals(other.body, body) || (other.body != null && other.body.controlled)
                        || !bounds.Intersects(other.bounds) || other.collider.transform.IsChildOf(body.transform)) continue;
                    if (!Physics.BoxPenetration(own.collider.OrientedBox(), other.collider.OrientedBox(), false, out var push, out float depth) || push == Vector3.zero) continue;
                    body.transform.position += push * depth;
                    body.Stop(push);
                }
            }
        }

        static void FindContacts()
        {
            var live = LiveColliders();
            var box = live.Select(c => c.WorldBounds()).ToArray();
            var body = live.Select(c => c.attachedRigidbody).ToArray();
            var now = new Dictionary<(int, int, bool), (Collider a, Collider b)>();
            for (int i = 0; i < live.Count; i++)
            {
                if (body[i] == null) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    if (j == i || ReferenceEquals(body[i], body[j])) continue;
                    if (body[j] != null && j < i) continue;
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    if (!trigger && body[i].isKinematic && (body[j] == null || body[j].isKinematic)) continue;
                    if (!box[i].Intersects(box[j])) continue;
                    var (center, axes, half) = live[i].OrientedBox();
                    if (!Physics.BoxOverlaps(center, axes, half, live[j].OrientedBox())) continue;
                    Collider a = live[i], b = live[j];
                    if (a.GetInstanceID() > b.GetInstanceID()) (a, b) = (b, a);
                    now[(a.GetInstanceID(), b.GetInstanceID(), trigger)] = (a, b);
                }
            }

            var before = touching;
            touching = now;
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key)) Notify(pair.Value.a, pair.Value.b, pair.Key.Item3, "Exit");
            foreach (var pair in now)
                Notify(pair.Value.a, pair.Value.b, pair.Key.Item3, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
        }

        static void Notify(Collider a, Collider b, bool trigger, string phase)
        {
            // A collider disabled by an earlier message of this step (a ball that exploded) takes no
            // further part in it.
            if (phase != "Exit" && (!a.TakesPart || !b.TakesPart)) return;
            if (trigger)
            {
                Send(a, "OnTrigger" + phase, b);
                Send(b, "OnTrigger" + phase, a);
                return;
            }
            bool exit = phase == "Exit";
            Send(a, "OnCollision" + phase, Seen(a, b, exit));
            Send(b, "OnCollision" + phase, Seen(b, a, exit));
        }

        /// <summary>The collision as the side 'self' sees it: the other collider, the velocities' difference and
        /// one contact at the middle of the two bounds' overlap, its normal pointing toward self.</summary>
        static Collision Seen(Collider self, Collider other, bool exit)
        {
            var selfBody = self.attachedRigidbody;
            var otherBody = other.attachedRigidbody;
            var relative = (otherBody != null ? otherBody.velocity : Vector3.zero) - (selfBody != null ? selfBody.velocity : Vector3.zero);
            if (exit) return new Collision(other, relative, null);

            Bounds s = self.WorldBounds(), o = other.WorldBounds();
            var min = Vector3.Max(s.min, o.min);
            var max = Vector3.Min(s.max, o.max);
            var overlap = max - min;
            int axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;
            var normal = Vector3.zero;
            normal[axis] = s.center[axis] >= o.center[axis] ? 1f : -1f;
            var contact = new ContactPoint
            {
                m_Point = (min + max) * 0.5f, m_Normal = normal, m_This = self, m_Other = other, m_Separation = -overlap[axis],
            };
            return new Collision(other, relative, new[] { contact });
        }

        /// <summary>Sends a message to the scripts of the collider's object and of its body's object.</summary>
        static void Send(Collider self, string message, object arg)
        {
            var target = self.gameObject;
            if (target == null || self.destroyed || !target.activeInHierarchy) return;
            SendTo(target, message, arg);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != target && body.gameObject.activeInHierarchy) SendTo(body.gameObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour m && !m.destroyed && m.awoken) Messages.Send(m, message, arg, false);
        }
    }
}
