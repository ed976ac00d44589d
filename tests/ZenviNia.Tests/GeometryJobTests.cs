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
            m.Database.Sections[1].GGLibProfile = StructBaseProperties.Parse("R 0.3 0.2");
            StructureModel.Options.optDraw3D = true;
            GH_Beam beam = new GH_Beam(m.Database.Elements[1]);
            Assert.True(beam.BakeGeometry(doc, null, out Guid id));
            Assert.IsType<LineCurve>(doc.Objects.Find(id).Geometry);
            Assert.Equal(2, doc.Objects.Count(o => o is Rhino.DocObjects.PointObject));
            Brep solid = (Brep)doc.Objects.Single(o => o.Geometry is Brep).Geometry;
            Assert.Equal(6, solid.Faces.Count);
            BoundingBox bb = solid.GetBoundingBox(true);
            Assert.Equal(5, bb.Max.X - bb.Min.X, 9);
            Assert.Equal(0.3, bb.Max.Z - bb.Min.Z, 9);
            DisplayPipeline pipeline = new DisplayPipeline();
            ((IGH_PreviewData)beam).DrawViewportWires(new GH_PreviewWireArgs(pipeline, Color.Black, 1));
            Assert.IsType<Mesh>(Assert.Single(pipeline.Drawn));
            Assert.True(beam.CastTo(out Curve axis));
            Assert.Equal(new Point3d(5, 0, 0), axis.PointAtEnd);
            Assert.True(beam.CastTo(out int number));
            Assert.Equal(1, number);
        }

        [Fact]
        public void TributaryLoadsShareEachSurfacesForceBetweenTheBeamNodesOnIt()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            Brep floor = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(5, 0, 0), new Point3d(5, 4, 0), new Point3d(0, 4, 0), 1e-6);
            StructLoadGenerator g = new StructLoadGenerator(new List<IStructBeam> { m.Database.Elements[1], m.Database.Elements[2] }, m, false, true, true, 4);
            List<Curve> outlines = new List<Curve>();
            List<double> areas = new List<double>();
            List<StructLoadNode> loads = g.tributaryAreaLoads(new List<Brep> { floor }, new List<StructLoadCase> { new StructLoadCase(1, "Live", StructLoadCase.TYPE.LIVE, false) },
                Plane.WorldXY, Plane.WorldXY, Vector3d.Unset, true, 1500, outlines, areas, 0.001);
            Assert.Equal(20, Assert.Single(areas), 9);
            Assert.True(Assert.Single(outlines).IsClosed);
            Assert.Equal(new[] { 1, 2, 3 }, loads.Select(l => l.mAppliedTo).OrderBy(i => i));
            Assert.All(loads, l => Assert.Equal(-10000, l.m_vLoad.Z, 6));
        }

        [Fact]
        public void AFacetedBrepMeshesWithSharedCornersMerged()
        {
            Brep a = Brep.CreateFromCornerPoints(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), 1e-6);
            Brep b = Brep.CreateFromCornerPoints(new Point3d(1, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 1, 0), new Point3d(1, 1, 0), 1e-6);
            string err = "";
            Mesh mesh = MeshFaces.CreateMeshFromFacetedBrep(Brep.JoinBreps(new[] { a, b }, 1e-6)[0], new List<Point3d>(), 1, new MeshFaces.CFG(1e-6) { cleanup = true }, ref err);
            Assert.Equal(6, mesh.Vertices.Count);
            Assert.Equal(2, mesh.Faces.Count);
            Assert.Null(MeshFaces.CreateMeshFromFacetedBrep(new Brep(), new List<Point3d>(), 1, new MeshFaces.CFG(1e-6), ref err));
            Assert.Equal("Brep could not be meshed", err);
            Assert.Equal(Math.PI / 2, BasicOpenNurbs.calcAngleBetweenVectors(Vector3d.ZAxis, Vector3d.XAxis, Vector3d.YAxis), 12);
            Assert.Equal(-Math.PI / 2, BasicOpenNurbs.calcAngleBetweenVectors(Vector3d.ZAxis, Vector3d.YAxis, Vector3d.XAxis), 12);
        }
    }
}
