// Stand-in for the host CAD program's API (RhinoCommon, Rhino.Geometry): points, vectors,
// planes and transforms, with real arithmetic. Only the members the plug-in calls.
using System;
using System.Collections.Generic;

namespace Rhino
{
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321E+308;
        public const double ZeroTolerance = 2.3283064365386963E-10;

        public static bool IsValidDouble(double x)
        {
            return x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
        }
    }
}

namespace Rhino.Geometry
{
    public struct Point3d : IEquatable<Point3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3d(double x, double y, double z) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }
        public static Point3d Unset { get { return new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue); } }
        public bool IsValid { get { return RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z); } }

        public double DistanceTo(Point3d other)
        {
            return (this - other).Length;
        }

        public void Transform(Transform xform)
        {
            this = xform.Apply(this);
        }

        public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Point3d operator +(Point3d a, Vector3d v) { return new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z); }
        public static Point3d operator +(Point3d a, Point3d b) { return new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Point3d operator -(Point3d a, Vector3d v) { return new Point3d(a.X - v.X, a.Y - v.Y, a.Z - v.Z); }
        public static Point3d operator *(Point3d a, double f) { return new Point3d(a.X * f, a.Y * f, a.Z * f); }
        public static Point3d operator *(double f, Point3d a) { return new Point3d(a.X * f, a.Y * f, a.Z * f); }
        public static Point3d operator /(Point3d a, double f) { return new Point3d(a.X / f, a.Y / f, a.Z / f); }
        public static bool operator ==(Point3d a, Point3d b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Point3d a, Point3d b) { return !(a == b); }
        public static implicit operator Point3d(Point3f p) { return new Point3d(p.X, p.Y, p.Z); }
        public static explicit operator Vector3d(Point3d p) { return new Vector3d(p.X, p.Y, p.Z); }

        public bool Equals(Point3d other) { return this == other; }
        public override bool Equals(object obj) { return obj is Point3d && this == (Point3d)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }
    }

    public struct Point3f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public Point3f(float x, float y, float z) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return ((Point3d)this).ToString();
        }
    }

    public struct Vector3d : IEquatable<Vector3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3d(double x, double y, double z) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3d Unset { get { return new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue); } }
        public static Vector3d Zero { get { return new Vector3d(0, 0, 0); } }
        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }
        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }

        public bool IsValid { get { return RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z); } }
        public bool IsZero { get { return X == 0 && Y == 0 && Z == 0; } }
        public double Length { get { return IsValid ? Math.Sqrt(X * X + Y * Y + Z * Z) : 0; } }

        public bool IsTiny()
        {
            return IsTiny(RhinoMath.ZeroTolerance);
        }

        public bool IsTiny(double tolerance)
        {
            return IsValid && Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;
        }

        public bool Unitize()
        {
            double len = Length;
            if (!IsValid || len <= RhinoMath.ZeroTolerance)
                return false;
            X /= len;
            Y /= len;
            Z /= len;
            return true;
        }

        public bool PerpendicularTo(Vector3d other)
        {
            // A vector at right angles to other, as the host builds plane axes from a normal.
            if (Math.Abs(other.X) <= Math.Abs(other.Y) && Math.Abs(other.X) <= Math.Abs(other.Z))
                this = new Vector3d(0, -other.Z, other.Y);
            else if (Math.Abs(other.Y) <= Math.Abs(other.Z))
                this = new Vector3d(-other.Z, 0, other.X);
            else
                this = new Vector3d(-other.Y, other.X, 0);
            return !IsZero;
        }

        public void Transform(Transform xform)
        {
            this = xform.Apply(this);
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static double Multiply(Vector3d a, Vector3d b) { return a * b; }

        public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3d operator -(Vector3d a) { return new Vector3d(-a.X, -a.Y, -a.Z); }
        public static Vector3d operator *(Vector3d a, double f) { return new Vector3d(a.X * f, a.Y * f, a.Z * f); }
        public static Vector3d operator *(double f, Vector3d a) { return new Vector3d(a.X * f, a.Y * f, a.Z * f); }
        public static Vector3d operator /(Vector3d a, double f) { return new Vector3d(a.X / f, a.Y / f, a.Z / f); }
        public static double operator *(Vector3d a, Vector3d b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static bool operator ==(Vector3d a, Vector3d b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3d a, Vector3d b) { return !(a == b); }

        public bool Equals(Vector3d other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3d && this == (Vector3d)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }
    }

    public struct Interval
    {
        public double T0 { get; set; }
        public double T1 { get; set; }

        public Interval(double t0, double t1) : this()
        {
            T0 = t0;
            T1 = t1;
        }

        public double Min { get { return Math.Min(T0, T1); } }
        public double Max { get { return Math.Max(T0, T1); } }
        public double Mid { get { return 0.5 * (T0 + T1); } }
        public double Length { get { return T1 - T0; } }

        public double ParameterAt(double normalized)
        {
            return T0 + normalized * (T1 - T0);
        }
    }

    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        public BoundingBox(Point3d min, Point3d max) : this()
        {
            Min = min;
            Max = max;
        }

        public BoundingBox(IEnumerable<Point3d> points) : this()
        {
            this = Empty;
            foreach (Point3d p in points)
                Union(p);
        }

        public static BoundingBox Empty { get { return new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0)); } }
        public bool IsValid { get { return Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z; } }

        public void Union(Point3d p)
        {
            if (!IsValid)
            {
                Min = p;
                Max = p;
                return;
            }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }

        public void Union(BoundingBox other)
        {
            if (!other.IsValid)
                return;
            Union(other.Min);
            Union(other.Max);
        }
    }

    public struct Line
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public Line(Point3d from, Point3d to) : this()
        {
            From = from;
            To = to;
        }

        public double Length { get { return From.DistanceTo(To); } }
        public Vector3d Direction { get { return To - From; } }

        public Point3d PointAt(double t)
        {
            return From + (To - From) * t;
        }
    }

    public enum PlaneFitResult
    {
        Failure = -1,
        Success = 0,
        Inconclusive = 1
    }

    public struct Plane
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection) : this()
        {
            Vector3d x = xDirection;
            x.Unitize();
            Vector3d z = Vector3d.CrossProduct(x, yDirection);
            z.Unitize();
            Origin = origin;
            XAxis = x;
            ZAxis = z;
            YAxis = Vector3d.CrossProduct(z, x);
        }

        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin)
        {
        }

        public Plane(Point3d origin, Vector3d normal) : this()
        {
            Vector3d z = normal;
            z.Unitize();
            Vector3d x = new Vector3d();
            x.PerpendicularTo(z);
            x.Unitize();
            Origin = origin;
            ZAxis = z;
            XAxis = x;
            YAxis = Vector3d.CrossProduct(z, x);
        }

        public static Plane WorldXY { get { return new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis); } }
        public static Plane Unset
        {
            get
            {
                Plane p = new Plane();
                p.Origin = Point3d.Unset;
                p.XAxis = Vector3d.Unset;
                p.YAxis = Vector3d.Unset;
                p.ZAxis = Vector3d.Unset;
                return p;
            }
        }

        public bool IsValid
        {
            get
            {
                return Origin.IsValid && XAxis.IsValid && YAxis.IsValid && ZAxis.IsValid
                    && Math.Abs(ZAxis.Length - 1) < 1e-9 && Math.Abs(XAxis * YAxis) < 1e-9;
            }
        }

        public Point3d PointAt(double u, double v)
        {
            return Origin + XAxis * u + YAxis * v;
        }

        public Point3d PointAt(double u, double v, double w)
        {
            return Origin + XAxis * u + YAxis * v + ZAxis * w;
        }

        public double DistanceTo(Point3d testPoint)
        {
            return (testPoint - Origin) * ZAxis;
        }

        public Point3d ClosestPoint(Point3d testPoint)
        {
            return testPoint - ZAxis * DistanceTo(testPoint);
        }

        public bool ClosestParameter(Point3d testPoint, out double s, out double t)
        {
            Vector3d d = testPoint - Origin;
            s = d * XAxis;
            t = d * YAxis;
            return true;
        }

        public bool Transform(Transform xform)
        {
            Point3d o = xform.Apply(Origin);
            Point3d px = xform.Apply(Origin + XAxis);
            Point3d py = xform.Apply(Origin + YAxis);
            this = new Plane(o, px - o, py - o);
            return IsValid;
        }

        public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
        {
            double maxDeviation;
            return FitPlaneToPoints(points, out plane, out maxDeviation);
        }

        public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane, out double maximumDeviation)
        {
            List<Point3d> pts = new List<Point3d>(points);
            plane = Unset;
            maximumDeviation = 0;
            if (pts.Count < 3)
                return PlaneFitResult.Failure;
            double cx = 0, cy = 0, cz = 0;
            foreach (Point3d p in pts)
            {
                cx += p.X;
                cy += p.Y;
                cz += p.Z;
            }
            Point3d c = new Point3d(cx / pts.Count, cy / pts.Count, cz / pts.Count);
            double[,] m = new double[3, 3];
            foreach (Point3d p in pts)
            {
                double[] d = { p.X - c.X, p.Y - c.Y, p.Z - c.Z };
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++)
                        m[i, j] += d[i] * d[j];
            }
            double[,] vecs;
            double[] vals = SymmetricEigen(m, out vecs);
            int[] order = { 0, 1, 2 };
            Array.Sort((double[])vals.Clone(), order);
            Vector3d x = new Vector3d(vecs[0, order[2]], vecs[1, order[2]], vecs[2, order[2]]);
            Vector3d y = new Vector3d(vecs[0, order[1]], vecs[1, order[1]], vecs[2, order[1]]);
            plane = new Plane(c, x, y);
            foreach (Point3d p in pts)
                maximumDeviation = Math.Max(maximumDeviation, Math.Abs(plane.DistanceTo(p)));
            return vals[order[1]] <= RhinoMath.ZeroTolerance * Math.Max(1, vals[order[2]]) ? PlaneFitResult.Inconclusive : PlaneFitResult.Success;
        }

        // Jacobi rotations on a symmetric 3x3 matrix; columns of vectors are the eigenvectors.
        private static double[] SymmetricEigen(double[,] a, out double[,] v)
        {
            v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            for (int sweep = 0; sweep < 50; sweep++)
            {
                double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
                if (off < 1e-30)
                    break;
                for (int p = 0; p < 2; p++)
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (Math.Abs(a[p, q]) < 1e-300)
                            continue;
                        double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                        double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                        double cs = 1 / Math.Sqrt(t * t + 1), sn = t * cs;
                        for (int k = 0; k < 3; k++)
                        {
                            double akp = a[k, p], akq = a[k, q];
                            a[k, p] = cs * akp - sn * akq;
                            a[k, q] = sn * akp + cs * akq;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double apk = a[p, k], aqk = a[q, k];
                            a[p, k] = cs * apk - sn * aqk;
                            a[q, k] = sn * apk + cs * aqk;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double vkp = v[k, p], vkq = v[k, q];
                            v[k, p] = cs * vkp - sn * vkq;
                            v[k, q] = sn * vkp + cs * vkq;
                        }
                    }
            }
            return new double[] { a[0, 0], a[1, 1], a[2, 2] };
        }

        public override string ToString()
        {
            return "Origin=" + Origin + " XAxis=" + XAxis + " YAxis=" + YAxis + " ZAxis=" + ZAxis;
        }
    }

    /// <summary>
    /// A 4x4 affine or projective transformation acting on column vectors.
    /// </summary>
    public struct Transform
    {
        /// <summary>
        /// The sixteen values live in one lazily created array, so once it exists a copy of this
        /// struct shares it, and setting an element through one copy shows in the other.
        /// RhinoCommon's Transform holds its values as fields, so its copies are independent.
        /// </summary>
        private double[] mM;

        private double[] M
        {
            get
            {
                if (mM == null)
                    mM = new double[16];
                return mM;
            }
        }

        public double this[int row, int column]
        {
            get { return M[row * 4 + column]; }
            set { M[row * 4 + column] = value; }
        }

        public static Transform Identity
        {
            get
            {
                Transform t = new Transform();
                t[0, 0] = t[1, 1] = t[2, 2] = t[3, 3] = 1;
                return t;
            }
        }

        public static Transform Translation(Vector3d motion)
        {
            Transform t = Identity;
            t[0, 3] = motion.X;
            t[1, 3] = motion.Y;
            t[2, 3] = motion.Z;
            return t;
        }

        public static Transform Scale(Point3d anchor, double scaleFactor)
        {
            Transform t = Identity;
            t[0, 0] = t[1, 1] = t[2, 2] = scaleFactor;
            t[0, 3] = anchor.X * (1 - scaleFactor);
            t[1, 3] = anchor.Y * (1 - scaleFactor);
            t[2, 3] = anchor.Z * (1 - scaleFactor);
            return t;
        }

        /// <summary>
        /// Maps coordinates given in plane0 to the coordinates of the same point in plane1.
        /// </summary>
        public static Transform ChangeBasis(Plane plane0, Plane plane1)
        {
            Transform toWorld = Identity;
            Vector3d[] a0 = { plane0.XAxis, plane0.YAxis, plane0.ZAxis };
            double[] o0 = { plane0.Origin.X, plane0.Origin.Y, plane0.Origin.Z };
            for (int c = 0; c < 3; c++)
            {
                toWorld[0, c] = a0[c].X;
                toWorld[1, c] = a0[c].Y;
                toWorld[2, c] = a0[c].Z;
                toWorld[c, 3] = o0[c];
            }
            Transform fromWorld = Identity;
            Vector3d[] a1 = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
            Vector3d o1 = (Vector3d)plane1.Origin;
            for (int r = 0; r < 3; r++)
            {
                fromWorld[r, 0] = a1[r].X;
                fromWorld[r, 1] = a1[r].Y;
                fromWorld[r, 2] = a1[r].Z;
                fromWorld[r, 3] = -(a1[r] * o1);
            }
            return fromWorld * toWorld;
        }

        public static Transform PlanarProjection(Plane plane)
        {
            Transform t = Identity;
            Vector3d n = plane.ZAxis;
            double[] nv = { n.X, n.Y, n.Z };
            double d = (Vector3d)plane.Origin * n;
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                    t[r, c] = (r == c ? 1 : 0) - nv[r] * nv[c];
                t[r, 3] = d * nv[r];
            }
            return t;
        }

        public static Transform operator *(Transform a, Transform b)
        {
            Transform t = new Transform();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++)
                        s += a[r, k] * b[k, c];
                    t[r, c] = s;
                }
            return t;
        }

        internal Point3d Apply(Point3d p)
        {
            double x = this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3];
            double y = this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3];
            double z = this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3];
            double w = this[3, 0] * p.X + this[3, 1] * p.Y + this[3, 2] * p.Z + this[3, 3];
            if (w != 0 && w != 1)
                return new Point3d(x / w, y / w, z / w);
            return new Point3d(x, y, z);
        }

        internal Vector3d Apply(Vector3d v)
        {
            return new Vector3d(this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
                this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
                this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);
        }
    }

    public struct ComponentIndex
    {
        public int Index { get; set; }
    }

    public class MeshingParameters
    {
        /// <summary>
        /// Both presets here are the same empty object with no settings, while Rhino's Coarse and
        /// Default carry different meshing densities.
        /// </summary>
        public static MeshingParameters Coarse { get { return new MeshingParameters(); } }
        public static MeshingParameters Default { get { return new MeshingParameters(); } }
    }

    public abstract class SpaceMorph
    {
        public abstract Point3d MorphPoint(Point3d point);
    }

    public abstract class GeometryBase
    {
        public abstract bool Transform(Transform xform);
        public abstract BoundingBox GetBoundingBox(bool accurate);
        public abstract GeometryBase Duplicate();

        public BoundingBox GetBoundingBox(Transform xform)
        {
            GeometryBase copy = Duplicate();
            copy.Transform(xform);
            return copy.GetBoundingBox(true);
        }
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location)
        {
            Location = location;
        }

        public Point3d Location { get; set; }

        public override bool Transform(Transform xform)
        {
            Location = xform.Apply(Location);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) { return new BoundingBox(Location, Location); }
        public override GeometryBase Duplicate() { return new Point(Location); }
    }
}
