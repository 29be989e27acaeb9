// Stand-in for Unity's 2D physics (Rigidbody2D, Collider2D and the collider types, Collision2D, ContactPoint2D,
// joints, effectors, PhysicsMaterial2D, Physics2D): the components hold their values, AddForce/AddTorque change
// velocities as the engine would, and Physics2D's overlap queries answer from the live colliders' shapes and world
// positions; no physics simulation: nothing moves, falls, collides, sleeps or breaks by itself, joints and effectors
// exert nothing, and the host delivers the collision and trigger messages (build a Collision2D for them).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    /// <summary>
    /// Only Force is defined in this stub, unlike Unity, which also has Impulse; Scale still treats
    /// any value other than Force as an instant change of velocity.
    /// </summary>
    public enum ForceMode2D { Force = 0 }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4 }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
    }

    public class Rigidbody2D : Component
    {
        Vector2 m_Velocity;
        float m_AngularVelocity, m_Mass = 1f;
        RigidbodyType2D m_BodyType;
        bool m_Sleeping;
        public bool simulated = true;
        public float gravityScale = 1f;
        public RigidbodyConstraints2D constraints;
        public PhysicsMaterial2D sharedMaterial;

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set { m_BodyType = value; if (value == RigidbodyType2D.Static) { m_Velocity = Vector2.zero; m_AngularVelocity = 0f; } }
        }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public Vector2 velocity
        {
            get => m_Velocity;
            set { if (m_BodyType == RigidbodyType2D.Static) return; m_Velocity = value; if (value.sqrMagnitude > 0f) m_Sleeping = false; }
        }
        // Degrees per second, as Unity's.
        public float angularVelocity
        {
            get => m_AngularVelocity;
            set { if (m_BodyType == RigidbodyType2D.Static) return; m_AngularVelocity = value; if (value != 0f) m_Sleeping = false; }
        }
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 0.0001f); }
        public Vector2 position
        {
            get => transform.position;
            set { var p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }
        // The first collider's centre (the bounds' centre), or the body's position when it has none.
        public Vector2 worldCenterOfMass { get { var c = OwnCollider(); return c != null ? (Vector2)c.bounds.center : position; } }

        public void Sleep() { m_Sleeping = true; m_Velocity = Vector2.zero; m_AngularVelocity = 0f; }
        public void WakeUp() => m_Sleeping = false;

        bool Moves => m_BodyType == RigidbodyType2D.Dynamic && simulated;
        static float Scale(ForceMode2D mode) => mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f;

        // Force: velocity += force * fixedDeltaTime / mass; Impulse: velocity += force / mass. Only dynamic simulated bodies.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!Moves) return;
            var dv = force * (Scale(mode) / m_Mass);
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) dv.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) dv.y = 0f;
            m_Velocity += dv;
            m_Sleeping = false;
        }
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!Moves) return;
            AddForce(force, mode);
            var r = position - worldCenterOfMass;
            AddTorque(r.x * force.y - r.y * force.x, mode);
        }
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!Moves || (constraints & RigidbodyConstraints2D.FreezeRotation) != 0) return;
            float inertia = Inertia();
            if (inertia <= 0f) return;
            m_AngularVelocity += torque * Scale(mode) / inertia * Mathf.Rad2Deg;
            m_Sleeping = false;
        }

        Collider2D OwnCollider() => GetComponents<Collider2D>().FirstOrDefault(c => c.enabled);
        // Rotational inertia about the centre of mass from the first collider's shape; none without a collider.
        float Inertia()
        {
            var c = OwnCollider();
            if (c is CircleCollider2D circle) { float r = circle.WorldRadius; return m_Mass * r * r * 0.5f; }
            Vector2 s;
            if (c is BoxCollider2D box) { var ls = transform.lossyScale; s = new Vector2(box.size.x * ls.x, box.size.y * ls.y); }
            else if (c != null) s = c.bounds.size;
            else return 0f;
            return m_Mass * (s.x * s.x + s.y * s.y) / 12f;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger, usedByEffector;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody2D>() : null;
        // World-space box around the shape; empty when the collider is disabled or its object inactive.
        public Bounds bounds => enabled && gameObject != null && gameObject.activeInHierarchy ? ShapeBounds() : default;

        internal virtual Bounds ShapeBounds() => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// A collider type that overrides neither test is never reported by the overlap queries in
        /// this stub, unlike Unity, which tests every collider's real shape.
        /// </summary>
        internal virtual bool OverlapsCircle(Vector2 centre, float radius) => false;
        internal virtual bool OverlapsArea(Vector2 min, Vector2 max) => false;

        internal Vector2 WorldPoint(Vector2 local) => transform.TransformPoint(new Vector3(local.x + offset.x, local.y + offset.y, 0f));
        internal Vector2[] WorldPoints(Vector2[] local) => local.Select(WorldPoint).ToArray();
        internal Bounds BoundsOf(IEnumerable<Vector2> points, float pad)
        {
            bool any = false;
            Vector2 lo = default, hi = default;
            foreach (var p in points)
            {
                if (!any) { lo = hi = p; any = true; }
                else { lo = Vector2.Min(lo, p); hi = Vector2.Max(hi, p); }
            }
            if (!any) return new Bounds(transform.position, Vector3.zero);
            var b = new Bounds();
            b.SetMinMax(new Vector3(lo.x - pad, lo.y - pad, transform.position.z), new Vector3(hi.x + pad, hi.y + pad, transform.position.z));
            return b;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal Vector2[] Corners()
        {
            float x = size.x * 0.5f, y = size.y * 0.5f;
            return WorldPoints(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) });
        }
        internal override Bounds ShapeBounds() => BoundsOf(Corners(), 0f);
        internal override bool OverlapsCircle(Vector2 centre, float radius) => Shapes2D.LoopsTouchCircle(new[] { Corners() }, centre, radius);
        internal override bool OverlapsArea(Vector2 min, Vector2 max) => Shapes2D.LoopsTouchArea(new[] { Corners() }, min, max);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal Vector2 WorldCentre => WorldPoint(Vector2.zero);
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override Bounds ShapeBounds() => BoundsOf(new[] { WorldCentre }, WorldRadius);
        internal override bool OverlapsCircle(Vector2 centre, float r) => (centre - WorldCentre).magnitude <= r + WorldRadius;
        internal override bool OverlapsArea(Vector2 min, Vector2 max)
        {
            var c = WorldCentre;
            var closest = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
            return (closest - c).magnitude <= WorldRadius;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // Each path is a closed outline; a path inside another one cuts a hole (even-odd rule).
        Vector2[][] m_Paths = { new Vector2[0] };
        public int pathCount
        {
            get => m_Paths.Length;
            set { var p = new Vector2[Math.Max(value, 0)][]; for (int i = 0; i < p.Length; i++) p[i] = i < m_Paths.Length ? m_Paths[i] : new Vector2[0]; m_Paths = p; }
        }
        public Vector2[] GetPath(int index) => (Vector2[])m_Paths[index].Clone();
        public void SetPath(int index, Vector2[] points)
        {
            var p = (Vector2[][])m_Paths.Clone(); // a fresh array, so a copy made by Instantiate never shares the change
            p[index] = points != null ? (Vector2[])points.Clone() : new Vector2[0];
            m_Paths = p;
        }

        Vector2[][] Loops() => m_Paths.Select(WorldPoints).ToArray();
        internal override Bounds ShapeBounds() => BoundsOf(Loops().SelectMany(p => p), 0f);
        internal override bool OverlapsCircle(Vector2 centre, float radius) => Shapes2D.LoopsTouchCircle(Loops(), centre, radius);
        internal override bool OverlapsArea(Vector2 min, Vector2 max) => Shapes2D.LoopsTouchArea(Loops(), min, max);
    }

    public class EdgeCollider2D : Collider2D
    {
        // An open line through the points, thickened by edgeRadius.
        Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public float edgeRadius;
        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }

        internal override Bounds ShapeBounds() => BoundsOf(WorldPoints(m_Points), edgeRadius);
        internal override bool OverlapsCircle(Vector2 centre, float radius) => Shapes2D.LineTouchesCircle(WorldPoints(m_Points), centre, radius + edgeRadius);
        internal override bool OverlapsArea(Vector2 min, Vector2 max)
        {
            var pad = new Vector2(edgeRadius, edgeRadius);
            var pts = WorldPoints(m_Points);
            if (pts.Length == 1) return Shapes2D.InArea(pts[0], min - pad, max + pad);
            for (int i = 0; i + 1 < pts.Length; i++) if (Shapes2D.SegmentTouchesArea(pts[i], pts[i + 1], min - pad, max + pad)) return true;
            return false;
        }
    }

    /// <summary>
    /// The members are public writable fields in this stub, unlike Unity, where a contact's members
    /// are read-only properties filled in by the engine.
    /// </summary>
    public struct ContactPoint2D
    {
        public Vector2 point, normal, relativeVelocity;
        public float normalImpulse;
        public Collider2D collider, otherCollider;
        public Rigidbody2D rigidbody, otherRigidbody;
        public bool enabled;
    }

    // What OnCollisionEnter2D/Stay2D/Exit2D receive. collider/rigidbody are the other (incoming) object's,
    // otherCollider/otherRigidbody the receiver's own. The host builds one and delivers it with Host.SendMessage.
    public class Collision2D
    {
        public Collider2D collider, otherCollider;
        public Rigidbody2D rigidbody, otherRigidbody;
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];

        public Collision2D() { }
        // One contact: at the point of the receiver's bounds nearest the incoming collider's position, its normal
        // pointing from the incoming object toward the receiver, carrying normalImpulse and relativeVelocity.
        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity = default, float normalImpulse = 0f)
        {
            this.collider = collider; this.otherCollider = otherCollider; this.relativeVelocity = relativeVelocity;
            rigidbody = collider != null ? collider.attachedRigidbody : null;
            otherRigidbody = otherCollider != null ? otherCollider.attachedRigidbody : null;
            Vector2 from = collider != null ? (Vector2)collider.transform.position : Vector2.zero;
            Vector2 to = otherCollider != null ? (Vector2)otherCollider.transform.position : from;
            Vector2 point = otherCollider != null && otherCollider.bounds.size != Vector3.zero ? (Vector2)otherCollider.bounds.ClosestPoint(from) : from;
            contacts = new[] { new ContactPoint2D { point = point, normal = (to - from).normalized, normalImpulse = normalImpulse, relativeVelocity = relativeVelocity,
                collider = collider, otherCollider = otherCollider, rigidbody = rigidbody, otherRigidbody = otherRigidbody, enabled = true } };
        }

        public Transform transform => rigidbody != null ? rigidbody.transform : collider?.transform;
    }

    public struct JointMotor2D { public float motorSpeed, maxMotorTorque; }
    public struct JointSuspension2D { public float dampingRatio, frequency, angle; }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }
    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor, connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }
    public class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance = 1f;
        public bool autoConfigureDistance = true;
    }
    public class HingeJoint2D : AnchoredJoint2D { }
    public class WheelJoint2D : AnchoredJoint2D
    {
        public JointSuspension2D suspension = new JointSuspension2D { dampingRatio = 0.7f, frequency = 2f, angle = 90f };
        public JointMotor2D motor = new JointMotor2D { motorSpeed = 0f, maxMotorTorque = 10000f };
        public bool useMotor;
    }

    public class Effector2D : Behaviour
    {
    }
    public class AreaEffector2D : Effector2D
    {
        public float forceAngle, forceMagnitude;
    }
    public class SurfaceEffector2D : Effector2D
    {
        public float speed;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer;
        static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);
        public static Vector2 gravity = DefaultGravity;

        static Physics2D() { Host.Resetting += () => gravity = DefaultGravity; }

        // The enabled colliders on active objects whose layer is in the mask (triggers included, as Unity's default),
        // leaving out those on a body with simulated off, that pass the shape test.
        static IEnumerable<Collider2D> Query(int layerMask, Func<Collider2D, bool> touches)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var rb = c.attachedRigidbody;
                if (rb != null && !rb.simulated) continue;
                if (touches(c)) yield return c;
            }
        }
        static int Fill(IEnumerable<Collider2D> found, Collider2D[] results)
        {
            int n = 0;
            foreach (var c in found) { if (n >= results.Length) break; results[n++] = c; }
            return n;
        }
        static void Area(Vector2 a, Vector2 b, out Vector2 min, out Vector2 max) { min = Vector2.Min(a, b); max = Vector2.Max(a, b); }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => Query(layerMask, c => c.OverlapsCircle(point, radius)).ToArray();
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) => Fill(Query(layerMask, c => c.OverlapsCircle(point, radius)), results);
        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            Area(pointA, pointB, out var min, out var max);
            return Fill(Query(layerMask, c => c.OverlapsArea(min, max)), results);
        }
    }

    // Plane geometry for the queries: closed outlines (even-odd inside test), open lines, circles and axis-aligned areas.
    static class Shapes2D
    {
        internal static bool InArea(Vector2 p, Vector2 min, Vector2 max) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;

        internal static bool Inside(IEnumerable<Vector2[]> loops, Vector2 p)
        {
            bool inside = false;
            foreach (var l in loops)
                for (int i = 0, j = l.Length - 1; i < l.Length; j = i++)
                    if ((l[i].y > p.y) != (l[j].y > p.y) && p.x < (l[j].x - l[i].x) * (p.y - l[i].y) / (l[j].y - l[i].y) + l[i].x) inside = !inside;
            return inside;
        }

        internal static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float len2 = ab.sqrMagnitude;
            float t = len2 > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2) : 0f;
            return (a + ab * t - p).magnitude;
        }

        // Liang-Barsky clip of segment a-b against the area.
        internal static bool SegmentTouchesArea(Vector2 a, Vector2 b, Vector2 min, Vector2 max)
        {
            float t0 = 0f, t1 = 1f;
            var d = b - a;
            float[] p = { -d.x, d.x, -d.y, d.y }, q = { a.x - min.x, max.x - a.x, a.y - min.y, max.y - a.y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0f) { if (q[i] < 0f) return false; continue; }
                float t = q[i] / p[i];
                if (p[i] < 0f) { if (t > t1) return false; if (t > t0) t0 = t; }
                else { if (t < t0) return false; if (t < t1) t1 = t; }
            }
            return true;
        }

        internal static bool LoopsTouchCircle(Vector2[][] loops, Vector2 c, float r)
        {
            if (Inside(loops, c)) return true;
            foreach (var l in loops)
            {
                if (l.Length == 1 && (l[0] - c).magnitude <= r) return true;
                for (int i = 0, j = l.Length - 1; i < l.Length && l.Length > 1; j = i++)
                    if (SegmentDistance(c, l[j], l[i]) <= r) return true;
            }
            return false;
        }

        internal static bool LoopsTouchArea(Vector2[][] loops, Vector2 min, Vector2 max)
        {
            foreach (var l in loops)
            {
                if (l.Length == 1 && InArea(l[0], min, max)) return true;
                for (int i = 0, j = l.Length - 1; i < l.Length && l.Length > 1; j = i++)
                    if (SegmentTouchesArea(l[j], l[i], min, max)) return true;
            }
            // No edge reaches the area: it is either wholly inside the outline or apart from it.
            return Inside(loops, (min + max) * 0.5f);
        }

        internal static bool LineTouchesCircle(Vector2[] pts, Vector2 c, float r)
        {
            if (pts.Length == 1) return (pts[0] - c).magnitude <= r;
            for (int i = 0; i + 1 < pts.Length; i++) if (SegmentDistance(c, pts[i], pts[i + 1]) <= r) return true;
            return false;
        }
    }
}
