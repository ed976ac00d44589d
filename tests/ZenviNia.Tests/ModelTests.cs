/*
 * Checks the structural model end to end: parsing tab-separated text, exporting it as text,
 * drawing it into a Rhino document, gathering its record lists, and the node and element
 * bookkeeping that keeps nodes shared and linked to their elements. Frame adds supports, a
 * material, a profile, a load case with two loads and a stage to the parsed sample. InCommaCulture
 * runs code under de-DE so number formatting can be checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    public class ModelTests
    {
        [Fact]
        public void ParseTextReadsNodesElementsSectionsAnd2DProperties()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            // The sample holds four nodes; element 2 runs from node 2 to node 3 with property 1.
            Assert.Equal(4, m.Database.Nodes.Count);
            Assert.Equal(new Point3d(5, 4, 0), m.Database.Nodes[3].LocalPoint);
            Assert.Equal(new[] { 2, 3 }, m.Database.Elements[2].Nodes);
            Assert.Equal(1, m.Database.Elements[2].m_prop);
            Assert.Equal(1, m.Database.Elements[2].dnc);
            Assert.Equal("IPE200", m.Database.Sections[1].Name);
            Assert.Equal("Slab200", m.Database.S2Dpropes[1].Name);
        }

        [Fact]
        public void ParseTextSkipsCommentsShortLinesAndHeadersWithoutTab()
        {
            TestHost.NewDoc();
            // Each bad line is meant to drop: a comment, a node with too few fields, a non-numeric
            // id, a node under a header without a tab, and an element with too few fields.
            StructureAnalysisModel m = TestHost.Parse("*NODES\tx", "! comment", "1\t0\t0\t0", "2\t1\t1", "x\t1\t1\t1",
                "*NODES", "3\t0\t0\t0", "*ELEMENTS\tx", "7\tBEAM\tq\t2\t1\t2", "8\tBEAM");
            Assert.Equal(new[] { 1 }, m.Database.Nodes.Select(n => n.ID));
            StructElem e = Assert.Single(m.Database.Elements);
            // In element 7 the 'q' in the third column reads as 0, while the property still reads
            // as 2.
            Assert.Equal(0, e.dnc);
            Assert.Equal(2, e.m_prop);
        }

        private static StructureAnalysisModel Frame()
        {
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            m.Database.Nodes[1].Restraint = new StructNodeRestraint(true, true, true, false, false, false) { Name = "Pin" };
            // A support fixed in Z with a spring of 25000 in X.
            m.Database.Nodes[4].Restraint = new StructNodeSupport { Z = true, kX = 25000 };
            m.Database.Materials.Add(new StructMaterial(1, "Steel") { E = 2.1e11 });
            m.Database.Sections[1].GGLibProfile = StructBaseProperties.Parse("I 0.2 0.1 0.0056 0.0085");
            m.Database.Cases.Add(new StructLoadCase(1, "Dead", StructLoadCase.TYPE.DEAD, false));
            m.Database.LoadTotal.Add(new StructLoadNode(2, 1, 0, new Vector3d(0, 0, -10000), Vector3d.Zero) { ID = 1, m_sLoadName = "G" });
            m.Database.LoadTotal.Add(new StructLoadBeamUDL(1, 1, AxisReference.GLOBAL, false, DIRECTION.Z, -2000) { ID = 2 });
            m.Database.Stages.Add(new StructStage("S1", 5) { ID = 1, Colour = System.Drawing.Color.FromArgb(10, 20, 30) });
            return m;
        }

        [Fact]
        public void ExportTextWritesNodesSupportsSectionsLoadsAndStages()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = Frame();
            string path = TestHost.Temp("export.gwa");
            string none = "";
            Assert.True(m.ExportText(new StructureAnalysisModel.BakeOptions { DocumentPath = path }, ref none));
            string[] lines = File.ReadAllLines(path);
            Assert.Equal("GEN_REV\t", lines[1]);
            // E of 2.1e11 is written in full digits, not in exponent form.
            Assert.Contains("MAT\t1\t0\tSteel\t\t210000000000\t0\t0\t0\t0", lines);
            Assert.Contains("MEMBER\tSUPPORT\t1\t111000\t\"Pin\"", lines);
            // The 25000 spring appears as 25, the same 1/1000 scale that turns the −10000 node
            // load into −10.
            Assert.Contains(lines, l => l.StartsWith("NODE\tREST\t4\tFIX\tFIX\tFREE\tFIX\tFIX\tFIX\t25\t0"));
            Assert.Contains("SET_SECTION\tANGLE\t\tMAT\t1\tIPE200\t0\tCSI\t1\t0.2\t0.1\t0.0056\t0.0085\t0.1\t0.0085\t0\t0\t", lines);
            Assert.Contains("NODE\t2\t0\t0\t-10\t0\t0\t0\t\"G\"", lines);
            Assert.Contains("\"G\"", lines);
            // The stage colour is written as its red, green and blue parts.
            Assert.Contains("SET\tRELAX_STAGE\tS1\t10\t20\t30", lines);
            // A path with no extension, a load of a missing case and a comma culture.
            m.Database.Materials[1].cog = 0.3;
            m.Database.Nodes[2].LocalPoint = new Point3d(5.5, 0, 0);
            m.Database.LoadTotal.Add(new StructLoadNode(2, 7, 0, new Vector3d(0, 0, -1), Vector3d.Zero) { ID = 3 });
            path = TestHost.Temp("export");
            // With no extension the test expects comma-separated fields, yet 5.5 keeps its decimal
            // point under the German culture.
            InCommaCulture(() => Assert.True(m.ExportText(new StructureAnalysisModel.BakeOptions { DocumentPath = path }, ref none)));
            lines = File.ReadAllLines(path);
            // The 0.3 set on cog appears in the material record.
            Assert.Contains("MAT\t1\t0\tSteel\t\t210000000000\t0.3\t0\t0\t0", lines);
            Assert.Contains("NODE,2,5.5,0,0", lines);
        }

        /// <summary>
        /// Runs the action under de-DE, where the decimal separator is a comma, and restores the
        /// previous culture in finally so a failing assertion cannot leak it into other tests.
        /// </summary>
        private static void InCommaCulture(Action action)
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                action();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DrawingPutsNodesAndAxesInTheDocumentButNoSolidsWithoutLicence()
        {
            RhinoDoc doc = TestHost.NewDoc();
            StructureAnalysisModel m = Frame();
            StructureModel.Options.optDraw3D = true;
            Assert.True(m.PrepareDocument(doc));
            Assert.True(m.BakeAndReport(doc));
            List<RhinoObject> objs = doc.Objects.ToList();
            Assert.Equal(4, objs.OfType<PointObject>().Count());
            // Two axis curves for the two elements and no Brep, since solid drawing needs a
            // licence even with optDraw3D on.
            Assert.Equal(2, objs.Count(o => o.Geometry is Curve));
            Assert.All(objs, o => Assert.NotNull(o.Attributes.GetUserString(StructureAnalysisModel.ObjectUserKey)));
            // Each node's point object takes the node's Guid as its document id.
            Assert.Equal(m.Database.Nodes[2].Guid, objs.OfType<PointObject>().Single(p => p.PointGeometry.Location == new Point3d(5, 0, 0)).Id);
            Assert.True(doc.Layers.FindByFullPath("StructObject::Nodes", -1) > 0);
        }

        [Fact]
        public void ImportingAgainReplacesWhatTheFirstImportDrew()
        {
            RhinoDoc doc = TestHost.NewDoc();
            for (int i = 0; i < 2; i++)
            {
                // As openModel runs it behind the licence check: prepare, read, draw.
                Assert.True(ggGHUtil.mModel.PrepareDocument(doc));
                Assert.True(TestHost.ParseFile("model.mgt").BakeAndReport(doc));
            }
            // Six objects, four nodes and two axes, as after one import, so the second run
            // replaced the first.
            Assert.Equal(6, doc.Objects.Count);
        }

        [Fact]
        public void UnlicensedNodeDrawingStopsAfterTheLimit()
        {
            RhinoDoc doc = TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.Parse(new[] { "*NODES\tx" }.Concat(Enumerable.Range(1, 200).Select(i => i + "\t" + i + "\t0\t0")).ToArray());
            string text = TestHost.Output(() => m.DrawNodes(doc));
            // From 200 nodes the document ends with 151 objects, and the output reports the
            // cancellation.
            Assert.Equal(151, doc.Objects.Count);
            Assert.Contains("Cancelled after 150 nodes", text);
        }

        [Fact]
        public void GetModelListsFillsTheListsAndTheirRecords()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = Frame();
            m.Database.Lists.Add(new StructList(1, "L", new[] { 1, 2 }, new int[0]));
            List<StructNode> nodes = new List<StructNode>();
            List<StructMaterial> mats = new List<StructMaterial>();
            List<StructPropSec> secs = new List<StructPropSec>();
            List<Struct2DProp> props = new List<Struct2DProp>();
            List<StructList> lists = new List<StructList>();
            List<StructLoadCase> cases = new List<StructLoadCase>();
            // Fills each passed list with the model's records and returns text in groups, five
            // here.
            List<List<string>> text = m.GetModelLists(nodes, new List<IStructBeam>(), new List<IStructFiniteElement>(), mats, secs, props, lists, cases, new List<StructLoadCaseCombination>());
            Assert.Equal(4, nodes.Count);
            Assert.Single(mats);
            Assert.Single(lists);
            Assert.Equal(5, text.Count);
            // Group 0 holds node records; the third is node 3 at (5, 4, 0).
            Assert.Equal("NODE,3,5,4,0", text[0][2]);
            // Group 4 holds load cases as name, type and description fields.
            Assert.Equal("@name:Dead@type:DEAD@description:", text[4][0]);
        }

        [Fact]
        public void AddElementsFromCurvesMergesEndsAndSkipsShortAndDuplicateCurves()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = new StructureAnalysisModel();
            // The second curve starts 0.0001 from the first's end, the third repeats the first,
            // and the fourth is only 0.01 long. With tolerance 0.1 the ends merge and the last two
            // curves are skipped.
            List<Curve> curves = new List<Curve> { new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), new LineCurve(new Point3d(1, 0, 0.0001), new Point3d(1, 1, 0)),
                new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), new LineCurve(new Point3d(5, 5, 5), new Point3d(5, 5, 5.01)) };
            Assert.True(m.AddElementsFromCurves(curves, true, 0.1));
            Assert.Equal(3, m.Database.Nodes.Count);
            Assert.Equal(2, m.Database.Elements.Count);
            Assert.Equal(new[] { 2, 3 }, m.Database.Elements[2].Nodes);
            // Node 2 records element 2 among its users.
            Assert.Contains(2, m.Database.Nodes[2].mElements);
        }

        [Fact]
        public void FindConnectedElementFollowsTheDirectionAtEitherEnd()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.Parse("*NODES\tx", "1\t0\t0\t0", "2\t1\t0\t0", "3\t2\t0\t0", "4\t1\t1\t0", "*ELEMENTS\tx",
                "1\tB\t1\t1\t1\t2", "2\tB\t1\t1\t2\t3", "3\tB\t1\t1\t2\t4");
            bool opp = true;
            // Arriving at (1, 0, 0) along +X from element 1, the straight continuation is element
            // 2, not element 3, which turns along Y. Element 2 starts at node 2, so opp is false.
            StructElem next = m.FindConnectedElement(new Vector3d(1, 0, 0), new Point3d(1, 0, 0), 1, 2, false, 0.001, ref opp);
            Assert.Equal(2, next.ID);
            Assert.False(opp);
            m.Database.Elements[2].Nodes = new[] { 1, 2 };
            next = m.FindConnectedElement(new Vector3d(1, 0, 0), new Point3d(1, 0, 0), 1, 2, false, 0.001, ref opp);
            Assert.Equal(2, next.ID);
            Assert.True(opp);
            // Once element 2 is redefined to end at node 2, it comes back flagged opposite and
            // with its node order reversed.
            Assert.Equal(new[] { 2, 1 }, next.Nodes);
        }

        [Fact]
        public void NodesAreSharedWithinToleranceAndCountedByTheirUsers()
        {
            TestHost.NewDoc();
            StructNode a = ggGHUtil.allocateNode(new Point3d(1, 2, 3), null, 5, 0.01, false);
            // 0.005 away, inside the 0.01 tolerance, so b is the same node: the first id 5 stays,
            // the count rises to 2 and the name comes from the new attributes.
            StructNode b = ggGHUtil.allocateNode(new Point3d(1.005, 2, 3), new StructNodeAttributes { Name = "B" }, 1, 0.01, false);
            // 0.1 away is outside the tolerance, so c is a new node with its own id.
            StructNode c = ggGHUtil.allocateNode(new Point3d(1.1, 2, 3), null, 1, 0.01, false);
            Assert.Same(a, b);
            Assert.Equal(5, a.ID);
            Assert.Equal(2, a.Count);
            Assert.Equal("B", a.Name);
            Assert.Equal(1, c.ID);
            // After one release the node remains; after the second it is gone.
            ggGHUtil.releaseNode(5);
            Assert.NotNull(ggGHUtil.RetrieveNode(5));
            ggGHUtil.releaseNode(5);
            Assert.Null(ggGHUtil.RetrieveNode(5));
        }

        [Fact]
        public void ElementsRegisterOnTheirNodesAndLeaveInTwoSteps()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            StructDatabase db = m.Database;
            // With elements 1 and 2 present, nextIndex(1) gives 3.
            StructElem e = new StructElem(db.Elements.nextIndex(1), 0, new[] { 1, 4 });
            Assert.Equal(3, e.ID);
            Assert.True(db.addElement(e));
            Assert.Contains(3, db.Nodes[4].mElements);
            db.Nodes[1].addElement(1);
            // The test expects findElement(2) on node 1 to return element 1, which joins nodes 1
            // and 2.
            Assert.Same(db.Elements[1], db.Nodes[1].findElement(2));
            // With false the element is unlinked from its nodes but kept in the list; with true it
            // is also removed.
            db.releaseElement(e, false);
            Assert.DoesNotContain(3, db.Nodes[4].mElements);
            Assert.NotNull(db.Elements[3]);
            db.releaseElement(e, true);
            Assert.Null(db.Elements[3]);
            db.Sections.Add(new StructPropSec(2, "B"));
            // Removing by position also clears the lookup by id.
            db.Sections.RemoveAt(db.Sections.Count - 1);
            Assert.Null(db.Sections[2]);
        }

        [Fact]
        public void ElementOrientationFollowsItsReferenceNodeAndRoll()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            StructElem e = m.Database.Elements[1];
            Plane p = e.OrientationPlane();
            Assert.Equal(Vector3d.XAxis, p.XAxis);
            Assert.True((p.ZAxis - Vector3d.ZAxis).IsTiny(1e-9));
            // refPt names a node that sets the local Z axis; with node 4 it becomes global Y.
            e.refPt = 4;
            Assert.True((e.OrientationPlane().ZAxis - Vector3d.YAxis).IsTiny(1e-9));
            e.refPt = 0;
            // A 90 degree roll about the axis turns the local Y axis onto global Z.
            e.Angle = 90;
            Assert.True((e.OrientationPlane().YAxis - Vector3d.ZAxis).IsTiny(1e-9));
            // Writing and parsing the record keeps the nodes and the property.
            StructElem back = StructElem.Parse(e.ToString(), m);
            Assert.Equal(e.Nodes, back.Nodes);
            Assert.Equal(1, back.m_prop);
        }

        [Fact]
        public void LoadRecordsScaleToKilonewtonsAndCombinationsReadTheirFactors()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = Frame();
            m.Database.Cases.Add(new StructLoadCase(2, "Live", StructLoadCase.TYPE.LIVE, false));
            // The −10000 node force and the −2000 line load are written as −10 and −2, divided by
            // 1000.
            Assert.Equal("NODE\t2\t0\t0\t-10\t0\t0\t0\t\"G\"", m.Database.LoadTotal[1].ToString());
            Assert.Equal("BEAM\t1\tUDL\tFY_GZ\tNO\t-2\t-2\t\n", m.Database.LoadTotal[2].ToString());
            StructLoadCaseCombination combo = new StructLoadCaseCombination(1, "ULS", "1.35A1 + 1.5A2");
            m.Database.Combinations.Add(combo);
            // Factors are read the same way under de-DE, where 1.35 would otherwise be written
            // with a comma.
            InCommaCulture(() => Assert.Equal(new[] { 1.35, 1.5 }, combo.Cases().Select(t => t.Item1)));
            // A1 and A2 name the load cases with ids 1 and 2.
            Assert.Equal(new[] { "Dead", "Live" }, combo.Cases().Select(t => t.Item2.Name));
            // Case 1 gathers exactly one node load.
            Assert.Single(m.Database.Cases[1].getLoads(new List<string>()).OfType<StructLoadNode>());
        }

        [Fact]
        public void SettingsAreSavedWhereTheyAreReadAgain()
        {
            TestHost.NewDoc();
            StructureModel.Options.optDraw3D = true;
            ggAssembly.mOptions.Save(GGRhino.MelmeBexOptions.SettingsPath);
            StructureModel.Options.optDraw3D = false;
            // Load returns true and restores the saved value.
            Assert.True(ggAssembly.mOptions.Load(GGRhino.MelmeBexOptions.SettingsPath));
            Assert.True(StructureModel.Options.optDraw3D);
            StructureModel.Options.optDraw3D = false;
            // Constructing a model reloads the saved settings, turning optDraw3D back on.
            new StructureAnalysisModel();
            Assert.True(StructureModel.Options.optDraw3D);
            // A missing settings file makes Load return false.
            Assert.False(ggAssembly.mOptions.Load(TestHost.Temp("none.txt")));
        }
    }
}
