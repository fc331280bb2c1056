// Stand-in for UnityEngine.Physics2D queries (raycasts, overlaps, box casts, ray intersections) against every enabled Collider2D on an active object, with RaycastHit2D and Ray; no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // The colliders a query may touch, nearest depth first (Unity orders overlap results by increasing z).
        static IEnumerable<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger))
                .Where(c => { float z = c.transform.position.z; return z >= minDepth && z <= maxDepth; })
                .OrderBy(c => c.transform.position.z);
        }

        // ---- raycasts ----
        static bool RayHit(Collider2D c, Vector2 o, Vector2 d, float distance, out RaycastHit2D hit)
        {
            hit = default(RaycastHit2D);
            float best = -1f; Vector2 bestNormal = Vector2.zero;
            if (d == Vector2.zero || (queriesStartInColliders && c.Contains(o)))
            {
                if (!c.Contains(o)) return false;
                best = 0f; bestNormal = -d;
            }
            else if (c is CircleCollider2D circle)
            {
                Vector2 m = o - circle.WorldCenter;
                float r = circle.WorldRadius, b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r, disc = b * b - cc;
                if (disc < 0f) return false;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f) return false;
                best = t; bestNormal = (o + d * t - circle.WorldCenter).normalized;
            }
            else
            {
                foreach (Vector2[] poly in c.Outlines())
                    for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                    {
                        Vector2 n;
                        float t = Shapes.RaySegment(o, d, poly[j], poly[i], out n);
                        if (t >= 0f && (best < 0f || t < best)) { best = t; bestNormal = n; }
                    }
            }
            if (best < 0f || best > distance) return false;
            Vector2 p = o + d * best;
            hit = new RaycastHit2D { collider = c, point = p, centroid = p, normal = bestNormal, distance = best, fraction = float.IsInfinity(distance) ? 0f : (distance > 0f ? best / distance : 0f) };
            return true;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 d = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask, minDepth, maxDepth))
            {
                RaycastHit2D h;
                if (RayHit(c, origin, d, distance, out h)) hits.Add(h);
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth), results);
        }
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        // A 3D ray (e.g. from a camera) against each collider's plane at its depth.
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask, float.NegativeInfinity, float.PositiveInfinity))
            {
                float z = c.transform.position.z, t;
                if (Math.Abs(ray.direction.z) < 1e-6f) { if (Math.Abs(ray.origin.z - z) > 1e-4f) continue; t = 0f; }
                else t = (z - ray.origin.z) / ray.direction.z;
                if (t < 0f || t > distance) continue;
                Vector3 p = ray.GetPoint(t);
                if (c.Contains(p)) hits.Add(new RaycastHit2D { collider = c, point = p, centroid = p, normal = -(Vector2)ray.direction, distance = t, fraction = float.IsInfinity(distance) ? 0f : t / distance });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return GetRayIntersectionAll(ray, distance, layerMask).FirstOrDefault();
        }
        public static int GetRayIntersectionNonAlloc(Ray ray, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Fill(GetRayIntersectionAll(ray, distance, layerMask), results);
        }

        // ---- overlaps ----
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Candidates(layerMask, minDepth, maxDepth).Where(c => c.Contains(point)).ToArray();
        }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapPointAll(point, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(OverlapPointAll(point, layerMask, minDepth, maxDepth), results);
        }

        static bool TouchesCircle(Collider2D c, Vector2 center, float radius)
        {
            if (c is CircleCollider2D circle) return (circle.WorldCenter - center).magnitude <= circle.WorldRadius + radius;
            return c.Outlines().Any(p => Shapes.CirclePolygonOverlap(center, radius, p));
        }
        static bool TouchesPolygon(Collider2D c, Vector2[] poly)
        {
            if (c is CircleCollider2D circle) return Shapes.CirclePolygonOverlap(circle.WorldCenter, circle.WorldRadius, poly);
            return c.Outlines().Any(p => Shapes.PolygonsOverlap(p, poly));
        }
        static Vector2[] Box(Vector2 center, Vector2 size, float angle)
        {
            Quaternion q = Quaternion.Euler(0f, 0f, angle);
            Vector2 h = size * 0.5f;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }
                .Select(v => center + (Vector2)(q * new Vector3(v.x, v.y, 0f))).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Candidates(layerMask, minDepth, maxDepth).Where(c => TouchesCircle(c, point, radius)).ToArray();
        }
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapCircleAll(point, radius, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(OverlapCircleAll(point, radius, layerMask, minDepth, maxDepth), results);
        }
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2[] box = Box(point, size, angle);
            return Candidates(layerMask, minDepth, maxDepth).Where(c => TouchesPolygon(c, box)).ToArray();
        }
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapBoxAll(point, size, angle, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 min = Vector2.Min(pointA, pointB), max = Vector2.Max(pointA, pointB);
            return OverlapBoxAll((min + max) * 0.5f, max - min, 0f, layerMask, minDepth, maxDepth);
        }
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return OverlapAreaAll(pointA, pointB, layerMask, minDepth, maxDepth).FirstOrDefault();
        }

        // ---- box casts: the box swept along the direction (in steps of half its smaller side); no direction is an overlap at the origin ----
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Vector2 d = direction.normalized;
            bool still = d == Vector2.zero || distance <= 0f;
            float reach = still ? 0f : Math.Min(distance, 100000f);
            float step = Math.Max(Math.Min(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f, 0.01f);
            if (reach / step > 4096f) step = reach / 4096f;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask, minDepth, maxDepth))
            {
                for (float t = 0f; ; t = Math.Min(t + step, reach))
                {
                    Vector2 at = origin + d * t;
                    if (TouchesPolygon(c, Box(at, size, angle)))
                    {
                        Bounds b = c.bounds;
                        Vector2 p = new Vector2(Mathf.Clamp(at.x, b.min.x, b.max.x), Mathf.Clamp(at.y, b.min.y, b.max.y));
                        hits.Add(new RaycastHit2D { collider = c, point = p, centroid = at, normal = still ? Vector2.zero : -d, distance = t, fraction = reach > 0f ? t / reach : 0f });
                        break;
                    }
                    if (t >= reach) break;
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return BoxCastAll(origin, size, angle, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        }
        public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(BoxCastAll(origin, size, angle, direction, distance, layerMask, minDepth, maxDepth), results);
        }

        static int Fill<T>(T[] found, T[] results)
        {
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }
    }
}
