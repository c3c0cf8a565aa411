// Stand-in for UnityEngine.Physics (Unity engine): gravity, the physics step (motion, overlaps, trigger and collision messages), ignored pairs and raycasts.
// The step is plain: bodies move by their velocity, overlapping colliders are found in world space (boxes, spheres, capsules),
// and a solid contact only pushes the dynamic body out and stops its motion into the other (no bounce, no friction).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        // Shapes this close count as touching, so a body resting on another keeps its contact.
        private const float contactOffset = 0.01f;
        // Passes over the solid contacts in a step, so what rests on what (a stack) settles, as the engine's solver iterates.
        private const int solverPasses = 8;
        // Every layer but "Ignore Raycast".
        private const int defaultRaycastLayers = ~(1 << 2);

        private sealed class Entry
        {
            internal Collider collider;
            internal Rigidbody body;
            internal Shape shape;
        }

        private sealed class Contact
        {
            internal Entry a, b;
            internal bool trigger;
            internal Vector3 normal, point;   // normal points from b towards a
        }

        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly List<Collider> colliders = new List<Collider>();
        private static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();
        private static Dictionary<(int, int), Contact> touching = new Dictionary<(int, int), Contact>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // When false, PlayerLoop's fixed steps leave physics alone and whoever turned it off calls Simulate.
        public static bool autoSimulation { get; set; } = true;

        internal static void Register(Component c)
        {
            if (c is Rigidbody rb) bodies.Add(rb);
            else if (c is Collider col) colliders.Add(col);
        }

        internal static void ResetWorld()
        {
            bodies.Clear();
            colliders.Clear();
            ignoredPairs.Clear();
            touching.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
            autoSimulation = true;
        }

        private static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ReferenceEquals(collider1, null) || ReferenceEquals(collider2, null)) return;
            if (ignore) ignoredPairs.Add(Key(collider1, collider2));
            else ignoredPairs.Remove(Key(collider1, collider2));
        }

        // The nearest collider on the layers of layerMask that the ray enters within maxDistance (triggers included, as Unity by default).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = defaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude < 1e-12f) return false;
            Vector3 dir = direction.normalized;
            bool hit = false;
            foreach (Collider c in colliders)
            {
                if (!c.live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Shape s = c.WorldShape();
                if (!(s.isBox ? RayBox(s, origin, dir, out float t, out Vector3 n) : RaySegment(s, origin, dir, out t, out n))) continue;
                if (t > maxDistance || (hit && t >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c };
            }
            return hit;
        }

        // One physics step of step seconds: bodies move, then overlaps are found, solid contacts pushed apart, and the messages sent.
        public static void Simulate(float step)
        {
            if (step <= 0f) return;
            bodies.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            foreach (Rigidbody rb in bodies.ToArray())
                if (!rb.destroyed && rb.gameObject.activeInHierarchy) rb.Integrate(step);

            var entries = new List<Entry>();
            foreach (Collider c in colliders)
            {
                if (!c.live) continue;
                Rigidbody rb = c.body;
                if (rb && !rb.detectCollisions) continue;
                entries.Add(new Entry { collider = c, body = rb, shape = c.WorldShape() });
            }
            entries.Sort((p, q) => p.shape.min.x.CompareTo(q.shape.min.x));

            var now = new Dictionary<(int, int), Contact>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                for (int j = i + 1; j < entries.Count && entries[j].shape.min.x <= a.shape.max.x + contactOffset; j++)
                {
                    Entry b = entries[j];
                    if (!Near(a.shape, b.shape)) continue;
                    // Unity's rules: a Rigidbody on at least one side, none between colliders of one body,
                    // and a solid contact needs a body that is not kinematic.
                    if (!a.body && !b.body) continue;
                    if (a.body && ReferenceEquals(a.body, b.body)) continue;
                    var key = Key(a.collider, b.collider);
                    if (ignoredPairs.Contains(key)) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && !Dynamic(a.body) && !Dynamic(b.body)) continue;
                    if (!Overlap(a.shape, b.shape, out Vector3 normal, out float depth, out Vector3 point)) continue;
                    now[key] = new Contact { a = a, b = b, trigger = trigger, normal = normal, point = point };
                    if (!trigger && depth > 0f) Separate(a.body, b.body, normal, depth);
                }
            }

            for (int pass = 1; pass < solverPasses; pass++)
                foreach (Contact c in now.Values)
                    if (!c.trigger && Overlap(c.a.collider.WorldShape(), c.b.collider.WorldShape(), out Vector3 normal, out float depth, out _) && depth > 0f)
                        Separate(c.a.body, c.b.body, normal, depth);

            Dictionary<(int, int), Contact> before = touching;
            touching = now;
            foreach (var pair in now)
            {
                bool stays = before.TryGetValue(pair.Key, out Contact old) && old.trigger == pair.Value.trigger;
                Deliver(pair.Value, stays ? "Stay" : "Enter");
            }
            foreach (var pair in before)
            {
                // A collider that went away (destroyed, disabled, deactivated) gets no Exit, as in Unity.
                if (now.ContainsKey(pair.Key) || !pair.Value.a.collider.live || !pair.Value.b.collider.live) continue;
                Deliver(pair.Value, "Exit");
            }
        }

        private static bool Dynamic(Rigidbody rb) { return rb && !rb.isKinematic; }

        private static Vector3 VelocityOf(Rigidbody rb) { return !rb ? Vector3.zero : rb.isKinematic ? rb.stepVelocity : rb.velocity; }

        // Pushes the dynamic side(s) apart along normal (from b to a) by depth, shared by inverse mass, and stops their approach.
        private static void Separate(Rigidbody ra, Rigidbody rb, Vector3 normal, float depth)
        {
            float wa = Dynamic(ra) ? ra.inverseMass : 0f, wb = Dynamic(rb) ? rb.inverseMass : 0f;
            if (wa + wb <= 0f) return;
            if (wa > 0f) ra.transform.position += ra.FreezePosition(normal * (depth * wa / (wa + wb)));
            if (wb > 0f) rb.transform.position -= rb.FreezePosition(normal * (depth * wb / (wa + wb)));
            float approach = Vector3.Dot(VelocityOf(ra) - VelocityOf(rb), normal);
            if (approach >= 0f) return;
            float impulse = -approach / (wa + wb);
            if (wa > 0f) ra.velocity = ra.FreezePosition(ra.velocity + normal * (impulse * wa));
            if (wb > 0f) rb.velocity = rb.FreezePosition(rb.velocity - normal * (impulse * wb));
        }

        // Sends OnTrigger<phase>(Collider) or OnCollision<phase>(Collision) to the scripts of both sides, each about the other.
        private static void Deliver(Contact c, string phase)
        {
            if (c.trigger)
            {
                SendTo(c.a, "OnTrigger" + phase, c.b.collider);
                SendTo(c.b, "OnTrigger" + phase, c.a.collider);
            }
            else
            {
                SendTo(c.a, "OnCollision" + phase, new Collision(c.b.collider, c.b.body, new[] { new ContactPoint(c.point, c.normal) }));
                SendTo(c.b, "OnCollision" + phase, new Collision(c.a.collider, c.a.body, new[] { new ContactPoint(c.point, -c.normal) }));
            }
        }

        // To the collider's object and, when the collider is a child of its Rigidbody, to the body's object too; disabled scripts included, as in Unity.
        private static void SendTo(Entry e, string message, object argument)
        {
            if (!e.collider) return;
            SendToScripts(e.collider.gameObject, message, argument);
            if (e.body && !ReferenceEquals(e.body.gameObject, e.collider.gameObject)) SendToScripts(e.body.gameObject, message, argument);
        }

        private static void SendToScripts(GameObject go, string message, object argument)
        {
            if (!go) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && c.awoken && !c.destroyed) Lifecycle.Send(c, message, argument);
        }

        private static bool Near(Shape a, Shape b)
        {
            return a.min.y <= b.max.y + contactOffset && b.min.y <= a.max.y + contactOffset
                && a.min.z <= b.max.z + contactOffset && b.min.z <= a.max.z + contactOffset;
        }

        // Whether a and b touch (within contactOffset); normal points from b towards a, depth is how far they interpenetrate.
        private static bool Overlap(Shape a, Shape b, out Vector3 normal, out float depth, out Vector3 point)
        {
            if (a.isBox && b.isBox) return BoxBox(a, b, out normal, out depth, out point);
            if (b.isBox) return SegmentBox(a, b, out normal, out depth, out point);
            if (a.isBox)
            {
                bool hit = SegmentBox(b, a, out normal, out depth, out point);
                normal = -normal;
                return hit;
            }
            ClosestBetweenSegments(a.p0, a.p1, b.p0, b.p1, out Vector3 ca, out Vector3 cb);
            Vector3 d = ca - cb;
            float dist = d.magnitude, reach = a.radius + b.radius;
            normal = dist > 1e-6f ? d / dist : Vector3.up;
            depth = reach - dist;
            point = (ca - normal * a.radius + cb + normal * b.radius) * 0.5f;
            return dist < reach + contactOffset;
        }

        // Oriented boxes are compared by their world-axis-aligned bounds.
        private static bool BoxBox(Shape a, Shape b, out Vector3 normal, out float depth, out Vector3 point)
        {
            normal = Vector3.up;
            depth = float.MaxValue;
            Vector3 lo = Vector3.zero, hi = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                lo[i] = Mathf.Max(a.min[i], b.min[i]);
                hi[i] = Mathf.Min(a.max[i], b.max[i]);
                float overlap = hi[i] - lo[i];
                if (overlap < -contactOffset)
                {
                    point = Vector3.zero;
                    return false;
                }
                if (overlap < depth)
                {
                    depth = overlap;
                    normal = Vector3.zero;
                    normal[i] = a.min[i] + a.max[i] >= b.min[i] + b.max[i] ? 1f : -1f;
                }
            }
            point = (lo + hi) * 0.5f;
            return true;
        }

        // A segment swept by a radius (sphere, capsule) against an oriented box; normal points from the box to the segment shape.
        private static bool SegmentBox(Shape s, Shape box, out Vector3 normal, out float depth, out Vector3 point)
        {
            Vector3 p = ClosestOnSegment(s.p0, s.p1, box.center), q = p;
            for (int i = 0; i < 3; i++)
            {
                q = ClosestOnBox(box, p);
                p = ClosestOnSegment(s.p0, s.p1, q);
            }
            q = ClosestOnBox(box, p);
            Vector3 d = p - q;
            float dist = d.magnitude;
            if (dist > 1e-5f)
            {
                normal = d / dist;
                depth = s.radius - dist;
                point = q;
                return dist < s.radius + contactOffset;
            }
            // The segment reaches inside the box: out through the nearest face.
            Vector3 local = Quaternion.Inverse(box.rotation) * (p - box.center);
            int axis = 0;
            float gap = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float g = box.half[i] - Mathf.Abs(local[i]);
                if (g < gap)
                {
                    gap = g;
                    axis = i;
                }
            }
            Vector3 n = Vector3.zero;
            n[axis] = local[axis] >= 0f ? 1f : -1f;
            normal = box.rotation * n;
            depth = gap + s.radius;
            point = p;
            return true;
        }

        private static Vector3 ClosestOnSegment(Vector3 p0, Vector3 p1, Vector3 q)
        {
            Vector3 d = p1 - p0;
            float dd = d.sqrMagnitude;
            return dd < 1e-12f ? p0 : p0 + d * Mathf.Clamp01(Vector3.Dot(q - p0, d) / dd);
        }

        private static Vector3 ClosestOnBox(Shape box, Vector3 q)
        {
            Vector3 local = Quaternion.Inverse(box.rotation) * (q - box.center);
            for (int i = 0; i < 3; i++) local[i] = Mathf.Clamp(local[i], -box.half[i], box.half[i]);
            return box.center + box.rotation * local;
        }

        // The closest points ca on segment p1-q1 and cb on segment p2-q2.
        private static void ClosestBetweenSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 ca, out Vector3 cb)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r), s, t;
            const float eps = 1e-12f;
            if (a <= eps && e <= eps) s = t = 0f;
            else if (a <= eps)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > eps ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }
            ca = p1 + d1 * s;
            cb = p2 + d2 * t;
        }

        // Slabs in the box's own axes; a ray starting inside does not hit.
        private static bool RayBox(Shape box, Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            Quaternion inv = Quaternion.Inverse(box.rotation);
            Vector3 o = inv * (origin - box.center), d = inv * dir, n = Vector3.zero;
            float near = float.MinValue, far = float.MaxValue;
            t = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (Mathf.Abs(o[i]) > box.half[i]) return false;
                    continue;
                }
                float t1 = (-box.half[i] - o[i]) / d[i], t2 = (box.half[i] - o[i]) / d[i];
                float enter = Mathf.Min(t1, t2), exit = Mathf.Max(t1, t2);
                if (enter > near)
                {
                    near = enter;
                    n = Vector3.zero;
                    n[i] = d[i] > 0f ? -1f : 1f;
                }
                far = Mathf.Min(far, exit);
            }
            if (near < 0f || near > far) return false;
            t = near;
            normal = box.rotation * n;
            return true;
        }

        // A ray against a capsule (a sphere when the segment is a point): the side, then the end spheres.
        private static bool RaySegment(Shape s, Vector3 origin, Vector3 dir, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            float r = s.radius, best = float.MaxValue;
            Vector3 ba = s.p1 - s.p0, oa = origin - s.p0;
            float baba = ba.sqrMagnitude;
            if (baba > 1e-12f)
            {
                float bard = Vector3.Dot(ba, dir), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(dir, oa), oaoa = oa.sqrMagnitude;
                float a = baba - bard * bard, b = baba * rdoa - baoa * bard, c = baba * oaoa - baoa * baoa - r * r * baba;
                float h = b * b - a * c;
                if (a > 1e-12f && h >= 0f)
                {
                    float tc = (-b - (float)System.Math.Sqrt(h)) / a, y = baoa + tc * bard;
                    if (tc >= 0f && y > 0f && y < baba) best = tc;
                }
            }
            foreach (Vector3 end in new[] { s.p0, s.p1 })
            {
                Vector3 oc = origin - end;
                float b = Vector3.Dot(dir, oc), c = oc.sqrMagnitude - r * r, h = b * b - c;
                if (c > 0f && h >= 0f)
                {
                    float te = -b - (float)System.Math.Sqrt(h);
                    if (te >= 0f && te < best) best = te;
                }
            }
            if (best == float.MaxValue) return false;
            // A ray starting inside the capsule does not hit it.
            Vector3 start = ClosestOnSegment(s.p0, s.p1, origin);
            if ((origin - start).sqrMagnitude < r * r) return false;
            t = best;
            Vector3 p = origin + dir * t;
            normal = (p - ClosestOnSegment(s.p0, s.p1, p)).normalized;
            return true;
        }
    }
}
