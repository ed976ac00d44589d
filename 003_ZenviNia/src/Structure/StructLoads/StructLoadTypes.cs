using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure.StructLoads
{
    public interface IStructPointLoad
    {
    }

    public interface IStructLoadDirected
    {
    }

    public interface IStructDistributedLoad
    {
    }

    public enum SOLUTION
    {
        STATIC_PD,
        STATIC_NL_PD,
        MODAL_PD,
        RITZ_PD,
        BUCKLING_PD
    }

    /// <summary>
    /// Turns surface loads into node loads on the beams' nodes that lie on each surface, each
    /// node carrying its tributary area.
    /// </summary>
    public class StructLoadGenerator
    {
        private readonly List<IStructBeam> mElements;
        private readonly StructureAnalysisModel mModel;
        internal bool mJoinSurface, mPlanarClusters, mBeamLoads;
        internal int mMaxEdges;

        public StructLoadGenerator(List<IStructBeam> elements, StructureAnalysisModel model, bool bToJoinSurface, bool bPlanarClusters, bool bBeamLoads, int iMaxEdges)
        {
            mElements = elements ?? new List<IStructBeam>();
            mModel = model;
            mJoinSurface = bToJoinSurface;
            mPlanarClusters = bPlanarClusters;
            mBeamLoads = bBeamLoads;
            mMaxEdges = iMaxEdges;
        }

        /// <summary>
        /// The area of a polygon in its plane's coordinates.
        /// </summary>
        private static double Area(List<Point3d> poly)
        {
            double a = 0;
            for (int i = 0; i < poly.Count; i++)
                a += poly[i].X * poly[(i + 1) % poly.Count].Y - poly[(i + 1) % poly.Count].X * poly[i].Y;
            return Math.Abs(a / 2);
        }

        /// <summary>
        /// The part of a polygon nearer to a than to b: the side of their perpendicular bisector
        /// that a stands on.
        /// </summary>
        private static List<Point3d> Clip(List<Point3d> poly, Point3d a, Point3d b)
        {
            Vector3d n = b - a;
            double c = (((Vector3d)b) * ((Vector3d)b) - ((Vector3d)a) * ((Vector3d)a)) / 2;
            List<Point3d> kept = new List<Point3d>();
            for (int i = 0; i < poly.Count; i++)
            {
                Point3d p = poly[i], q = poly[(i + 1) % poly.Count];
                double dp = (Vector3d)p * n - c, dq = (Vector3d)q * n - c;
                if (dp <= 0)
                    kept.Add(p);
                if ((dp < 0 && dq > 0) || (dp > 0 && dq < 0))
                    kept.Add(p + (q - p) * (dp / (dp - dq)));
            }
            return kept;
        }

        /// <summary>
        /// Each face of a loading surface (CAD units) carries its case's pressure SIscale (N/m2)
        /// along optLoadDir, or against the load plane's normal when that is unset. Each beam node
        /// within tol of the face carries the load of its tributary area: the part of the face
        /// nearer to it than to the face's other such nodes. Those areas (m2, projected on the
        /// load plane when projectedAreas) and their outlines (SI) are handed back in the order
        /// of the loads.
        /// </summary>
        public List<StructLoadNode> tributaryAreaLoads(List<Brep> loadings, List<StructLoadCase> cases, Plane structureRef, Plane loadRef, Vector3d optLoadDir, bool projectedAreas, double SIscale, List<Curve> perimeters, List<double> areas, double tol)
        {
            List<StructLoadNode> loads = new List<StructLoadNode>();
            Vector3d dir = optLoadDir.IsValid && !optLoadDir.IsZero ? optLoadDir : -loadRef.ZAxis;
            dir.Unitize();
            HashSet<int> nodeIds = new HashSet<int>(mElements.SelectMany(e => new[] { e.NodeA, e.NodeB }));
            for (int i = 0; i < loadings.Count; i++)
            {
                StructLoadCase lc = cases.Count == 0 ? null : cases[Math.Min(i, cases.Count - 1)];
                Brep b = loadings[i].DuplicateBrep();
                b.Transform(GGRhino.GGRhino.mXformFromCAD);
                for (int f = 0; lc != null && f < b.Faces.Count; f++)
                {
                    Brep face = b.Faces[f].ToBrep();
                    List<List<Point3d>> loops = Geometry.BasicOpenNurbs.Loops(face, tol);
                    Plane pl;
                    if (loops.Count == 0 || Plane.FitPlaneToPoints(loops.SelectMany(l => l), out pl) != PlaneFitResult.Success)
                        continue;
                    Func<Point3d, Point3d> flat = q =>
                    {
                        double s, t;
                        pl.ClosestParameter(q, out s, out t);
                        return new Point3d(s, t, 0);
                    };
                    // The outer loop first, the holes after it.
                    loops = loops.Select(l => l.Select(flat).ToList()).OrderByDescending(Area).ToList();
                    List<StructNode> onFace = new List<StructNode>();
                    foreach (int id in nodeIds)
                    {
                        StructNode n = mModel.Database.Nodes[id];
                        Point3d cp;
                        ComponentIndex ci;
                        double s, t;
                        Vector3d normal;
                        if (n != null && face.ClosestPoint(n.LocalPoint, out cp, out ci, out s, out t, tol, out normal))
                            onFace.Add(n);
                    }
                    List<Point3d> at = onFace.Select(n => flat(n.LocalPoint)).ToList();
                    double scale = projectedAreas ? Math.Abs(pl.ZAxis * loadRef.ZAxis) : 1;
                    for (int k = 0; k < onFace.Count; k++)
                    {
                        List<List<Point3d>> cell = loops;
                        for (int j = 0; j < at.Count; j++)
                            if (j != k)
                                cell = cell.Select(l => Clip(l, at[k], at[j])).ToList();
                        double area = (Area(cell[0]) - cell.Skip(1).Sum(Area)) * scale;
                        areas.Add(area);
                        perimeters.Add(new PolylineCurve(cell[0].Concat(cell[0].Take(1)).Select(q => pl.PointAt(q.X, q.Y))));
                        loads.Add(new StructLoadNode(onFace[k].ID, lc.ID, 0, dir * (SIscale * area), Vector3d.Zero));
                    }
                }
            }
            return loads;
        }
    }
}
