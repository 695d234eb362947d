// Small replacement for the Farseer Physics 3.3 API, written for this project:
// vertices, shapes, manifolds and the narrow-phase tests (circle/circle, polygon/circle, polygon/polygon).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics
{
    /// <summary>Solver tuning shared by the world and the joints.</summary>
    internal static class Settings
    {
        public const int VelocityIterations = 10, PositionIterations = 3;
        public const float Slop = 0.005f, Baumgarte = 0.2f, MaxCorrection = 0.2f, BounceThreshold = 1f;
        public const float MaxStep = 1 / 60f, MaxTranslation = 2f;

        public static float Cross(Vector2 a, Vector2 b) { return a.X * b.Y - a.Y * b.X; }
        public static Vector2 Cross(float w, Vector2 r) { return new Vector2(-w * r.Y, w * r.X); }
        public static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
        }
    }
}

namespace FarseerPhysics.Common
{
    /// <summary>
    /// Only a capacity constructor exists here, while Farseer's Vertices also has constructors from
    /// point lists and geometry helpers such as GetArea and GetCentroid.
    /// </summary>
    public class Vertices : List<Vector2>
    {
        public Vertices(int capacity) : base(capacity) { }
    }
}

namespace FarseerPhysics.Collision
{
    /// <summary>Contact geometry of two fixtures in world space; Normal points from A to B.</summary>
    public struct Manifold
    {
        /// <summary>
        /// Farseer's Manifold stores a manifold type, a local normal and local points in
        /// ManifoldPoint entries. This one holds at most two world points, each with its
        /// penetration depth.
        /// </summary>
        internal int PointCount;
        internal Vector2 Normal, P0, P1;
        internal float Pen0, Pen1;

        internal void Add(Vector2 p, float pen)
        {
            if (PointCount == 0) { P0 = p; Pen0 = pen; } else { P1 = p; Pen1 = pen; }
            PointCount++;
        }
        internal Vector2 Point(int i) { return i == 0 ? P0 : P1; }
        internal float MaxPen { get { return PointCount > 1 ? Math.Max(Pen0, Pen1) : Pen0; } }
    }

    internal static class Collide
    {
        /// <summary>Overlap of two fixtures; PointCount is 0 when they do not touch.</summary>
        internal static Manifold Fixtures(Fixture a, Fixture b)
        {
            Manifold m = new Manifold();
            Body ba = a.Body, bb = b.Body;
            Vector2 d = bb.ToWorld(b.Shape.BoundCenter) - ba.ToWorld(a.Shape.BoundCenter);
            float r = a.Shape.BoundRadius + b.Shape.BoundRadius;
            if (d.LengthSquared() > r * r) return m;
            CircleShape ca = a.Shape as CircleShape, cb = b.Shape as CircleShape;
            if (ca != null && cb != null) Circles(ba.Position, ca.Radius, bb.Position, cb.Radius, ref m);
            else if (cb != null) PolygonCircle(ba, (PolygonShape)a.Shape, bb.Position, cb.Radius, ref m);
            else if (ca != null) { PolygonCircle(bb, (PolygonShape)b.Shape, ba.Position, ca.Radius, ref m); m.Normal = -m.Normal; }
            else Polygons(ba, (PolygonShape)a.Shape, bb, (PolygonShape)b.Shape, ref m);
            return m;
        }

        static void Circles(Vector2 pa, float ra, Vector2 pb, float rb, ref Manifold m)
        {
            Vector2 d = pb - pa;
            float dist = d.Length();
            if (dist >= ra + rb) return;
            m.Normal = dist > 1e-6f ? d / dist : new Vector2(0, 1);
            m.Add(pa + m.Normal * (ra + (dist - ra - rb) * 0.5f), ra + rb - dist);
        }

        static void PolygonCircle(Body bp, PolygonShape poly, Vector2 center, float radius, ref Manifold m)
        {
            Vector2 l = Settings.Rotate(center - bp.Position, -bp.Rotation);
            Vector2[] v = poly.Points, n = poly.Normals;
            int best = 0;
            float maxSep = float.MinValue;
            for (int i = 0; i < v.Length; i++)
            {
                float s = Vector2.Dot(n[i], l - v[i]);
                if (s > radius) return;
                if (s > maxSep) { maxSep = s; best = i; }
            }
            Vector2 normal, point;
            float pen;
            if (maxSep <= 0)
            {
                normal = n[best]; pen = radius - maxSep; point = l - normal * maxSep;
            }
            else
            {
                float minDist = float.MaxValue;
                point = Vector2.Zero;
                for (int i = 0; i < v.Length; i++)
                {
                    Vector2 a = v[i], e = v[(i + 1) % v.Length] - a;
                    float t = MathHelper.Clamp(Vector2.Dot(l - a, e) / e.LengthSquared(), 0, 1);
                    Vector2 q = a + e * t;
                    float dist = (l - q).Length();
                    if (dist < minDist) { minDist = dist; point = q; }
                }
                if (minDist >= radius) return;
                normal = minDist > 1e-6f ? (l - point) / minDist : n[best];
                pen = radius - minDist;
            }
            m.Normal = Settings.Rotate(normal, bp.Rotation);
            m.Add(bp.ToWorld(point), pen);
        }

        static void ToWorld(Body b, PolygonShape p, out Vector2[] v, out Vector2[] n)
        {
            v = new Vector2[p.Points.Length]; n = new Vector2[v.Length];
            for (int i = 0; i < v.Length; i++) { v[i] = b.ToWorld(p.Points[i]); n[i] = Settings.Rotate(p.Normals[i], b.Rotation); }
        }

