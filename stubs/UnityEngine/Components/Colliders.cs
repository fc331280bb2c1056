// Stand-in for UnityEngine's 2D colliders (BoxCollider2D, CircleCollider2D, PolygonCollider2D: world shape and bounds from the transform, point tests) and the 3D Collider/BoxCollider (bounds only).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        // World-space axis-aligned box around the shape, at the transform's depth.
        public Bounds bounds
        {
            get
            {
                Vector2 min, max;
                WorldExtent(out min, out max);
                float z = transform.position.z;
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        // ---- shape, used by Physics2D ----
        // The outline in world space (null for a circle).
        internal abstract Vector2[] WorldPolygon();
        internal virtual void WorldExtent(out Vector2 min, out Vector2 max)
        {
            Vector2[] poly = WorldPolygon();
            if (poly == null || poly.Length == 0) { min = max = transform.position; return; }
            min = max = poly[0];
            foreach (Vector2 p in poly) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
        }
        internal virtual IEnumerable<Vector2[]> Outlines() { Vector2[] poly = WorldPolygon(); if (poly != null) yield return poly; }
        internal virtual bool Contains(Vector2 p) { Vector2[] poly = WorldPolygon(); return poly != null && Shapes.InPolygon(poly, p); }
        internal Vector2 World(Vector2 local) { return transform.TransformPoint(new Vector3(local.x, local.y, 0f)); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2[] WorldPolygon()
        {
            Vector2 o = offset, h = size * 0.5f;
            return new[] { World(o + new Vector2(-h.x, -h.y)), World(o + new Vector2(h.x, -h.y)), World(o + new Vector2(h.x, h.y)), World(o + new Vector2(-h.x, h.y)) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal Vector2 WorldCenter { get { return World(offset); } }
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2[] WorldPolygon() { return null; }
        internal override void WorldExtent(out Vector2 min, out Vector2 max)
        {
            Vector2 c = WorldCenter, r = new Vector2(WorldRadius, WorldRadius);
            min = c - r; max = c + r;
        }
        internal override bool Contains(Vector2 p) { return (p - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius; }
    }

    public class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> m_Paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

        public Vector2[] points { get { return GetPath(0); } set { SetPath(0, value); } }
        public int pathCount { get { return m_Paths.Count; } set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); if (value >= 0 && m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value); } }
        public Vector2[] GetPath(int index) { return index < m_Paths.Count ? (Vector2[])m_Paths[index].Clone() : new Vector2[0]; }
        public void SetPath(int index, Vector2[] points)
        {
            if (index >= m_Paths.Count) pathCount = index + 1;
            m_Paths[index] = points == null ? new Vector2[0] : (Vector2[])points.Clone();
        }

        internal IEnumerable<Vector2[]> WorldPaths() { return m_Paths.Where(p => p.Length > 0).Select(p => p.Select(v => World(v + offset)).ToArray()); }
        internal override Vector2[] WorldPolygon() { return WorldPaths().SelectMany(p => p).ToArray(); }
        internal override IEnumerable<Vector2[]> Outlines() { return WorldPaths(); }
        // Even-odd over all paths, as holes are paths inside paths.
        internal override bool Contains(Vector2 p)
        {
            int inside = 0;
            foreach (Vector2[] path in WorldPaths()) if (Shapes.InPolygon(path, p)) inside++;
            return inside % 2 == 1;
        }
    }

    // 3D colliders: kept for the box the game sizes and switches.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return Geometry.TransformBounds(transform, new Bounds(center, size)); } }
    }

    // 2D geometry shared by the colliders and Physics2D.
    internal static class Shapes
    {
        internal static bool InPolygon(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                Vector2 a = poly[i], b = poly[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            if (inside) return true;
            // Points on the outline count as inside.
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) if (DistanceToSegment(p, poly[j], poly[i]) <= 1e-5f) return true;
            return false;
        }

        internal static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len2 = ab.sqrMagnitude;
            float t = len2 > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2) : 0f;
            return (p - (a + ab * t)).magnitude;
        }

        // Distance along the ray (origin + dir * t, dir normalised) to segment ab, or -1.
        internal static float RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out Vector2 normal)
        {
            normal = Vector2.zero;
            Vector2 e = b - a;
            float den = d.x * e.y - d.y * e.x;
            if (Math.Abs(den) < 1e-9f) return -1f;
            Vector2 ao = a - o;
            float t = (ao.x * e.y - ao.y * e.x) / den, u = (ao.x * d.y - ao.y * d.x) / den;
            if (t < 0f || u < 0f || u > 1f) return -1f;
            normal = new Vector2(-e.y, e.x).normalized;
            if (Vector2.Dot(normal, d) > 0f) normal = -normal;
            return t;
        }

        internal static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Vector2 n;
            Vector2 ab = b - a;
            float len = ab.magnitude;
            if (len < 1e-9f) return DistanceToSegment(a, c, d) <= 1e-5f;
            float t = RaySegment(a, ab / len, c, d, out n);
            return t >= 0f && t <= len;
        }

        // Do two outlines (either may be concave) touch or overlap?
        internal static bool PolygonsOverlap(Vector2[] a, Vector2[] b)
        {
            if (a.Length == 0 || b.Length == 0) return false;
            if (InPolygon(b, a[0]) || InPolygon(a, b[0])) return true;
            for (int i = 0, j = a.Length - 1; i < a.Length; j = i++)
                for (int k = 0, l = b.Length - 1; k < b.Length; l = k++)
                    if (SegmentsCross(a[j], a[i], b[l], b[k])) return true;
            return false;
        }

        internal static bool CirclePolygonOverlap(Vector2 c, float r, Vector2[] poly)
        {
            if (poly.Length == 0) return false;
            if (InPolygon(poly, c)) return true;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) if (DistanceToSegment(c, poly[j], poly[i]) <= r) return true;
            return false;
        }
    }
}
