/*
 * Tests for StructArea on a parsed model. A helper adds four lines forming a closed square
 * boundary and registers an area over them. The tests then check face drawing, node ordering, open
 * and broken loops, and how inserting a node splits a boundary line in every loop that uses it.
 * Each test makes a new document and parses model.mgt before building the square.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;

namespace ZenviNia.Tests
{
    public class AreaTests
    {
        private static StructArea Square(StructureAnalysisModel m)
        {
            int[][] ends = { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 1 } };
            for (int i = 0; i < 4; i++)
                m.Database.addLine(new StructLine(i + 1) { mNodeIDs = new[] { ends[i][0], ends[i][1], 0 } });
            StructArea a = new StructArea(1);
            a.mFaces.Add(new StructArea.FaceLoop(new List<int> { 1, 2, 3, 4 }));
            m.Database.StructuralSurfaceMembers.Add(a);
            return a;
        }

        [Fact]
        public void AnAreaOfFourLinesIsDrawnAsOnePlanarFace()
        {
            RhinoDoc doc = TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            StructArea a = Square(m);
            Curve outline = null;
            // GetFace fills the outline through ref, but only the returned Brep is checked. Its
            // bounding box must reach (5, 4, 0), the far corner of the rectangle the nodes form.
            Brep face = a.GetFace(ref outline);
            Assert.NotNull(face);
            Assert.Equal(new BoundingBox(new Point3d(0, 0, 0), new Point3d(5, 4, 0)).Max, face.GetBoundingBox(true).Max);
            Assert.Equal(new[] { 1, 2, 3, 4, 1 }, a.getFaceNodeIDs(a.getFaceLines()));
            Assert.True(m.DrawAreas(doc));
            // The drawn object is found by the area's Guid, so DrawAreas must add the Brep to the
            // document under that id.
            Assert.IsType<Brep>(doc.Objects.Find(a.Guid).Geometry);
        }

        [Fact]
        public void AnOpenLoopHasNoNodeOrderAndAMissingLineNoFace()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            StructArea a = Square(m);
            m.Database.Lines[4].mNodeIDs = new[] { 4, 2, 0 };
            string text = TestHost.Output(() => Assert.Null(a.getFaceNodeIDs(a.getFaceLines())));
            Assert.Contains("[BA28]", text);
            m.Database.removeCurve(2);
            Assert.Null(a.getFaceLines());
        }

        [Fact]
        public void InsertingANodeSplitsTheNearestBoundaryLine()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            StructArea a = Square(m);
            m.Database.addNode(new StructNode(5, new Point3d(2.5, 4, 0)));
            Assert.True(a.InsertNodeOnLine(5, new Point3d(2.5, 4, 0), 9));
            Assert.Equal(new[] { 1, 2, 3, 9, 4 }, a.mFaces[0].mLines);
            Assert.Equal(new[] { 3, 5 }, m.Database.Lines[3].mNodeIDs.Take(2));
            Assert.Equal(new[] { 5, 4 }, m.Database.Lines[9].mNodeIDs.Take(2));
            // A second insert of node 5 at the same point, with new line ID 10, returns false.
            Assert.False(a.InsertNodeOnLine(5, new Point3d(2.5, 4, 0), 10));
        }

        [Fact]
        public void ASplitKeepsTheHolesAndTheSharingAreasChainInOrder()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            StructArea a = Square(m);
            m.Database.Lines[3].mNodeIDs = new[] { 4, 3, 0 };
            Point3d[] pts = { new Point3d(2.5, 4, 0), new Point3d(2.5, 6, 0), new Point3d(2, 1, 0), new Point3d(3, 1, 0), new Point3d(2.5, 2, 0) };
            for (int i = 0; i < pts.Length; i++)
                m.Database.addNode(new StructNode(i + 5, pts[i]));
            int[][] ends = { new[] { 4, 6 }, new[] { 6, 3 }, new[] { 7, 8 }, new[] { 8, 9 }, new[] { 9, 7 } };
            for (int i = 0; i < ends.Length; i++)
                m.Database.addLine(new StructLine(i + 10) { mNodeIDs = new[] { ends[i][0], ends[i][1], 0 } });
            a.mFaces.Add(new StructArea.FaceLoop(new List<int> { 12, 13, 14 }));
            StructArea b = new StructArea(2);
            b.mFaces.Add(new StructArea.FaceLoop(new List<int> { 3, 10, 11 }));
            m.Database.StructuralSurfaceMembers.Add(b);
            Assert.True(a.InsertNodeOnLine(5, pts[0], 9));
            Assert.Equal(new[] { 1, 2, 3, 9, 4 }, a.mFaces[0].mLines);
            Assert.Equal(new[] { 12, 13, 14 }, a.mFaces[1].mLines);
            Assert.Equal(new[] { 3, 9, 10, 11 }, b.mFaces[0].mLines);
        }
    }
}
