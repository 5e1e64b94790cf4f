// Stand-in for Unity: 2D colliders, rigidbodies, physics queries and trigger messages.
// Bodies move by their velocity each fixed step; there is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] Vector2 _offset;
        [SerializeField] bool _isTrigger;

        public Vector2 offset { get => _offset; set => _offset = value; }
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                var s = Shape;
                float ex = s.IsCircle ? s.Radius : Math.Abs(s.Half.x * Mathf.Cos(s.Angle)) + Math.Abs(s.Half.y * Mathf.Sin(s.Angle));
                float ey = s.IsCircle ? s.Radius : Math.Abs(s.Half.x * Mathf.Sin(s.Angle)) + Math.Abs(s.Half.y * Mathf.Cos(s.Angle));
                return new Bounds { min = new Vector3(s.Center.x - ex, s.Center.y - ey, 0f), max = new Vector3(s.Center.x + ex, s.Center.y + ey, 0f) };
            }
        }

        public bool OverlapPoint(Vector2 point) => Shape.Contains(point);

        internal virtual Shape2D Shape => Shape2D.Circle(transform.TransformPoint(_offset), 0f);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] float _radius = 0.5f;

        public float radius { get => _radius; set => _radius = value; }

        internal override Shape2D Shape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Shape2D.Circle(transform.TransformPoint(offset), _radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 _size = new Vector2(1f, 1f);

        public Vector2 size { get => _size; set => _size = value; }
        internal override Shape2D Shape => Shape2D.Box(transform, offset, _size);
    }

    /// <summary>Treated as the box around it.</summary>
    public sealed class CapsuleCollider2D : Collider2D
    {
        [SerializeField] Vector2 _size = new Vector2(0.5f, 1f);

        public Vector2 size { get => _size; set => _size = value; }
        internal override Shape2D Shape => Shape2D.Box(transform, offset, _size);
    }

    public enum ForceMode2D { Force, Impulse }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] float _mass = 1f;

        public Vector2 linearVelocity { get; set; }
        public Vector2 position => transform.position;
        public bool freezeRotation { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode) =>
            linearVelocity += force / _mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 normal { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>A circle, or a box turned by Angle radians, in world space.</summary>
    internal struct Shape2D
    {
        public bool IsCircle;
        public Vector2 Center;
        public float Radius;
        public Vector2 Half;
        public float Angle;

        public static Shape2D Circle(Vector2 center, float radius) => new Shape2D { IsCircle = true, Center = center, Radius = radius };

        public static Shape2D Box(Transform t, Vector2 offset, Vector2 size)
        {
            Vector3 s = t.lossyScale;
            Vector3 right = t.rotation * Vector3.right;
            return new Shape2D
            {
                Center = t.TransformPoint(offset),
                Half = new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f),
                Angle = Mathf.Atan2(right.y, right.x)
            };
        }

        public float BoundRadius => IsCircle ? Radius : Half.magnitude;

        Vector2 ToLocal(Vector2 p)
        {
            Vector2 d = p - Center;
            float c = Mathf.Cos(-Angle), s = Mathf.Sin(-Angle);
            return new Vector2(d.x * c - d.y * s, d.x * s + d.y * c);
        }

        Vector2 ToWorld(Vector2 local)
        {
            float c = Mathf.Cos(Angle), s = Mathf.Sin(Angle);
            return Center + new Vector2(local.x * c - local.y * s, local.x * s + local.y * c);
        }

        public bool Contains(Vector2 p)
        {
            if (IsCircle) return (p - Center).sqrMagnitude <= Radius * Radius;
            Vector2 l = ToLocal(p);
            return Math.Abs(l.x) <= Half.x && Math.Abs(l.y) <= Half.y;
        }

        /// <summary>The point of this shape nearest to p (p itself when inside).</summary>
        public Vector2 Closest(Vector2 p)
        {
            if (IsCircle)
            {
                Vector2 d = p - Center;
                return d.magnitude <= Radius ? p : Center + d.normalized * Radius;
            }
            Vector2 l = ToLocal(p);
            return ToWorld(new Vector2(Mathf.Clamp(l.x, -Half.x, Half.x), Mathf.Clamp(l.y, -Half.y, Half.y)));
        }

        public bool OverlapsCircle(Vector2 c, float r) => (Closest(c) - c).sqrMagnitude <= r * r;

        public bool Overlaps(Shape2D other)
        {
            if ((Center - other.Center).magnitude > BoundRadius + other.BoundRadius) return false;
            if (other.IsCircle) return OverlapsCircle(other.Center, other.Radius);
            if (IsCircle) return other.OverlapsCircle(Center, Radius);
            foreach (float axisAngle in new[] { Angle, Angle + Mathf.PI / 2f, other.Angle, other.Angle + Mathf.PI / 2f })
            {
                var axis = new Vector2(Mathf.Cos(axisAngle), Mathf.Sin(axisAngle));
                if (Math.Abs(Vector2.Dot(other.Center - Center, axis)) > Extent(axis) + other.Extent(axis)) return false;
            }
            return true;
        }

        float Extent(Vector2 axis)
        {
            var ux = new Vector2(Mathf.Cos(Angle), Mathf.Sin(Angle));
            var uy = new Vector2(-ux.y, ux.x);
            return Half.x * Math.Abs(Vector2.Dot(ux, axis)) + Half.y * Math.Abs(Vector2.Dot(uy, axis));
        }
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => s_touching.Clear();

        static List<Collider2D> Colliders() =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();

        static IEnumerable<Collider2D> OnLayers(int layerMask) =>
            Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            OnLayers(layerMask).FirstOrDefault(c => c.Shape.OverlapsCircle(point, radius));

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            OnLayers(layerMask).Where(c => c.Shape.OverlapsCircle(point, radius)).ToArray();

        /// <summary>Sweeps the circle along the direction and reports the first collider it meets.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (var c in OnLayers(layerMask))
            {
                var shape = c.Shape;
                Vector2 toCenter = shape.Center - origin;
                float along = Mathf.Clamp(Vector2.Dot(toCenter, dir), 0f, distance);
                if ((origin + dir * along - shape.Center).magnitude > radius + shape.BoundRadius) continue;

                // The hit is found by testing the circle at steps of max(0.02, radius / 2) along
                // the path, then halving the last step eight times, so the distance is
                // approximate, unlike Unity's exact cast; for radius 0.5 the step is 0.25 and the
                // remaining error is at most 0.25 / 256, about 0.001.
                float step = Math.Max(0.02f, radius * 0.5f), hitAt = -1f, last = 0f;
                for (float s = 0f; s <= distance + 1e-4f; s += step)
                {
                    if (shape.OverlapsCircle(origin + dir * s, radius)) { hitAt = s; break; }
                    last = s;
                }
                if (hitAt < 0f || hitAt >= best.distance) continue;
                float lo = hitAt == 0f ? 0f : last, hi = hitAt;
                for (int i = 0; i < 8; i++)
                {
                    float mid = (lo + hi) / 2f;
                    if (shape.OverlapsCircle(origin + dir * mid, radius)) hi = mid;
                    else lo = mid;
                }
                Vector2 centre = origin + dir * hi;
                Vector2 contact = shape.Closest(centre);
                Vector2 normal = (centre - contact).normalized;
                best = new RaycastHit2D
                {
                    collider = c,
                    distance = hi,
                    normal = normal == Vector2.zero ? -dir : normal
                };
            }
            return best.collider != null ? best : new RaycastHit2D();
        }

        /// <summary>One fixed step: bodies move by their velocity, then trigger pairs get their messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (rb.linearVelocity != Vector2.zero) rb.transform.position += (Vector3)(rb.linearVelocity * dt);

            var colliders = Colliders();
            var shapes = colliders.Select(c => c.Shape).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // One trigger in the pair is enough here. Unlike Unity, neither collider needs
                    // a Rigidbody2D, and the layer collision matrix is not consulted.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if (shapes[i].Overlaps(shapes[j])) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }

            var previous = s_touching;
            s_touching = now;
            foreach (var pair in now)
                Notify(pair, previous.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in previous)
                if (!now.Contains(pair)) Notify(pair, "OnTriggerExit2D");
        }

        static void Notify((Collider2D a, Collider2D b) pair, string message)
        {
            if (pair.a && pair.b && pair.a.gameObject && pair.b.gameObject)
            {
                Engine.SendMessage(pair.a.gameObject, message, pair.b);
                if (!pair.a || !pair.b) return;
                Engine.SendMessage(pair.b.gameObject, message, pair.a);
            }
            else if (message == "OnTriggerExit2D")
            {
                var (alive, gone) = pair.a ? (pair.a, pair.b) : (pair.b, pair.a);
                if (!alive || !alive.gameObject) return;
                Engine.SendMessage(alive.gameObject, message, gone);
            }
        }
    }
}
