/*
 * Runs Grasshopper components and params through the Solver helpers against a freshly parsed
 * model. It checks their outputs and runtime errors, and the entries they add to or remove from
 * the model database. Model() makes a new document and parses model.mgt. The Node and Case helpers
 * wrap a database node and a fixed load case as inputs. Inputs are passed by position, with null
 * leaving an input unset, and several tests check that ClearData takes out what a solve added.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using static ZenviNia.Tests.Solver;

namespace ZenviNia.Tests
{
    public class ComponentTests
    {
        private static StructureAnalysisModel Model()
        {
            TestHost.NewDoc();
            return TestHost.ParseFile("model.mgt");
        }

        /// <summary>
        /// Reads from ggGHUtil.mModel rather than a passed-in model, so Model() must have run
        /// earlier in the test.
        /// </summary>
        private static GH_StructPointRef Node(int id) { return new GH_StructPointRef(ggGHUtil.mModel.Database.Nodes[id]); }
        /// <summary>
        /// Load case 1 named Dead, built directly and not added to the model's case list.
        /// </summary>
        private static GH_LoadCase Case() { return new GH_LoadCase(new StructLoadCase(1, "Dead", StructLoadCase.TYPE.DEAD, false)); }

        [Fact]
        public void LicencedComponentsReportTheLicenceError()
        {
            Model();
            // Each licensed component below must include this text in its runtime errors.
            string licence = "No licence has been granted";
            Assert.Contains(licence, Errors(Solve(new ggMidasCreateBeam(), new GH_Integer(3), new GH_Point(new Point3d(0, 0, 0)), new GH_Point(new Point3d(1, 0, 0)))));
            // A node as the orientation goes on to the allocation, as the other forms do.
            Assert.Contains(licence, Errors(Solve(new ggMidasCreateBeam(), new GH_Integer(3), Node(1), Node(2), Node(3))));
            // An area from four node IDs, preceded by two integer inputs, each given as 1.
            Assert.Contains(licence, Errors(Solve(new ggCreateArea(), new GH_Integer(1), new GH_Integer(1), new GH_Integer(1), new GH_Integer(2), new GH_Integer(3), new GH_Integer(4))));
            // The same area with a Rhino point in place of the first node ID must still reach the
            // licence error.
            Assert.Contains(licence, Errors(Solve(new ggCreateArea(), new GH_Integer(1), new GH_Integer(1), new GH_ObjectWrapper(new Rhino.Geometry.Point(new Point3d(5, 5, 0))), new GH_Integer(2), new GH_Integer(3), new GH_Integer(4))));
            // A single-triangle mesh, given with a plate property and a material, for the
            // mesh-to-element conversion.
            Mesh mesh = new Mesh();
            mesh.Vertices.Add(new Point3d(0, 0, 0));
            mesh.Vertices.Add(new Point3d(1, 0, 0));
            mesh.Vertices.Add(new Point3d(1, 1, 0));
            mesh.Faces.AddFace(0, 1, 2);
            Assert.Contains(licence, Errors(Solve(new ggFEConvMesh(), new GH_Struct2dProp(new Structure.Props.Struct2DProp(1, "P")), new GH_StructMaterial(new Structure.Props.StructMaterial(1, "S")), new GH_Mesh(mesh))));
            // The stage component reports the licence error and leaves its first output empty.
            ggLoadConstructionStage stage = Solve(new ggLoadConstructionStage(), new GH_Integer(1), new GH_String("S1"), new GH_Integer(5));
            Assert.Contains(licence, Errors(stage));
            Assert.Empty(Out(stage, 0));
            // Both load case components report the error yet still output a case with the given ID
            // 2, and neither adds it to the database's cases.
            foreach (GH_Component lc in new GH_Component[] { Solve(new ggLoadCase(), new GH_String("Dead"), new GH_Integer(2)), Solve(new ggLoadCase_OBSOLETE(), new GH_String("Dead"), new GH_Integer(2)) })
            {
                Assert.Contains(licence, Errors(lc));
                Assert.Equal(2, One<GH_LoadCase>(lc).Value.ID);
            }
            Assert.Empty(ggGHUtil.mModel.Database.Cases);
        }

        [Fact]
        public void LoadCaseTakesItsTypeDescriptionAndSelfWeight()
        {
            Model();
            // Inputs are name, ID, description, type as its int value, self-weight flag and group
            // name. A true flag is expected to give a self-weight vector of (0, 0, -1).
            GH_LoadCase lc = One<GH_LoadCase>(Solve(new ggLoadCase(), new GH_String("Wind"), new GH_Integer(3), new GH_String("gusts"), new GH_Integer((int)StructLoadCase.TYPE.WIND), new GH_Boolean(true), new GH_String("W")));
            Assert.Equal(StructLoadCase.TYPE.WIND, lc.Value.mType);
            Assert.Equal("gusts", lc.Value.Description);
            Assert.Equal(new Vector3d(0, 0, -1), lc.Value.SelfWeight);
            Assert.Equal("W", lc.Value.mSelfWeightGroup);
        }

        [Fact]
        public void NodeLoadReadsNodeThenCaseAndStoresNewtons()
        {
            StructureAnalysisModel m = Model();
            // A force of -10 in Z is stored as -10000, a factor of 1000 into newtons. The two
            // nulls leave the inputs between the force and the name unset.
            ggLoadNode c = Solve(new ggLoadNode(), Node(2), Case(), new GH_Vector(new Vector3d(0, 0, -10)), null, null, new GH_String("G"));
            StructLoadNode load = (StructLoadNode)One<GH_StructLoad>(c).Value;
            Assert.Equal(2, load.mAppliedTo);
            Assert.Equal(1, load.mLoadCaseId);
            Assert.Equal(-10000, load.m_vLoad.Z, 6);
            Assert.Equal("G", load.m_sLoadName);
            // The load is kept in LoadTotal under its ID, and ClearData must remove it again.
            Assert.Same(load, m.Database.LoadTotal[load.ID]);
            c.ClearData();
            Assert.Empty(m.Database.LoadTotal);
            // The obsolete component takes the case before the node. A moment of 1 in X with the
            // unit set to kip must equal 4448.2216 times 0.3048, the newtons per kip times the
            // metres per foot, about 1355.82.
            ggLoadNode_OBSOLETE old = Solve(new ggLoadNode_OBSOLETE(), Case(), Node(3), null, new GH_Vector(new Vector3d(1, 0, 0)), new GH_Integer((int)Unit.Units.Force.kip));
            Assert.Equal(4448.2216 * 0.3048, ((StructLoadNode)One<GH_StructLoad>(old).Value).m_vMoment.X, 3);
            // An integer where the node should be is rejected as an invalid parameter.
            Assert.Contains("Invalid parameter", Errors(Solve(new ggLoadNode_OBSOLETE(), Case(), new GH_Integer(3), new GH_Vector(new Vector3d(1, 0, 0)))));
            // With neither force nor moment given, the solve reports both as unset.
            Assert.Contains("Unset force and moment", Errors(Solve(new ggLoadNode(), Node(2), Case())));
        }

        [Fact]
        public void BeamLoadsTakeDirectionUnitsAndFlags()
        {
            StructureAnalysisModel m = Model();
            StructElem beam = m.Database.Elements[1];
            // The direction goes in as its int value, and the last integer 1 scales the load -2 to
            // -2000. In the obsolete run below, 0 leaves the value 3 unscaled.
            StructLoadBeamUDL udl = (StructLoadBeamUDL)One<GH_StructLoad>(Solve(new ggLoadBeamUDL(), Case(), new GH_StructElement(beam), new GH_Number(-2), new GH_Integer((int)DIRECTION.Y), new GH_Boolean(true), new GH_Boolean(false), new GH_Integer(1))).Value;
            Assert.Equal(-2000, udl.mLoad);
            Assert.Equal(DIRECTION.Y, udl.mDir);
            Assert.Equal(AxisReference.GLOBAL, udl.mAxisRef);
            // The obsolete UDL takes no direction, and its true flag ends up as mProjected.
            StructLoadBeamUDL old = (StructLoadBeamUDL)One<GH_StructLoad>(Solve(new ggLoadBeamUDL_OBSOLETE(), Case(), new GH_Beam(beam), new GH_Number(3), null, new GH_Boolean(true), new GH_Boolean(false), new GH_Integer(0))).Value;
            Assert.True(old.mProjected);
            Assert.Equal(AxisReference.GLOBAL, old.mAxisRef);
            Assert.Equal(3, old.mLoad);
            // A point load at 0.25 of the length with value 5 is expected as Position -0.25 and
            // load 5000, with a local axis reference.
            StructLoadBeamPoint p = (StructLoadBeamPoint)One<GH_StructLoad>(Solve(new ggLoadBeamConcentratedForce(), Case(), new GH_Beam(beam), new GH_Number(0.25), new GH_Number(5), null, new GH_Boolean(true), null, new GH_String("P"))).Value;
            Assert.Equal(-0.25, p.Position);
            Assert.Equal(5000, p.mLoad, 6);
            Assert.Equal(AxisReference.LOCAL, p.mAxisRef);
            // A position of 2 falls outside 0 to 1 and is refused.
            Assert.Contains("between 0 to 1", Errors(Solve(new ggLoadBeamConcentratedForce(), Case(), new GH_Beam(beam), new GH_Number(2), new GH_Number(5))));
            // Only the three loads that solved are in LoadTotal; the refused one added nothing.
            Assert.Equal(3, m.Database.LoadTotal.Count);
        }

        [Fact]
        public void TemperatureAndDisplacementLoadsReachTheModel()
        {
            StructureAnalysisModel m = Model();
            // A temperature of 30 on element 2, with "sun" as its description.
            StructLoadBeamTemp t = (StructLoadBeamTemp)One<GH_StructLoad>(Solve(new ggLoadElementTemp(), Case(), new GH_StructElement(m.Database.Elements[2]), new GH_Number(30), new GH_String("sun"))).Value;
            Assert.Equal(2, t.mAppliedTo);
            Assert.Equal("sun", t.Description);
            StructLoadNodeDisp d = (StructLoadNodeDisp)One<GH_StructLoad>(Solve(new ggLoadNodeDisplacement(), Case(), Node(4), new GH_Vector(new Vector3d(0, 0, 0.01)))).Value;
            Assert.Equal(0.01, d.m_vDisplacement.Z);
            // Without a displacement vector the solve reports that there is no valid input.
            Assert.Contains("No valid input", Errors(Solve(new ggLoadNodeDisplacement(), Case(), Node(4))));
            Assert.Equal(2, m.Database.LoadTotal.Count);
        }

        [Fact]
        public void RestraintAndSupportComponentsSetOnlyTheirInputs()
        {
            Model();
            // The flags follow the name in order, so true in the first and third flag inputs sets
            // X and Z, while null leaves Y and ZZ false.
            StructNodeRestraint r = One<GH_NodeRestraint>(Solve(new ggNodeRestraint(), new GH_String("Pin"), new GH_Boolean(true), null, new GH_Boolean(true))).Value;
            Assert.True(r.X && !r.Y && r.Z && !r.ZZ);
            Assert.Equal("Pin", r.Name);
            // The obsolete restraint has no name input, so its sixth input is ZZ.
            StructNodeRestraint o = One<GH_NodeRestraint>(Solve(new ggNodeRestraint_OBSOLETE(), null, null, null, null, null, new GH_Boolean(true))).Value;
            Assert.True(o.ZZ && !o.X);
            // A name, six flags and six stiffnesses follow in order, so the fourth input is Z, the
            // eighth kX and the thirteenth kZZ.
            StructNodeSupport s = (StructNodeSupport)One<GH_NodeRestraint>(Solve(new ggNodeSupport(), null, null, null, new GH_Boolean(true), null, null, null, new GH_Number(1000), null, null, null, null, new GH_Number(7))).Value;
            Assert.True(s.Z);
            Assert.Equal(1000, s.kX);
            Assert.Equal(7, s.kZZ);
            // The obsolete support takes only the six stiffnesses, with kX first and kZZ sixth.
            StructNodeSupport so = One<GH_NodeSupport>(Solve(new ggNodeSupport_OBSOLETE(), new GH_Number(5), null, null, null, null, new GH_Number(9))).Value;
            Assert.Equal(5, so.kX);
            Assert.Equal(9, so.kZZ);
        }

        [Fact]
        public void NodeAttributesJoinRestraintAndSupport()
        {
            Model();
            StructNodeSupport sup = new StructNodeSupport { kY = 3 };
            // An X restraint and a support with kY 3 are joined into one StructNodeSupport that
            // holds both. The fifth input sets the low ID to 7.
            StructNodeAttributes a = One<GH_NodeAtts>(Solve(new ggMidasNodeAtts_OBSOLETE(), new GH_String("N"), new GH_NodeRestraint(new StructNodeRestraint(true, false, false, false, false, false)), new GH_NodeSupport(sup), null, new GH_Integer(7))).Value;
            StructNodeSupport joined = Assert.IsType<StructNodeSupport>(a.Restraint);
            Assert.True(joined.X);
            Assert.Equal(3, joined.kY);
            Assert.Equal(7, a.mLowID);
            Assert.Equal("N", a.Name);
        }

        [Fact]
        public void ReleaseAndBeamAttributesCarryTheirValues()
        {
            Model();
            // Three flags are given, and an unset flag stays false, as yy shows.
            StructElementRelease rel = One<GH_ElemRelease>(Solve(new ggMidasBeamRelease(), new GH_Boolean(true), null, null, null, new GH_Boolean(true), new GH_Boolean(true))).Value;
            Assert.True(rel.x && rel.zz && rel.xx && !rel.yy);
            // The release goes to the start of the beam. The Z axis is the fourth input, the group
            // the sixth and the end offset the seventh.
            StructElem.StructCurveElemAtts atts = One<GH_BeamAtts>(Solve(new ggMidasBeamAtts(), new GH_ElemRelease(rel), null, null, new GH_Vector(new Vector3d(0, 1, 0)), null, new GH_Integer(4), new GH_Number(0.5))).Value;
            // The same release instance is kept, not a copy, and the end release, left unset, has
            // x false.
            Assert.Same(rel, atts.mStart);
            Assert.False(atts.mEnd.x);
            Assert.Equal(4, atts.mGroup);
            Assert.Equal(new Vector3d(0, 1, 0), atts.mZAxis);
            Assert.Equal(0.5, atts.mEndOffset);
        }

        [Fact]
        public void DecomposeBeamGivesItsIdCurveNodesPlaneAndNames()
        {
            StructureAnalysisModel m = Model();
            StructElem e = m.Database.Elements[1];
            e.Name = "B1";
            // Outputs in order are the ID, curve, start node, end node, plane and name. Element 1
            // runs from node 1 to node 2, ends at (5, 0, 0) and lies along the X axis.
            ggMidasDecomposeBeam c = Solve(new ggMidasDecomposeBeam(), new GH_Beam(e));
            Assert.Equal(1, One<GH_Integer>(c, 0).Value);
            Assert.Equal(new Point3d(5, 0, 0), One<GH_Curve>(c, 1).Value.PointAtEnd);
            Assert.Equal(1, One<GH_StructPointRef>(c, 2).Value.ID);
            Assert.Equal(2, One<GH_StructPointRef>(c, 3).Value.ID);
            Assert.Equal(Vector3d.XAxis, One<GH_Plane>(c, 4).Value.XAxis);
            Assert.Equal("B1", One<GH_String>(c, 5).Value);
        }

        [Fact]
        public void GroupsAndLinksGoIntoTheModelAndLeaveOnClear()
        {
            StructureAnalysisModel m = Model();
            // A group of nodes 1 and 2 and element 2. Each list is stored as IDs, each followed by
            // a space.
            ggCreateGroup g = Solve(new ggCreateGroup(), new GH_String("G"), new List<IGH_Goo> { Node(1), Node(2) }, new List<IGH_Goo> { new GH_StructFiniteElement(m.Database.Elements[2]) });
            Assert.Equal("", Errors(g));
            StructList list = One<GH_List>(g).Value;
            Assert.Equal("1 2 ", list.mNodeList);
            Assert.Equal("2 ", list.mElementList);
            Assert.Same(list, m.Database.Lists[list.ID]);
            // With the flag false and stiffness 500, the link is tension only, and its ToString
            // gives eleven comma-separated fields. The second node becomes the slave.
            ggCreateElasticLinkCompressionTension l = Solve(new ggCreateElasticLinkCompressionTension(), Node(1), Node(3), new GH_Boolean(false), new GH_Number(500), new GH_String("L"));
            ElasticLinkAxial link = (ElasticLinkAxial)One<GH_StructObj>(l).Value;
            Assert.Equal("Tension_Only_Link", link.mType);
            Assert.Equal(11, link.ToString().Split(',').Length);
            Assert.Equal(3, link.mSlaveID);
            Assert.Same(link, m.Database.Constraints[link.ID]);
            // A true flag with stiffness 0 yields an empty first output.
            Assert.Empty(Out(Solve(new ggCreateElasticLinkCompressionTension(), Node(1), Node(3), new GH_Boolean(true), new GH_Number(0)), 0));
            // Clearing both components must empty the model's lists and constraints.
            g.ClearData();
            l.ClearData();
            Assert.Empty(m.Database.Lists);
            Assert.Empty(m.Database.Constraints);
        }

        [Fact]
        public void StageInputsMakeTheirStageParts()
        {
            Model();
            // Stage loads named Dead with the flag false print as Dead(inactive).
            ConstructionStageLoads loads = One<GH_StructStageLoads>(Solve(new ggLoadConstructionStageLoads(), new GH_String("Dead"), new GH_Boolean(false))).Value;
            Assert.Equal("Dead(inactive)", loads.ToString());
            GH_List list = new GH_List(new StructList(1, "Slab", new[] { 1 }, new int[0]));
            // Activation prints the list name, then <, then the integer; deactivation uses >
            // instead. The integer must lie in 0 to 100, so 101 is refused.
            Assert.Equal("Slab<2", One<GH_StructStageActivationElement>(Solve(new ggLoadConstructionStageActivationElement(), list, new GH_Integer(2))).Value.ToString());
            Assert.Equal("Slab>3", One<GH_StructStageDeactivationElement>(Solve(new ggLoadConstructionStageDeactivationElement(), list, new GH_Integer(3))).Value.ToString());
            Assert.Contains("0 to 100", Errors(Solve(new ggLoadConstructionStageDeactivationElement(), list, new GH_Integer(101))));
            // A boundary named BC1 with the flag false prints as BC1-.
            Assert.Equal("BC1-", One<GH_StructStageActivationBoundary>(Solve(new ggLoadConstructionStageActivationBoundary(), new GH_String("BC1"), new GH_Boolean(false))).Value.ToString());
        }

        [Fact]
        public void MissingAndWrongInputsStopTheSolve()
        {
            Model();
            // A node with no case input fails data collection.
            ggLoadNode missing = Solve(new ggLoadNode(), Node(2));
            Assert.Contains("failed to collect data", Errors(missing));
            // A string where the element should be fails the cast and leaves the first output
            // empty.
            ggLoadBeamUDL wrong = Solve(new ggLoadBeamUDL(), Case(), new GH_String("beam"), new GH_Number(1));
            Assert.Contains("Invalid cast", Errors(wrong));
            Assert.Empty(Out(wrong, 0));
        }

        /// <summary>
        /// A subclass through which the test calls the param's menu-close and key-down handlers
        /// directly.
        /// </summary>
        private class Release : ggMidasParamBeamRelease
        {
            internal void CloseThenEscape()
            {
                Menu_LoftOptionsClosed(null, System.EventArgs.Empty);
                Menu_LoftOptionsKeyDown(null, new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Escape));
            }
        }

        [Fact]
        public void ParamsKeepTheirDataAndRestoreItOnEscape()
        {
            Model();
            Release p = new Release();
            GH_ElemRelease first = new GH_ElemRelease(new StructElementRelease(true, false, false, false, false, false));
            // The starting persistent release has only x set.
            p.SetPersistentData(first);
            System.Windows.Forms.ToolStripDropDown menu = new System.Windows.Forms.ContextMenuStrip();
            Assert.True(p.AppendMenuItems(menu));
            // The menu may close before the Escape key reaches it.
            p.CloseThenEscape();
            // After the close and the Escape, the persistent release still has x set.
            Assert.True(p.PersistentData.get_FirstItem(true).Value.x);
            // The prompt succeeds and replaces the data with a release whose x is false.
            Assert.Equal(GH_GetterResult.success, p.PromptSingular());
            Assert.False(p.PersistentData.get_FirstItem(true).Value.x);
            // The restraint param starts with X, Y and Z set. Its prompt is cancelled, and Z stays
            // set in the persistent data.
            ggMidasParamNodeRestraint r = new ggMidasParamNodeRestraint();
            r.SetPersistentData(new GH_NodeRestraint(new StructNodeRestraint(true, true, true, false, false, false)));
            Assert.True(r.AppendMenuItems(menu));
            Assert.Equal(GH_GetterResult.cancel, r.PromptSingular());
            Assert.True(r.PersistentData.get_FirstItem(true).Value.Z);
        }
    }
}