        static float MaxSeparation(Vector2[] v1, Vector2[] n1, Vector2[] v2, out int edge)
        {
            float best = float.MinValue; edge = 0;
            for (int i = 0; i < v1.Length; i++)
            {
                float min = float.MaxValue;
                foreach (Vector2 p in v2) min = Math.Min(min, Vector2.Dot(n1[i], p - v1[i]));
                if (min > best) { best = min; edge = i; }
            }
            return best;
        }

        /// <summary>Separating axes, then the incident edge clipped against the reference face.</summary>
        static void Polygons(Body ba, PolygonShape pa, Body bb, PolygonShape pb, ref Manifold m)
        {
            Vector2[] va, na, vb, nb;
            ToWorld(ba, pa, out va, out na);
            ToWorld(bb, pb, out vb, out nb);
            int ea, eb;
            float sa = MaxSeparation(va, na, vb, out ea);
            if (sa > 0) return;
            float sb = MaxSeparation(vb, nb, va, out eb);
            if (sb > 0) return;
            bool flip = sb > sa + 0.1f * Settings.Slop;
            Vector2[] rv = flip ? vb : va, rn = flip ? nb : na, iv = flip ? va : vb, inn = flip ? na : nb;
            int re = flip ? eb : ea;
            Vector2 v1 = rv[re], v2 = rv[(re + 1) % rv.Length], refN = rn[re];
            int ie = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < inn.Length; i++)
            {
                float dot = Vector2.Dot(inn[i], refN);
                if (dot < minDot) { minDot = dot; ie = i; }
            }
            Vector2 t = Vector2.Normalize(v2 - v1);
            Vector2[] seg = { iv[ie], iv[(ie + 1) % iv.Length] };
            if (!Clip(seg, -t, -Vector2.Dot(t, v1)) || !Clip(seg, t, Vector2.Dot(t, v2))) return;
            m.Normal = flip ? -refN : refN;
            foreach (Vector2 p in seg)
            {
                float sep = Vector2.Dot(refN, p - v1);
                if (sep <= 0) m.Add(p - refN * (sep * 0.5f), -sep);
            }
        }

        /// <summary>Keeps the part of the segment where dot(n, p) &lt;= offset.</summary>
        static bool Clip(Vector2[] seg, Vector2 n, float offset)
        {
            float d0 = Vector2.Dot(n, seg[0]) - offset, d1 = Vector2.Dot(n, seg[1]) - offset;
            if (d0 > 0 && d1 > 0) return false;
            if (d0 > 0) seg[0] = seg[0] + (seg[1] - seg[0]) * (d0 / (d0 - d1));
            else if (d1 > 0) seg[1] = seg[1] + (seg[0] - seg[1]) * (d1 / (d1 - d0));
            return true;
        }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        internal float Density;
        internal Vector2 BoundCenter;
        internal float BoundRadius;

        /// <summary>Mass, centroid and inertia about the body origin, all in body space.</summary>
        internal abstract void ComputeMass(out float mass, out Vector2 center, out float inertia);
        internal abstract bool Contains(Vector2 local);
    }

    /// <summary>A circle centred on the body origin.</summary>
    public class CircleShape : Shape
    {
        /// <summary>
        /// There is no local offset here, unlike Farseer's CircleShape, whose Position can place
        /// the circle away from the body origin.
        /// </summary>
        internal float Radius;

        public CircleShape(float radius, float density)
        {
            Radius = BoundRadius = radius;
            Density = density;
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = Density * MathHelper.Pi * Radius * Radius;
            center = Vector2.Zero;
            inertia = 0.5f * mass * Radius * Radius;
        }

        internal override bool Contains(Vector2 local) { return local.LengthSquared() <= Radius * Radius; }
    }

    /// <summary>A convex polygon; its vertices stay as given, local to the body origin.</summary>
    public class PolygonShape : Shape
    {
        public Vertices Vertices { get; private set; }
        internal Vector2[] Points, Normals;

        public PolygonShape(Vertices vertices, float density)
        {
            Vertices = vertices;
            Density = density;
            Points = vertices.ToArray();
            Normals = new Vector2[Points.Length];
            float area = 0;
            for (int i = 0; i < Points.Length; i++)
                area += Settings.Cross(Points[i], Points[(i + 1) % Points.Length]);
            float sign = area < 0 ? -1 : 1;
            foreach (Vector2 p in Points) BoundCenter += p / Points.Length;
            for (int i = 0; i < Points.Length; i++)
            {
                Vector2 e = Points[(i + 1) % Points.Length] - Points[i];
                Normals[i] = Vector2.Normalize(new Vector2(e.Y, -e.X) * sign);
                BoundRadius = Math.Max(BoundRadius, (Points[i] - BoundCenter).Length());
            }
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            float area = 0, I = 0;
            center = Vector2.Zero;
            for (int i = 0; i < Points.Length; i++)
            {
                Vector2 a = Points[i], b = Points[(i + 1) % Points.Length];
                float cross = Settings.Cross(a, b);
                area += cross * 0.5f;
                center += (a + b) * (cross / 6);
                I += cross * (a.LengthSquared() + Vector2.Dot(a, b) + b.LengthSquared()) / 12;
            }
            center = area != 0 ? center / area : BoundCenter;
            mass = Density * Math.Abs(area);
            inertia = Density * Math.Abs(I);
        }

        internal override bool Contains(Vector2 local)
        {
            for (int i = 0; i < Points.Length; i++)
                if (Vector2.Dot(Normals[i], local - Points[i]) > 0) return false;
            return true;
        }
    }
}
