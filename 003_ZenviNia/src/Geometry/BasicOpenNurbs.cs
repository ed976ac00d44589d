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
        /// One mesh of the brep's faces, corners within the tolerance merged into one vertex.
        /// Null, with err set, when the brep has no face to mesh.
        /// </summary>
        public static Mesh CreateMeshFromFacetedBrep(Brep brep, List<Point3d> points, double edgeLength, CFG cfg, ref string err)
        {
            Mesh[] parts = brep == null ? null : Mesh.CreateFromBrep(brep, MeshingParameters.Default);
            if (parts == null || parts.Length == 0)
            {
                err = "Brep could not be meshed";
                return null;
            }
            Mesh m = new Mesh();
            List<Point3d> verts = new List<Point3d>();
            foreach (Mesh part in parts)
            {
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
