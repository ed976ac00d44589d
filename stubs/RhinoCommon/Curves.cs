// Stand-in for the host CAD program's API (RhinoCommon, Rhino.Geometry curves): lines, arcs,
// polylines and joined curves, evaluated for real. Only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class Polyline : List<Point3d>
    {
        public Polyline()
        {
        }

        public Polyline(IEnumerable<Point3d> points) : base(points)
        {
        }
    }

    public struct Arc
    {
        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public double Angle { get; set; }

        /// <summary>
        /// The arc from startPoint through pointOnInterior to endPoint.
        /// </summary>
        public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint) : this()
        {
            Vector3d a = startPoint - endPoint, b = pointOnInterior - endPoint;
            Vector3d axb = Vector3d.CrossProduct(a, b);
            double d = 2 * (axb * axb);
            if (d <= RhinoMath.ZeroTolerance)
            {
                Plane = Plane.Unset;
                return;
            }
            Vector3d c = Vector3d.CrossProduct((a * a) * b - (b * b) * a, axb) / d;
            Point3d centre = endPoint + c;
            Vector3d x = startPoint - centre;
            Vector3d y = Vector3d.CrossProduct(axb, x) * -1;
            Plane = new Plane(centre, x, y);
            Radius = x.Length;
            Angle = AngleOf(endPoint);
            if (AngleOf(pointOnInterior) > Angle)
            {
                Plane = new Plane(centre, x, y * -1);
                Angle = AngleOf(endPoint);
            }
        }

        private double AngleOf(Point3d p)
        {
            double s, t;
            Plane.ClosestParameter(p, out s, out t);
            double ang = Math.Atan2(t, s);
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }

        public bool IsValid { get { return Plane.IsValid && Radius > 0 && Angle > 0; } }
    }

    public struct Circle
    {
        public Plane Plane { get; set; }
        public double Radius { get; set; }

        public Circle(Plane plane, double radius) : this()
        {
            Plane = plane;
            Radius = radius;
        }
    }

    public abstract class Curve : GeometryBase
    {
        public abstract Interval Domain { get; }
        public abstract Point3d PointAt(double t);

        // Points that trace the curve closely enough for bounds, lengths and searches.
        internal virtual IEnumerable<double> SampleParameters()
        {
            Interval d = Domain;
            for (int i = 0; i <= 64; i++)
                yield return d.ParameterAt(i / 64.0);
        }

        public Point3d PointAtStart { get { return PointAt(Domain.T0); } }
        public Point3d PointAtEnd { get { return PointAt(Domain.T1); } }
        public Vector3d TangentAtStart { get { return TangentAt(Domain.T0); } }
        public Vector3d TangentAtEnd { get { return TangentAt(Domain.T1); } }
        public bool IsClosed { get { return PointAtStart.DistanceTo(PointAtEnd) <= 1e-10 * (1 + GetLength()); } }

        /// <summary>
        /// The tangent is a finite difference over a millionth of the domain, one-sided at the
        /// ends, where RhinoCommon evaluates the curve's derivative exactly.
        /// </summary>
        public virtual Vector3d TangentAt(double t)
        {
            Interval d = Domain;
            double h = 1e-6 * Math.Max(d.Length, 1e-9);
            double t0 = Math.Max(d.Min, t - h), t1 = Math.Min(d.Max, t + h);
            Vector3d v = PointAt(t1) - PointAt(t0);
            v.Unitize();
            return v;
        }

        /// <summary>
        /// Length is the sum of chords between sample points, so on an arc or other bent span it
        /// comes out slightly short; RhinoCommon integrates the true length.
        /// </summary>
        public virtual double GetLength()
        {
            double len = 0;
            Point3d prev = Point3d.Unset;
            foreach (double t in SampleParameters())
            {
                Point3d p = PointAt(t);
                if (prev.IsValid)
                    len += prev.DistanceTo(p);
                prev = p;
            }
            return len;
        }

        /// <summary>
        /// Only the spans either side of the nearest sample are refined, so where the curve passes
        /// closer to the test point between two samples away from that one, the search can settle
        /// on a point that is not the closest; RhinoCommon returns the closest point of the whole
        /// curve.
        /// </summary>
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            List<double> ts = SampleParameters().ToList();
            int best = 0;
            double bestD = double.MaxValue;
            for (int i = 0; i < ts.Count; i++)
            {
                double dd = PointAt(ts[i]).DistanceTo(testPoint);
                if (dd < bestD)
                {
                    bestD = dd;
                    best = i;
                }
            }
            // Golden-section search on the spans either side of the nearest sample.
            double lo = ts[Math.Max(0, best - 1)], hi = ts[Math.Min(ts.Count - 1, best + 1)];
            double g = (Math.Sqrt(5) - 1) / 2;
            for (int i = 0; i < 100 && hi - lo > 1e-14 * (1 + Math.Abs(hi)); i++)
            {
                double a = hi - g * (hi - lo), b = lo + g * (hi - lo);
                if (PointAt(a).DistanceTo(testPoint) < PointAt(b).DistanceTo(testPoint))
                    hi = b;
                else
                    lo = a;
            }
            t = 0.5 * (lo + hi);
            if (PointAt(ts[best]).DistanceTo(testPoint) < PointAt(t).DistanceTo(testPoint))
                t = ts[best];
            return true;
        }

        /// <summary>
        /// False when the curve is farther from testPoint than maximumDistance (0 = no limit).
        /// </summary>
        public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
        {
            ClosestPoint(testPoint, out t);
            if (maximumDistance > 0 && PointAt(t).DistanceTo(testPoint) > maximumDistance)
            {
                t = RhinoMath.UnsetValue;
                return false;
            }
            return true;
        }

        public virtual bool IsLinear()
        {
            return IsLinear(RhinoMath.ZeroTolerance);
        }

        public bool IsLinear(double tolerance)
        {
            Line ln = new Line(PointAtStart, PointAtEnd);
            if (ln.Length <= tolerance)
                return false;
            Vector3d dir = ln.Direction;
            dir.Unitize();
            foreach (double t in SampleParameters())
            {
                Vector3d v = PointAt(t) - ln.From;
                if ((v - dir * (v * dir)).Length > Math.Max(tolerance, 1e-9 * ln.Length))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// In this stub only an ArcCurve, or a NurbsCurve wrapped around one, can report an arc;
        /// RhinoCommon tests the shape of any curve, so an arc-shaped curve of another type can
        /// also report true.
        /// </summary>
        public virtual bool IsArc()
        {
            return false;
        }

        public bool IsInPlane(Plane testPlane, double tolerance)
        {
            foreach (double t in SampleParameters())
                if (Math.Abs(testPlane.DistanceTo(PointAt(t))) > tolerance)
                    return false;
            return true;
        }

        public bool TryGetPlane(out Plane plane)
        {
            List<Point3d> pts = SampleParameters().Select(PointAt).ToList();
            double dev;
            if (Plane.FitPlaneToPoints(pts, out plane, out dev) == PlaneFitResult.Failure
                || dev > 1e-9 * (1 + GetLength()))
            {
                plane = Plane.Unset;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The accurate flag is ignored and the box only encloses the sample points, so it can be
        /// smaller than the curve, for instance missing the bulge of an arc between samples;
        /// RhinoCommon's box encloses the whole curve.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            return new BoundingBox(SampleParameters().Select(PointAt));
        }

        public virtual NurbsCurve ToNurbsCurve()
        {
            return new NurbsCurve(DuplicateCurve());
        }

        public Curve DuplicateCurve()
        {
            return (Curve)Duplicate();
        }

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            List<Curve> open = inputCurves.Where(c => c != null).ToList();
            List<Curve> result = new List<Curve>();
            while (open.Count > 0)
            {
                PolyCurve chain = new PolyCurve();
                chain.Append(open[0], false);
                open.RemoveAt(0);
                bool grown = true;
                while (grown && !chain.IsClosed)
                {
                    grown = false;
                    for (int i = 0; i < open.Count; i++)
                    {
                        Curve c = open[i];
                        if (chain.PointAtEnd.DistanceTo(c.PointAtStart) <= joinTolerance)
                            chain.Append(c, false);
                        else if (chain.PointAtEnd.DistanceTo(c.PointAtEnd) <= joinTolerance)
                            chain.Append(c, true);
                        else if (chain.PointAtStart.DistanceTo(c.PointAtEnd) <= joinTolerance)
                            chain.Prepend(c, false);
                        else if (chain.PointAtStart.DistanceTo(c.PointAtStart) <= joinTolerance)
                            chain.Prepend(c, true);
                        else
                            continue;
                        open.RemoveAt(i);
                        grown = true;
                        break;
                    }
                }
                result.Add(chain.SegmentCount == 1 && !chain.IsReversed(0) ? chain.SegmentCurve(0) : chain);
            }
            return result.ToArray();
        }
    }

    public class LineCurve : Curve
    {
        public LineCurve(Point3d from, Point3d to)
        {
            Line = new Line(from, to);
        }

        public LineCurve(Line line) : this(line.From, line.To)
        {
        }

        public Line Line { get; private set; }
        public override Interval Domain { get { return new Interval(0, Line.Length); } }

        public override Point3d PointAt(double t)
        {
            double len = Line.Length;
            return len > 0 ? Line.PointAt(t / len) : Line.From;
        }

        public override Vector3d TangentAt(double t)
        {
            Vector3d v = Line.Direction;
            v.Unitize();
            return v;
        }

        internal override IEnumerable<double> SampleParameters()
        {
            return new[] { 0.0, 0.5 * Line.Length, Line.Length };
        }

        public override double GetLength() { return Line.Length; }
        public override bool IsLinear() { return Line.Length > 0; }

        public override bool Transform(Transform xform)
        {
            Line = new Line(xform.Apply(Line.From), xform.Apply(Line.To));
            return true;
        }

        public override GeometryBase Duplicate() { return new LineCurve(Line.From, Line.To); }
    }

    public class PolylineCurve : Curve
    {
        private readonly List<Point3d> mPoints;

        public PolylineCurve(IEnumerable<Point3d> points)
        {
            mPoints = new List<Point3d>(points);
        }

        public override Interval Domain { get { return new Interval(0, Math.Max(0, mPoints.Count - 1)); } }

        public override Point3d PointAt(double t)
        {
            if (mPoints.Count == 1)
                return mPoints[0];
            int i = (int)Math.Floor(t);
            i = Math.Max(0, Math.Min(mPoints.Count - 2, i));
            double f = t - i;
            return mPoints[i] + (mPoints[i + 1] - mPoints[i]) * f;
        }

        internal override IEnumerable<double> SampleParameters()
        {
            for (int i = 0; i < mPoints.Count - 1; i++)
            {
                yield return i;
                yield return i + 0.5;
            }
            yield return Math.Max(0, mPoints.Count - 1);
        }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < mPoints.Count; i++)
                mPoints[i] = xform.Apply(mPoints[i]);
            return true;
        }

        public override GeometryBase Duplicate() { return new PolylineCurve(mPoints); }
    }

    public class ArcCurve : Curve
    {
        public ArcCurve(Arc arc)
        {
            Arc = arc;
        }

        public ArcCurve(Circle circle)
        {
            Arc a = new Arc();
            a.Plane = circle.Plane;
            a.Radius = circle.Radius;
            a.Angle = 2 * Math.PI;
            Arc = a;
        }

        public Arc Arc { get; private set; }
        public double Radius { get { return Arc.Radius; } }
        public override Interval Domain { get { return new Interval(0, Arc.Angle); } }

        public override Point3d PointAt(double t)
        {
            Plane p = Arc.Plane;
            return p.Origin + p.XAxis * (Arc.Radius * Math.Cos(t)) + p.YAxis * (Arc.Radius * Math.Sin(t));
        }

        public override Vector3d TangentAt(double t)
        {
            Plane p = Arc.Plane;
            Vector3d v = p.XAxis * -Math.Sin(t) + p.YAxis * Math.Cos(t);
            v.Unitize();
            return v;
        }

        public override double GetLength() { return Arc.Radius * Arc.Angle; }
        public override bool IsArc() { return Arc.IsValid; }

        public override bool Transform(Transform xform)
        {
            Plane p = Arc.Plane;
            Point3d o = xform.Apply(p.Origin);
            Point3d px = xform.Apply(p.Origin + p.XAxis * Arc.Radius);
            Point3d py = xform.Apply(p.Origin + p.YAxis * Arc.Radius);
            Arc a = Arc;
            a.Plane = new Plane(o, px - o, py - o);
            a.Radius = px.DistanceTo(o);
            Arc = a;
            return true;
        }

        public override GeometryBase Duplicate() { return new ArcCurve(Arc); }
    }

    /// <summary>
    /// The host's general curve form; here it keeps the exact shape of the curve it came from.
    /// </summary>
    public class NurbsCurve : Curve
    {
        private readonly Curve mShape;

        internal NurbsCurve(Curve shape)
        {
            mShape = shape;
        }

        public override Interval Domain { get { return mShape.Domain; } }
        public override Point3d PointAt(double t) { return mShape.PointAt(t); }
        public override Vector3d TangentAt(double t) { return mShape.TangentAt(t); }
        internal override IEnumerable<double> SampleParameters() { return mShape.SampleParameters(); }
        public override double GetLength() { return mShape.GetLength(); }
        public override bool IsArc() { return mShape.IsArc(); }
        public override bool Transform(Transform xform) { return mShape.Transform(xform); }
        public override GeometryBase Duplicate() { return new NurbsCurve(mShape.DuplicateCurve()); }
    }

    /// <summary>
    /// Curves joined end to end; segment i spans the parameters [i, i + 1].
    /// </summary>
    public class PolyCurve : Curve
    {
        private readonly List<Curve> mSegments = new List<Curve>();
        private readonly List<bool> mReversed = new List<bool>();

        public int SegmentCount { get { return mSegments.Count; } }
        public Curve SegmentCurve(int index) { return mSegments[index]; }
        internal bool IsReversed(int index) { return mReversed[index]; }
        /// <summary>
        /// Each segment gets a unit span here, so two lines of lengths 3 and 4 give the domain [0,
        /// 2]; in RhinoCommon each segment keeps the length of its own domain and the polycurve's
        /// domain is their total, here [0, 7].
        /// </summary>
        public override Interval Domain { get { return new Interval(0, mSegments.Count); } }

        internal void Append(Curve c, bool reversed)
        {
            mSegments.Add(c.DuplicateCurve());
            mReversed.Add(reversed);
        }

        internal void Prepend(Curve c, bool reversed)
        {
            // Put at the start, so that its end (start when reversed) meets the chain's start.
            mSegments.Insert(0, c.DuplicateCurve());
            mReversed.Insert(0, reversed);
        }

        private double Local(int i, double f)
        {
            Interval d = mSegments[i].Domain;
            return d.ParameterAt(mReversed[i] ? 1 - f : f);
        }

        public override Point3d PointAt(double t)
        {
            int i = Math.Max(0, Math.Min(mSegments.Count - 1, (int)Math.Floor(t)));
            return mSegments[i].PointAt(Local(i, t - i));
        }

        internal override IEnumerable<double> SampleParameters()
        {
            for (int i = 0; i < mSegments.Count; i++)
            {
                Interval d = mSegments[i].Domain;
                foreach (double s in mSegments[i].SampleParameters())
                {
                    double f = d.Length == 0 ? 0 : (s - d.T0) / d.Length;
                    yield return i + (mReversed[i] ? 1 - f : f);
                }
            }
        }

        public override double GetLength() { return mSegments.Sum(s => s.GetLength()); }

        public override bool Transform(Transform xform)
        {
            foreach (Curve c in mSegments)
                c.Transform(xform);
            return true;
        }

        public override GeometryBase Duplicate()
        {
            PolyCurve pc = new PolyCurve();
            for (int i = 0; i < mSegments.Count; i++)
                pc.Append(mSegments[i], mReversed[i]);
            return pc;
        }
    }
}
