// Stand-in for the host CAD program's API (RhinoCommon, Rhino.Geometry surfaces): planar and
// four-corner Breps, and meshes made from them for real. Only the members the plug-in calls.
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public abstract class Surface : GeometryBase
    {
        public abstract Interval Domain(int direction);
        public abstract Vector3d NormalAt(double u, double v);
        public abstract Point3d PointAt(double u, double v);

        public virtual Brep ToBrep()
        {
            Brep b = new Brep();
            // A surface that is not a BrepFace makes From return null, so a null face is added
            // here. RhinoCommon instead builds a brep from any surface.
            b.Faces.Add(BrepFace.From(this));
            return b;
        }
    }

    /// <summary>
    /// A face that is either a planar region (outer loop and holes as polygons) or the bilinear
    /// surface through four corners.
    /// </summary>
    public class BrepFace : Surface
    {
        internal Plane mPlane = Plane.Unset;
        internal List<List<Point3d>> mLoops = new List<List<Point3d>>();
        internal Point3d[] mCorners;

        internal static BrepFace From(Surface s)
        {
            BrepFace f = s as BrepFace;
            return f != null ? (BrepFace)f.Duplicate() : null;
        }

        internal bool IsRegion { get { return mCorners == null; } }

        public override Interval Domain(int direction)
        {
            if (!IsRegion)
                return new Interval(0, 1);
            double lo = double.MaxValue, hi = double.MinValue;
            foreach (Point3d p in mLoops[0])
            {
                double s, t;
                mPlane.ClosestParameter(p, out s, out t);
                double c = direction == 0 ? s : t;
                lo = Math.Min(lo, c);
                hi = Math.Max(hi, c);
            }
            return new Interval(lo, hi);
        }

        public override Point3d PointAt(double u, double v)
        {
            if (IsRegion)
                return mPlane.PointAt(u, v);
            Point3d[] c = mCorners;
            return c[0] * ((1 - u) * (1 - v)) + c[1] * (u * (1 - v)) + c[2] * (u * v) + c[3] * ((1 - u) * v);
        }

        public override Vector3d NormalAt(double u, double v)
        {
            if (IsRegion)
                return mPlane.ZAxis;
            Point3d[] c = mCorners;
            Vector3d du = (c[1] - c[0]) * (1 - v) + (c[2] - c[3]) * v;
            Vector3d dv = (c[3] - c[0]) * (1 - u) + (c[2] - c[1]) * u;
            Vector3d n = Vector3d.CrossProduct(du, dv);
            n.Unitize();
            return n;
        }

        internal Point3d ClosestPoint(Point3d p, out double u, out double v)
        {
            if (IsRegion)
            {
                Point3d q = mPlane.ClosestPoint(p);
                if (!Polygons.Inside(mPlane, mLoops, q))
                {
                    double best = double.MaxValue;
                    foreach (List<Point3d> loop in mLoops)
                        for (int i = 0; i < loop.Count; i++)
                        {
                            Point3d e = Polygons.ClosestOnSegment(loop[i], loop[(i + 1) % loop.Count], p);
                            if (e.DistanceTo(p) < best)
                            {
                                best = e.DistanceTo(p);
                                q = e;
                            }
                        }
                }
                mPlane.ClosestParameter(q, out u, out v);
                return q;
            }
            // Coarse grid, then shrinking refinement around the best sample.
            double bu = 0, bv = 0, bd = double.MaxValue, step = 1.0 / 16;
            for (int i = 0; i <= 16; i++)
                for (int j = 0; j <= 16; j++)
                {
                    double d = PointAt(i * step, j * step).DistanceTo(p);
                    if (d < bd)
                    {
                        bd = d;
                        bu = i * step;
                        bv = j * step;
                    }
                }
            for (int it = 0; it < 60; it++)
            {
                step *= 0.5;
                double cu = bu, cv = bv;
                for (int i = -1; i <= 1; i++)
                    for (int j = -1; j <= 1; j++)
                    {
                        double uu = Math.Max(0, Math.Min(1, cu + i * step)), vv = Math.Max(0, Math.Min(1, cv + j * step));
                        double d = PointAt(uu, vv).DistanceTo(p);
                        if (d < bd)
                        {
                            bd = d;
                            bu = uu;
                            bv = vv;
                        }
                    }
            }
            u = bu;
            v = bv;
            return PointAt(bu, bv);
        }

        internal IEnumerable<Point3d> AllPoints()
        {
            return IsRegion ? mLoops.SelectMany(l => l) : mCorners;
        }

        public override bool Transform(Transform xform)
        {
            if (IsRegion)
            {
                mPlane.Transform(xform);
                foreach (List<Point3d> loop in mLoops)
                    for (int i = 0; i < loop.Count; i++)
                        loop[i] = xform.Apply(loop[i]);
            }
            else
                for (int i = 0; i < 4; i++)
                    mCorners[i] = xform.Apply(mCorners[i]);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) { return new BoundingBox(AllPoints()); }

        public override GeometryBase Duplicate()
        {
            BrepFace f = new BrepFace();
            f.mPlane = mPlane;
            f.mLoops = mLoops.Select(l => new List<Point3d>(l)).ToList();
            f.mCorners = mCorners == null ? null : (Point3d[])mCorners.Clone();
            return f;
        }

        internal Mesh ToMesh()
        {
            Mesh m = new Mesh();
            if (!IsRegion)
            {
                foreach (Point3d c in mCorners)
                    m.Vertices.Add(c);
                m.Faces.AddFace(0, 1, 2, 3);
                return m;
            }
            List<Point3d> ring = Polygons.Bridge(mPlane, mLoops);
            foreach (Point3d p in ring)
                m.Vertices.Add(p);
            foreach (int[] tri in Polygons.EarClip(mPlane, ring))
                m.Faces.AddFace(tri[0], tri[1], tri[2]);
            return m;
        }
    }

    public class Brep : GeometryBase
    {
        private readonly BrepFaceList mFaces = new BrepFaceList();

        public BrepFaceList Faces { get { return mFaces; } }

        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance)
        {
            // The tolerance is ignored. Fixed limits inside the overload below decide flatness and
            // duplicate points, whereas Rhino uses the given tolerance.
            return CreatePlanarBreps(new[] { inputLoop });
        }

        /// <summary>
        /// Closed planar loops in one plane: the largest is the outer boundary, loops inside it are
        /// holes. Null when a loop is open or not planar.
        /// </summary>
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops)
        {
            List<Curve> loops = inputLoops.Where(c => c != null).ToList();
            if (loops.Count == 0)
                return null;
            List<List<Point3d>> polys = new List<List<Point3d>>();
            Plane plane = Plane.Unset;
            foreach (Curve c in loops)
            {
                Plane p;
                if (!c.IsClosed || !c.TryGetPlane(out p))
                    return null;
                List<Point3d> poly = c.SampleParameters().Select(c.PointAt).ToList();
                poly.RemoveAt(poly.Count - 1);
                poly = poly.Where((q, i) => i == 0 || q.DistanceTo(poly[i - 1]) > 1e-12).ToList();
                // Drop vertices that lie on the straight run between their neighbours.
                poly = poly.Where((q, i) => Vector3d.CrossProduct(q - poly[(i + poly.Count - 1) % poly.Count], poly[(i + 1) % poly.Count] - q).Length
                    > 1e-9 * (1 + (q - poly[(i + poly.Count - 1) % poly.Count]).Length * (poly[(i + 1) % poly.Count] - q).Length)).ToList();
                polys.Add(poly);
                if (!plane.IsValid)
                    plane = p;
            }
            polys = polys.OrderByDescending(pl => Math.Abs(Polygons.Area(plane, pl))).ToList();
            foreach (List<Point3d> pl in polys)
                foreach (Point3d q in pl)
                    if (Math.Abs(plane.DistanceTo(q)) > 1e-6 * (1 + plane.Origin.DistanceTo(q)))
                        return null;
            BrepFace f = new BrepFace();
            f.mPlane = plane;
            f.mLoops = polys;
            Brep b = new Brep();
            b.Faces.Add(f);
            return new[] { b };
        }

        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, double tolerance)
        {
            Plane p = new Plane(corner1, corner2, corner3);
            if (!p.IsValid)
                return null;
            BrepFace f = new BrepFace();
            f.mPlane = p;
            f.mLoops.Add(new List<Point3d> { corner1, corner2, corner3 });
            Brep b = new Brep();
            b.Faces.Add(f);
            return b;
        }

        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance)
        {
            if (!new Plane(corner1, corner2, corner4).IsValid && !new Plane(corner2, corner3, corner4).IsValid)
                return null;
            BrepFace f = new BrepFace();
            f.mCorners = new[] { corner1, corner2, corner3, corner4 };
            Brep b = new Brep();
            b.Faces.Add(f);
            return b;
        }

        public Brep DuplicateBrep()
        {
            return (Brep)Duplicate();
        }

        /// <summary>
        /// The boundary edges of the faces, one line a polygon side (four for a four-corner face).
        /// </summary>
        public Curve[] DuplicateEdgeCurves()
        {
            List<Curve> edges = new List<Curve>();
            for (int i = 0; i < mFaces.Count; i++)
            {
                BrepFace f = mFaces[i];
                IEnumerable<IList<Point3d>> loops = f.IsRegion ? f.mLoops.Cast<IList<Point3d>>() : new[] { (IList<Point3d>)f.mCorners };
                foreach (IList<Point3d> loop in loops)
                    for (int k = 0; k < loop.Count; k++)
                        edges.Add(new LineCurve(loop[k], loop[(k + 1) % loop.Count]));
            }
            return edges.ToArray();
        }

        /// <summary>
        /// The faces of all the breps in one brep.
        /// </summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            // No edges are matched or merged here. The faces of every non-null input brep are
            // copied into one brep, so inputs that do not touch still come back as one result.
            // Rhino joins only along shared edges and can return several breps.
            Brep b = new Brep();
            foreach (Brep part in brepsToJoin)
                if (part != null)
                    for (int i = 0; i < part.Faces.Count; i++)
                        b.Faces.Add((BrepFace)part.Faces[i].Duplicate());
            return b.Faces.Count == 0 ? null : new[] { b };
        }

        /// <summary>
        /// maximumDistance 0 means no limit; normal is the face normal at the closest point.
        /// </summary>
        public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
        {
            closestPoint = Point3d.Unset;
            ci = new ComponentIndex();
            s = t = RhinoMath.UnsetValue;
            normal = Vector3d.Unset;
            double best = double.MaxValue;
            for (int i = 0; i < mFaces.Count; i++)
            {
                double u, v;
                Point3d q = mFaces[i].ClosestPoint(testPoint, out u, out v);
                double d = q.DistanceTo(testPoint);
                if (d < best)
                {
                    best = d;
                    closestPoint = q;
                    s = u;
                    t = v;
                    normal = mFaces[i].NormalAt(u, v);
                    ci = new ComponentIndex { Index = i };
                }
            }
            return mFaces.Count > 0 && (maximumDistance <= 0 || best <= maximumDistance);
        }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < mFaces.Count; i++)
                mFaces[i].Transform(xform);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            BoundingBox bb = BoundingBox.Empty;
            for (int i = 0; i < mFaces.Count; i++)
                bb.Union(mFaces[i].GetBoundingBox(accurate));
            return bb;
        }

        public override GeometryBase Duplicate()
        {
            Brep b = new Brep();
            for (int i = 0; i < mFaces.Count; i++)
                b.Faces.Add((BrepFace)mFaces[i].Duplicate());
            return b;
        }
    }

    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) : this(a, b, c, c)
        {
        }

        public MeshFace(int a, int b, int c, int d) : this()
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }

        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsTriangle { get { return C == D; } }
    }

    public class Mesh : GeometryBase
    {
        private readonly MeshVertexList mVertices = new MeshVertexList();
        private readonly MeshFaceList mFaces = new MeshFaceList();
        private readonly MeshVertexColorList mColors = new MeshVertexColorList();

        public MeshVertexList Vertices { get { return mVertices; } }
        public MeshFaceList Faces { get { return mFaces; } }
        public MeshVertexColorList VertexColors { get { return mColors; } }

        /// <summary>
        /// One mesh a face: planar regions are triangulated (holes included), four-corner faces
        /// give one quad. Null when the brep has no faces.
        /// </summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            // The meshing parameters are ignored. Each face becomes one quad, or the fewest
            // triangles its polygon needs, while Rhino's density follows the parameters.
            if (brep == null || brep.Faces.Count == 0)
                return null;
            List<Mesh> meshes = new List<Mesh>();
            for (int i = 0; i < brep.Faces.Count; i++)
                meshes.Add(brep.Faces[i].ToMesh());
            return meshes.ToArray();
        }

        public void Append(Mesh other)
        {
            int offset = mVertices.Count;
            for (int i = 0; i < other.Vertices.Count; i++)
                mVertices.Add((Point3d)other.Vertices[i]);
            for (int i = 0; i < other.Faces.Count; i++)
            {
                MeshFace f = other.Faces.GetFace(i);
                mFaces.AddFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset);
            }
            for (int i = 0; i < other.VertexColors.Count; i++)
                mColors.Add(other.VertexColors[i]);
        }

        public Mesh DuplicateMesh()
        {
            return (Mesh)Duplicate();
        }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < mVertices.Count; i++)
            {
                Point3d p = xform.Apply((Point3d)mVertices[i]);
                mVertices[i] = new Point3f((float)p.X, (float)p.Y, (float)p.Z);
            }
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            BoundingBox bb = BoundingBox.Empty;
            for (int i = 0; i < mVertices.Count; i++)
                bb.Union(mVertices[i]);
            return bb;
        }

        public override GeometryBase Duplicate()
        {
            Mesh m = new Mesh();
            m.Append(this);
            return m;
        }
    }

    // Polygon helpers for planar faces: area, containment, hole bridging and ear clipping.
    internal static class Polygons
    {
        private static List<double[]> Flat(Plane plane, List<Point3d> loop)
        {
            return loop.Select(p =>
            {
                double s, t;
                plane.ClosestParameter(p, out s, out t);
                return new[] { s, t };
            }).ToList();
        }

        internal static double Area(Plane plane, List<Point3d> loop)
        {
            List<double[]> f = Flat(plane, loop);
            double a = 0;
            for (int i = 0; i < f.Count; i++)
            {
                double[] p = f[i], q = f[(i + 1) % f.Count];
                a += p[0] * q[1] - q[0] * p[1];
            }
            return 0.5 * a;
        }

        private static bool InLoop(List<double[]> f, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = f.Count - 1; i < f.Count; j = i++)
                if ((f[i][1] > y) != (f[j][1] > y) && x < (f[j][0] - f[i][0]) * (y - f[i][1]) / (f[j][1] - f[i][1]) + f[i][0])
                    inside = !inside;
            return inside;
        }

        internal static bool Inside(Plane plane, List<List<Point3d>> loops, Point3d p)
        {
            double s, t;
            plane.ClosestParameter(p, out s, out t);
            if (!InLoop(Flat(plane, loops[0]), s, t))
                return false;
            for (int i = 1; i < loops.Count; i++)
                if (InLoop(Flat(plane, loops[i]), s, t))
                    return false;
            return true;
        }

        internal static Point3d ClosestOnSegment(Point3d a, Point3d b, Point3d p)
        {
            Vector3d d = b - a;
            double len2 = d * d;
            double f = len2 > 0 ? Math.Max(0, Math.Min(1, ((p - a) * d) / len2)) : 0;
            return a + d * f;
        }

        /// <summary>
        /// Joins each hole to the outer loop by a cut, giving one ring that runs counter-clockwise
        /// around the region.
        /// </summary>
        internal static List<Point3d> Bridge(Plane plane, List<List<Point3d>> loops)
        {
            List<Point3d> ring = new List<Point3d>(loops[0]);
            if (Area(plane, ring) < 0)
                ring.Reverse();
            foreach (List<Point3d> h in loops.Skip(1))
            {
                List<Point3d> hole = new List<Point3d>(h);
                if (Area(plane, hole) > 0)
                    hole.Reverse();
                int bi = 0, bj = 0;
                double best = double.MaxValue;
                for (int i = 0; i < ring.Count; i++)
                    for (int j = 0; j < hole.Count; j++)
                    {
                        double d = ring[i].DistanceTo(hole[j]);
                        if (d < best)
                        {
                            best = d;
                            bi = i;
                            bj = j;
                        }
                    }
                List<Point3d> ins = new List<Point3d>();
                for (int k = 0; k <= hole.Count; k++)
                    ins.Add(hole[(bj + k) % hole.Count]);
                ins.Add(ring[bi]);
                ring.InsertRange(bi + 1, ins);
            }
            return ring;
        }

        internal static List<int[]> EarClip(Plane plane, List<Point3d> ring)
        {
            List<double[]> f = Flat(plane, ring);
            List<int> idx = Enumerable.Range(0, ring.Count).ToList();
            List<int[]> tris = new List<int[]>();
            Func<double[], double[], double[], double> cross = (a, b, c) => (b[0] - a[0]) * (c[1] - a[1]) - (b[1] - a[1]) * (c[0] - a[0]);
            int guard = 0;
            while (idx.Count > 3 && guard++ < 10 * ring.Count * ring.Count)
            {
                bool clipped = false;
                for (int i = 0; i < idx.Count && !clipped; i++)
                {
                    int ia = idx[(i + idx.Count - 1) % idx.Count], ib = idx[i], ic = idx[(i + 1) % idx.Count];
                    double[] a = f[ia], b = f[ib], c = f[ic];
                    if (cross(a, b, c) <= 1e-14)
                        continue;
                    bool empty = true;
                    foreach (int k in idx)
                    {
                        if (k == ia || k == ib || k == ic || (f[k][0] == a[0] && f[k][1] == a[1]) || (f[k][0] == b[0] && f[k][1] == b[1]) || (f[k][0] == c[0] && f[k][1] == c[1]))
                            continue;
                        if (cross(a, b, f[k]) >= 0 && cross(b, c, f[k]) >= 0 && cross(c, a, f[k]) >= 0)
                        {
                            empty = false;
                            break;
                        }
                    }
                    if (!empty)
                        continue;
                    tris.Add(new[] { ia, ib, ic });
                    idx.RemoveAt(i);
                    clipped = true;
                }
                if (!clipped)
                    break;
            }
            if (idx.Count == 3)
                tris.Add(new[] { idx[0], idx[1], idx[2] });
            return tris;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : List<BrepFace>
    {
    }

    public class MeshVertexList : List<Point3f>
    {
        public int Add(Point3d vertex)
        {
            base.Add(new Point3f((float)vertex.X, (float)vertex.Y, (float)vertex.Z));
            return Count - 1;
        }
    }

    public class MeshFaceList : List<MeshFace>
    {
        public MeshFace GetFace(int index)
        {
            return this[index];
        }

        public int AddFace(int a, int b, int c)
        {
            Add(new MeshFace(a, b, c));
            return Count - 1;
        }

        public int AddFace(int a, int b, int c, int d)
        {
            Add(new MeshFace(a, b, c, d));
            return Count - 1;
        }
    }

    public class MeshVertexColorList : List<Color>
    {
        public new int Add(Color color)
        {
            base.Add(color);
            return Count - 1;
        }
    }
}
