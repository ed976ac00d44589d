/*
 * Checks geometry built from structural elements: baking and previewing a beam, sweeping a section
 * outline into a solid, splitting a floor into tributary areas whose loads go to beam nodes, and
 * meshing faceted Breps. Models come from TestHost parsing after a fresh document is made, and the
 * two Area helpers measure meshes and Breps so shapes can be checked by area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Geometry;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    public class GeometryJobTests
    {
        [Fact]
        public void ABeamBakesWithItsNodesAndSolidAndPreviewsItsMesh()
        {
            RhinoDoc doc = TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            // A 0.3 by 0.2 rectangle; the bounding box checks below show that 0.3 ends up as the
            // depth along Z.
            m.Database.Sections[1].GGLibProfile = StructBaseProperties.Parse("R 0.3 0.2");
            StructureModel.Options.optDraw3D = true;
            GH_Beam beam = new GH_Beam(m.Database.Elements[1]);
            // Baking returns the axis id, and the same call is expected to add the two end nodes
            // and, with 3D drawing on, the solid.
            Assert.True(beam.BakeGeometry(doc, null, out Guid id));
            Assert.IsType<LineCurve>(doc.Objects.Find(id).Geometry);
            Assert.Equal(2, doc.Objects.Count(o => o is Rhino.DocObjects.PointObject));
            Brep solid = (Brep)doc.Objects.Single(o => o.Geometry is Brep).Geometry;
            // A rectangular prism has six faces; its X extent is the 5 m beam length, which the
            // axis end at (5, 0, 0) confirms.
            Assert.Equal(6, solid.Faces.Count);
            BoundingBox bb = solid.GetBoundingBox(true);
            Assert.Equal(5, bb.Max.X - bb.Min.X, 9);
            Assert.Equal(0.3, bb.Max.Z - bb.Min.Z, 9);
            DisplayPipeline pipeline = new DisplayPipeline();
            ((IGH_PreviewData)beam).DrawViewportWires(new GH_PreviewWireArgs(pipeline, Color.Black, 1));
            Assert.IsType<Mesh>(Assert.Single(pipeline.Drawn));
            Assert.True(((Grasshopper.Kernel.Types.IGH_Goo)beam).CastTo(out Curve axis));
            Assert.Equal(new Point3d(5, 0, 0), axis.PointAtEnd);
            Assert.True(((Grasshopper.Kernel.Types.IGH_Goo)beam).CastTo(out int number));
            Assert.Equal(1, number);
            // A section the model lacks gets a placeholder.
            m.Database.Elements[2].m_prop = 9;
            // Element 2 now points at section 9; baking must still succeed and leave section 9
            // defined in the model.
            Assert.True(new GH_Beam(m.Database.Elements[2]).BakeGeometry(doc, null, out id));
            Assert.NotNull(m.Database.Sections[9]);
        }

        private static double Area(Mesh m)
        {
            // Sums half the cross-product length of two edge vectors for each triangular face;
            // faces with four corners are not counted.
            return m.Faces.Where(f => f.IsTriangle).Sum(f => Vector3d.CrossProduct((Point3d)m.Vertices[f.B] - m.Vertices[f.A], (Point3d)m.Vertices[f.C] - m.Vertices[f.A]).Length / 2);
        }

        private static double Area(Brep b)
        {
            return Mesh.CreateFromBrep(b, MeshingParameters.Default).Sum(Area);
        }

        [Fact]
        public void AnISectionsSolidIsItsOutlineSweptAlongTheBeam()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            m.Database.Sections[1].GGLibProfile = StructBaseProperties.Parse("I 0.2 0.1 0.0056 0.0085");
            Brep solid = m.Database.Elements[1].GetBrep(false);
            Assert.Equal(14, solid.Faces.Count);
            Brep start = solid.Faces[0].ToBrep(), end = solid.Faces[13].ToBrep();
            Point3d[] corners = start.DuplicateEdgeCurves().Select(c => c.PointAtStart).ToArray();
            Assert.Equal(12, corners.Length);
            Assert.All(corners, c => Assert.Equal(0, c.X, 9));
            // A corner where the web meets the top flange: y is half the 0.0056 web thickness, and
            // z is the 0.1 half depth less the 0.0085 flange.
            Assert.Contains(new Point3d(0, 0.0028, 0.1 - 0.0085), corners.Select(c => new Point3d(0, Math.Round(c.Y, 9), Math.Round(c.Z, 9))));
            // Two flanges of 2 × 0.1 × 0.0085 = 0.0017 plus the web of (0.2 − 0.017) × 0.0056 =
            // 0.0010248 give 0.0027248 m².
            double area = 2 * 0.1 * 0.0085 + (0.2 - 2 * 0.0085) * 0.0056;
            Assert.Equal(area, Area(start), 9);
            Assert.Equal(area, Area(end), 9);
            Assert.All(end.DuplicateEdgeCurves(), c => Assert.Equal(5, c.PointAtStart.X, 9));
            BoundingBox bb = solid.GetBoundingBox(true);
            // The solid is centred on the axis: 0.1 wide in Y, 0.2 deep in Z and 5 long in X.
            Assert.Equal(new Point3d(0, -0.05, -0.1), bb.Min);
            Assert.Equal(new Point3d(5, 0.05, 0.1), bb.Max);
        }

        [Fact]
        public void TributaryLoadsGiveEachBeamNodeTheLoadOfTheAreaNearestIt()
        {
            TestHost.NewDoc();
            // Nodes sit at the corners of a 4 m square, beams 1-2 and 3-4 lie on opposite edges,
            // and node 5 at (0.5, 0.5) is joined to node 2 by beam 3.
            StructureAnalysisModel m = TestHost.Parse("*NODES\tx", "1\t0\t0\t0", "2\t4\t0\t0", "3\t4\t4\t0", "4\t0\t4\t0", "5\t0.5\t0.5\t0",
                "*ELEMENTS\tx", "1\tBEAM\t1\t1\t1\t2", "2\tBEAM\t1\t1\t3\t4", "3\tBEAM\t1\t1\t5\t2");
            Brep floor = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0), 1e-6);
            StructLoadGenerator g = new StructLoadGenerator(m.Database.Elements.Cast<IStructBeam>().ToList(), m, false, true, true, 4);
            List<Curve> outlines = new List<Curve>();
            List<double> areas = new List<double>();
            // The outlines and areas lists are filled in step with the returned loads; each load
            // equals −1000 times its area, as the loop below checks.
            List<StructLoadNode> loads = g.tributaryAreaLoads(new List<Brep> { floor }, new List<StructLoadCase> { new StructLoadCase(1, "Live", StructLoadCase.TYPE.LIVE, false) },
                Plane.WorldXY, Plane.WorldXY, Vector3d.Unset, true, 1000, outlines, areas, 0.001);
            Assert.Equal(5, loads.Count);
            Func<int, double> load = id => loads.Single(l => l.mAppliedTo == id).m_vLoad.Z;
            // The corner crowded by node 5 carries less than the free corners.
            Assert.Equal(-125, load(1), 6);
            Assert.Equal(-3875, load(3), 6);
            Assert.Equal(load(2), load(4), 6);
            // 16 m² at 1000 per square metre totals 16000 downward; node 3's −3875 stands for
            // 3.875 m² and node 1's −125 for 0.125 m².
            Assert.Equal(-16000, loads.Sum(l => l.m_vLoad.Z), 6);
            // Each outline bounds its load's area, and together they tile the floor.
            for (int i = 0; i < loads.Count; i++)
            {
                Assert.True(outlines[i].IsClosed);
                Assert.Equal(areas[i], Area(Brep.CreatePlanarBreps(new[] { outlines[i] })[0]), 6);
                Assert.Equal(loads[i].m_vLoad.Z, -1000 * areas[i], 6);
            }
            Assert.Equal(16, areas.Sum(), 9);
        }

        [Fact]
        public void AFacetedBrepMeshesWithSharedCornersMerged()
        {
            Brep a = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), 1e-6);
            Brep b = Brep.CreateFromCornerPoints(new Point3d(1, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 1, 0), new Point3d(1, 1, 0), 1e-6);
            string err = "";
            // Two unit squares joined along x = 1 have eight corners, four of them shared, so
            // merging leaves six vertices and two faces.
            Mesh mesh = MeshFaces.CreateMeshFromFacetedBrep(Brep.JoinBreps(new[] { a, b }, 1e-6)[0], new List<Point3d>(), 1, new MeshFaces.CFG(1e-6) { cleanup = true }, ref err);
            Assert.Equal(6, mesh.Vertices.Count);
            Assert.Equal(2, mesh.Faces.Count);
            // Meshed to size, a 3 m x 1 m face has no edge above 0.5 m, and a vertex at the given point.
            Brep wide = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(3, 0, 0), new Point3d(3, 1, 0), new Point3d(0, 1, 0), 1e-6);
            Point3d given = new Point3d(1.2, 0.3, 0);
            // The point (5, 5, 0) lies outside the face and must not add a vertex, while the given
            // point must become one.
            Mesh fine = MeshFaces.CreateMeshFromFacetedBrep(wide, new List<Point3d> { given, new Point3d(5, 5, 0) }, 0.5, new MeshFaces.CFG(1e-6) { cleanup = true, allowNewVertex = true }, ref err);
            Assert.All(fine.Faces, f => Assert.True(f.IsTriangle));
            Assert.All(fine.Faces.SelectMany(f => new[] { ((Point3d)fine.Vertices[f.A]).DistanceTo(fine.Vertices[f.B]), ((Point3d)fine.Vertices[f.B]).DistanceTo(fine.Vertices[f.C]), ((Point3d)fine.Vertices[f.C]).DistanceTo(fine.Vertices[f.A]) }), d => Assert.True(d <= 0.5 + 1e-6));
            Assert.Contains(fine.Vertices, v => ((Point3d)v).DistanceTo(given) < 1e-6);
            Assert.DoesNotContain(fine.Vertices, v => v.X > 3.001);
            Assert.Equal(3, Area(fine), 5);
            // An empty Brep cannot be meshed: the result is null and the message is put in err.
            Assert.Null(MeshFaces.CreateMeshFromFacetedBrep(new Brep(), new List<Point3d>(), 1, new MeshFaces.CFG(1e-6), ref err));
            Assert.Equal("Brep could not be meshed", err);
            Assert.Equal(Math.PI / 2, BasicOpenNurbs.calcAngleBetweenVectors(Vector3d.ZAxis, Vector3d.XAxis, Vector3d.YAxis), 12);
            // Swapping the second and third vectors flips the sign of the π/2 result.
            Assert.Equal(-Math.PI / 2, BasicOpenNurbs.calcAngleBetweenVectors(Vector3d.ZAxis, Vector3d.YAxis, Vector3d.XAxis), 12);
        }
    }
}
