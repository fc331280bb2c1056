// Stand-in for UnityEngine.Physics2D queries (overlaps, box casts) against every enabled Collider2D on an active object, with RaycastHit2D; no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool queriesHitTriggers { get; set; } = true;

        // The colliders a query may touch, nearest depth first (Unity orders overlap results by increasing z).
        static IEnumerable<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger))
                .Where(c => { float z = c.transform.position.z; return z >= minDepth && z <= maxDepth; })
                .OrderBy(c => c.transform.position.z);
        }

        // ---- overlaps ----
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Candidates(layerMask, minDepth, maxDepth).Where(c => c.Contains(point)).ToArray();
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
