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
    /// Turns surface loads into node loads on the beams' nodes that lie on each surface.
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

        private static double Area(Brep b, Plane projectOn, bool projected)
        {
            double area = 0;
            foreach (Mesh m in Mesh.CreateFromBrep(b, MeshingParameters.Default) ?? new Mesh[0])
                for (int i = 0; i < m.Faces.Count; i++)
                {
                    MeshFace f = m.Faces.GetFace(i);
                    int[] c = f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D };
                    for (int k = 1; k + 1 < c.Length; k++)
                    {
                        Vector3d n = Vector3d.CrossProduct((Point3d)m.Vertices[c[k]] - m.Vertices[c[0]], (Point3d)m.Vertices[c[k + 1]] - m.Vertices[c[0]]);
                        area += 0.5 * (projected ? Math.Abs(n * projectOn.ZAxis) : n.Length);
                    }
                }
            return area;
        }

        /// <summary>
        /// Each loading surface (CAD units) carries its case's pressure SIscale (N/m2) along
        /// optLoadDir, or against the load plane's normal when that is unset; its total force is
        /// shared equally between the beam nodes within tol of it. The surfaces' outlines (SI)
        /// and areas (m2) are handed back.
        /// </summary>
        public List<StructLoadNode> tributaryAreaLoads(List<Brep> loadings, List<StructLoadCase> cases, Plane structureRef, Plane loadRef, Vector3d optLoadDir, bool projectedAreas, double SIscale, List<Curve> perimeters, List<double> areas, double tol)
        {
            List<StructLoadNode> loads = new List<StructLoadNode>();
            Vector3d dir = optLoadDir.IsValid && !optLoadDir.IsZero ? optLoadDir : -loadRef.ZAxis;
            dir.Unitize();
            HashSet<int> nodeIds = new HashSet<int>(mElements.SelectMany(e => new[] { e.NodeA, e.NodeB }));
            for (int i = 0; i < loadings.Count; i++)
            {
                Brep b = loadings[i].DuplicateBrep();
                b.Transform(GGRhino.GGRhino.mXformFromCAD);
                double area = Area(b, loadRef, projectedAreas);
                areas.Add(area);
                foreach (Curve edge in Curve.JoinCurves(b.DuplicateEdgeCurves(), tol))
                    perimeters.Add(edge);
                StructLoadCase lc = cases.Count == 0 ? null : cases[Math.Min(i, cases.Count - 1)];
                List<StructNode> onSurface = new List<StructNode>();
                foreach (int id in nodeIds)
                {
                    StructNode n = mModel.Database.Nodes[id];
                    Point3d cp;
                    ComponentIndex ci;
                    double s, t;
                    Vector3d normal;
                    if (n != null && b.ClosestPoint(n.LocalPoint, out cp, out ci, out s, out t, tol, out normal))
                        onSurface.Add(n);
                }
                if (lc == null || onSurface.Count == 0)
                    continue;
                Vector3d share = dir * (SIscale * area / onSurface.Count);
                foreach (StructNode n in onSurface)
                    loads.Add(new StructLoadNode(n.ID, lc.ID, 0, share, Vector3d.Zero));
            }
            return loads;
        }
    }
}
