using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Geometry
{
    public static class BasicOpenNurbs
    {
        /// <summary>
        /// The angle between two vectors, 0 to pi.
        /// </summary>
        public static double calcAngleBetweenVectors(Vector3d a, Vector3d b)
        {
            double la = a.Length, lb = b.Length;
            if (la <= 0 || lb <= 0)
                return 0;
            return Math.Acos(Math.Max(-1, Math.Min(1, (a * b) / (la * lb))));
        }

        /// <summary>
        /// The angle from a to b turning about axis, -pi to pi.
        /// </summary>
        public static double calcAngleBetweenVectors(Vector3d axis, Vector3d a, Vector3d b)
        {
            double angle = calcAngleBetweenVectors(a, b);
            return Vector3d.CrossProduct(a, b) * axis < 0 ? -angle : angle;
        }

        /// <summary>
        /// The corners of each closed loop of the brep's edges.
        /// </summary>
        public static List<List<Point3d>> Loops(Brep brep, double tol)
        {
            return Curve.JoinCurves(brep.DuplicateEdgeCurves(), tol).OfType<PolyCurve>()
                .Select(c => Enumerable.Range(0, c.SegmentCount).Select(k => c.PointAt(k)).ToList()).ToList();
        }

        /// <summary>
        /// The solid swept by moving a face along dir: the face, a side face on every edge and,
        /// with cap, the moved face.
        /// </summary>
        public static Brep ExtrudeDistToBrep(Brep face, Vector3d dir, bool cap, double tol)
        {
            List<Brep> parts = new List<Brep> { face.DuplicateBrep() };
            foreach (Curve edge in face.DuplicateEdgeCurves())
            {
                Point3d a = edge.PointAtStart, b = edge.PointAtEnd;
                Brep side = Brep.CreateFromCornerPoints(a, b, b + dir, a + dir, tol);
                if (side != null)
                    parts.Add(side);
            }
            if (cap)
            {
                Brep top = face.DuplicateBrep();
                top.Transform(Transform.Translation(dir));
                parts.Add(top);
            }
            Brep[] joined = Brep.JoinBreps(parts, tol);
            return joined == null || joined.Length == 0 ? null : joined[0];
        }
    }

    /// <summary>
    /// The box a set of nodes is sorted into, with the tolerance they merge within.
    /// </summary>
    public class NodeOctree
    {
        internal double mTolerance;
        internal BoundingBox mBox;

        public NodeOctree(double tol, BoundingBox box)
        {
            mTolerance = tol;
            mBox = box;
        }
    }

    public static class MeshFaces
    {
        public class CFG
        {
            public double tolerance, relAspectRatio, angleTol;
            public bool allowNewVertex, cleanup;

            public CFG(double tol)
            {
                tolerance = tol;
            }
        }

        /// <summary>
        /// Triangles that know their edges, so that an edge splits in both triangles beside it.
        /// </summary>
        private class Triangles
        {
            internal readonly List<Point3d> V = new List<Point3d>();
            internal readonly List<int[]> T = new List<int[]>();
            private readonly Dictionary<long, int> mEdges = new Dictionary<long, int>();

            private static long Key(int a, int b)
            {
                return ((long)a << 32) | (uint)b;
            }

            internal void Set(int t, int a, int b, int c)
            {
                if (t < T.Count)
                    for (int k = 0; k < 3; k++)
                        mEdges.Remove(Key(T[t][k], T[t][(k + 1) % 3]));
                else
                    T.Add(null);
                T[t] = new[] { a, b, c };
                mEdges[Key(a, b)] = t;
                mEdges[Key(b, c)] = t;
                mEdges[Key(c, a)] = t;
            }

            /// <summary>
            /// Splits the edge a-b at vertex m in the triangles on either side of it.
            /// </summary>
            internal void Split(int a, int b, int m)
            {
                foreach (long key in new[] { Key(a, b), Key(b, a) })
                {
                    int t;
                    if (!mEdges.TryGetValue(key, out t))
                        continue;
                    int[] tri = T[t];
                    int i = Array.IndexOf(tri, (int)(key >> 32));
                    int p = tri[i], q = tri[(i + 1) % 3], r = tri[(i + 2) % 3];
                    Set(t, p, m, r);
                    Set(T.Count, m, q, r);
                }
            }

            /// <summary>
            /// Makes the point a vertex when it lies on a triangle within tol: the triangle, or
            /// the edge it lies on, is split at it.
            /// </summary>
            internal void Insert(Point3d p, double tol)
            {
                if (V.Any(q => q.DistanceTo(p) <= tol))
                    return;
                for (int t = 0; t < T.Count; t++)
                {
                    Point3d a = V[T[t][0]], b = V[T[t][1]], c = V[T[t][2]];
                    Vector3d n = Vector3d.CrossProduct(b - a, c - a);
                    double nn = n * n;
                    if (nn <= 0 || Math.Abs((p - a) * n) > tol * Math.Sqrt(nn))
                        continue;
                    double u = Vector3d.CrossProduct(c - b, p - b) * n / nn, v = Vector3d.CrossProduct(a - c, p - c) * n / nn;
                    int[] tri = T[t];
                    int edge = -1;
                    for (int k = 0; k < 3; k++)
                        if (Segment(V[tri[k]], V[tri[(k + 1) % 3]], p) <= tol)
                            edge = k;
                    if (edge < 0 && (u < 0 || v < 0 || u + v > 1))
                        continue;
                    V.Add(p);
                    if (edge >= 0)
                        Split(tri[edge], tri[(edge + 1) % 3], V.Count - 1);
                    else
                    {
                        Set(t, tri[0], tri[1], V.Count - 1);
                        Set(T.Count, tri[1], tri[2], V.Count - 1);
                        Set(T.Count, tri[2], tri[0], V.Count - 1);
                    }
                    return;
                }
            }

            /// <summary>
            /// Splits the longest edge of each triangle at its middle until no edge is longer
            /// than length.
            /// </summary>
            internal void Refine(double length)
            {
                for (bool again = true; again;)
                {
                    again = false;
                    for (int t = 0; t < T.Count; t++)
                    {
                        int[] tri = T[t];
                        int k = Enumerable.Range(0, 3).OrderByDescending(i => V[tri[i]].DistanceTo(V[tri[(i + 1) % 3]])).First();
                        Point3d a = V[tri[k]], b = V[tri[(k + 1) % 3]];
                        if (a.DistanceTo(b) <= length)
                            continue;
                        V.Add((a + b) / 2);
                        Split(tri[k], tri[(k + 1) % 3], V.Count - 1);
                        again = true;
                        t--;
                    }
                }
            }

            private static double Segment(Point3d a, Point3d b, Point3d p)
            {
                Vector3d d = b - a;
                double f = d * d > 0 ? Math.Max(0, Math.Min(1, ((p - a) * d) / (d * d))) : 0;
                return (a + d * f).DistanceTo(p);
            }
        }

        /// <summary>
        /// One mesh of the brep's faces. Each given point that lies on a face within the tolerance
        /// becomes a vertex; with an edge length above zero and new vertices allowed, the faces
        /// are split into triangles whose edges are no longer than it. Corners within the
        /// tolerance merge into one vertex. Null, with err set, when the brep has no face to mesh.
        /// </summary>
        public static Mesh CreateMeshFromFacetedBrep(Brep brep, List<Point3d> points, double edgeLength, CFG cfg, ref string err)
        {
            Mesh[] parts = brep == null ? null : Mesh.CreateFromBrep(brep, MeshingParameters.Default);
            if (parts == null || parts.Length == 0)
            {
                err = "Brep could not be meshed";
                return null;
            }
            bool refine = edgeLength > 0 && cfg.allowNewVertex;
            Mesh m = new Mesh();
            List<Point3d> verts = new List<Point3d>();
            foreach (Mesh face in parts)
            {
                Mesh part = face;
                Triangles tris = new Triangles();
                tris.V.AddRange(part.Vertices.Select(v => (Point3d)v));
                foreach (MeshFace f in part.Faces)
                {
                    tris.Set(tris.T.Count, f.A, f.B, f.C);
                    if (!f.IsTriangle)
                        tris.Set(tris.T.Count, f.A, f.C, f.D);
                }
                int count = tris.V.Count;
                foreach (Point3d p in points ?? new List<Point3d>())
                    tris.Insert(p, cfg.tolerance);
                if (refine)
                    tris.Refine(edgeLength);
                // A face that gains no vertex stays as it was.
                if (tris.V.Count > count)
                {
                    part = new Mesh();
                    foreach (Point3d p in tris.V)
                        part.Vertices.Add(p);
                    foreach (int[] t in tris.T)
                        part.Faces.AddFace(t[0], t[1], t[2]);
                }
                int[] map = new int[part.Vertices.Count];
                for (int i = 0; i < part.Vertices.Count; i++)
                {
                    Point3d p = part.Vertices[i];
                    int found = cfg.cleanup ? verts.FindIndex(q => q.DistanceTo(p) <= cfg.tolerance) : -1;
                    if (found < 0)
                    {
                        verts.Add(p);
                        found = m.Vertices.Add(p);
                    }
                    map[i] = found;
                }
                for (int i = 0; i < part.Faces.Count; i++)
                {
                    MeshFace f = part.Faces.GetFace(i);
                    m.Faces.AddFace(map[f.A], map[f.B], map[f.C], map[f.D]);
                }
            }
            return m;
        }
    }
}
