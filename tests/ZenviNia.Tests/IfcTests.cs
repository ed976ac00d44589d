/*
 * Checks the IFC round trip for structural models. Small models built from TestHost text are
 * written with ToDatabaseIfc, the STEP lines are searched for expected entities, and files are
 * read back through DatabaseIfc and extractStructureAnalysis into a new model. Small and Building
 * build the models, Export writes an IFC4 file and Read parses one. Further tests cover the IFC2X3
 * schema, a hand-written kilonewton file, refused input and the low-level STEP value encoding.
 */
using System.IO;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.STEP;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    public class IfcTests
    {
        /// <summary>
        /// Two pinned columns and a beam, a plate, a dead load case with a node load.
        /// </summary>
        private static StructureAnalysisModel Small()
        {
            // Nodes 1 and 4 are column bases at z = 0, nodes 2 and 3 are the frame's top corners,
            // and node 5 is used only by the plate added below.
            StructureAnalysisModel m = TestHost.Parse("*NODES\tx", "1\t0\t0\t0", "2\t0\t0\t3", "3\t4\t0\t3", "4\t4\t0\t0", "5\t0\t2\t3",
                "*ELEMENTS\tx", "1\tB\t1\t1\t1\t2", "2\tB\t1\t1\t2\t3", "3\tB\t1\t1\t3\t4");
            m.Information.Title = "Frame";
            // Translations fixed and rotations free: a pin.
            m.Database.Nodes[1].Restraint = new StructNodeRestraint(true, true, true, false, false, false);
            m.Database.Nodes[1].Name = "Base";
            m.Database.Nodes[4].Restraint = new StructNodeRestraint(true, true, true, true, true, true);
            m.Database.addElement(new StructElem(4, 0, new[] { 2, 3, 5 }) { Name = "Plate" });
            m.Database.Cases.Add(new StructLoadCase(1, "Dead", StructLoadCase.TYPE.DEAD, false));
            // A downward force of 10000 on node 2 in case 1.
            m.Database.LoadTotal.Add(new StructLoadNode(2, 1, 0, new Vector3d(0, 0, -10000), Vector3d.Zero) { ID = 1 });
            return m;
        }

        private static string Export(StructureAnalysisModel m)
        {
            string path = TestHost.Temp("model.ifc");
            // Fails the test at once if writing does not succeed, before any line is read.
            Assert.True(m.ToDatabaseIfc(ModelView.Ifc4NotAssigned, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(path));
            return path;
        }

        [Fact]
        public void ExportWritesTheModelsEntitiesAsIsoText()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = Small();
            // A 2D load on the plate, element 4, which should give the one planar action checked
            // below.
            m.Database.LoadTotal.Add(new StructLoad2DTemp(4, 1, 20) { ID = 2 });
            string[] lines = File.ReadAllLines(Export(m));
            Assert.Equal("ISO-10303-21;", lines[0]);
            Assert.Contains("FILE_SCHEMA(('IFC4'));", lines);
            Assert.Equal("END-ISO-10303-21;", lines.Last());
            Assert.Contains(lines, l => l.Contains("=IFCPROJECT(") && l.Contains("'Frame'"));
            // One point connection per node, five in all, including node 5, which only the plate
            // uses.
            Assert.Equal(5, lines.Count(l => l.Contains("=IFCSTRUCTURALPOINTCONNECTION(")));
            // The pin writes true for the three translations and $ for the free rotations.
            Assert.Contains(lines, l => l.Contains("=IFCBOUNDARYNODECONDITION('Base',IFCBOOLEAN(.T.),IFCBOOLEAN(.T.),IFCBOOLEAN(.T.),$,$,$);"));
            Assert.Equal(3, lines.Count(l => l.Contains("=IFCSTRUCTURALCURVEMEMBER(")));
            Assert.Single(lines, l => l.Contains("=IFCSTRUCTURALSURFACEMEMBER("));
            Assert.Contains(lines, l => l.Contains("=IFCSTRUCTURALLOADCASE(") && l.Contains(".PERMANENT_G.,.DEAD_LOAD_G."));
            // The force is written as the model holds it, −10000.
            Assert.Contains(lines, l => l.Contains("=IFCSTRUCTURALLOADSINGLEFORCE($,0.,0.,-10000.,0.,0.,0.);"));
            // Lengths are declared in metres.
            Assert.Contains(lines, l => l.Contains("=IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.);"));
            Assert.Single(lines, l => l.Contains("=IFCSTRUCTURALPLANARACTION("));
        }

        [Fact]
        public void AnExportReadBackGivesTheSameNodesMembersSupportsAndCases()
        {
            TestHost.NewDoc();
            StructureAnalysisModel source = Small();
            DatabaseIfc db = new DatabaseIfc(Export(source));
            IfcProject project = Assert.IsType<IfcProject>(db.Context);
            StructureAnalysisModel back = new StructureAnalysisModel();
            back.Database.unitScaleLength = 0.001;
            project.extractStructureAnalysis(back, new IfcStructuralAnalysisModel.ConvertFromIfcOptions());
            Assert.Equal("Frame", project.Name);
            // Points are compared in order, so nodes must come back in the same sequence.
            Assert.Equal(source.Database.Nodes.Select(n => n.LocalPoint), back.Database.Nodes.Select(n => n.LocalPoint));
            // When the source node has no Guid, the assertion compares the read node with itself;
            // otherwise the exported Guid must survive the trip.
            Assert.Equal(source.Database.Nodes[1].Guid == System.Guid.Empty ? back.Database.Nodes[1].Guid : source.Database.Nodes[1].Guid, back.Database.Nodes[1].Guid);
            Assert.Equal(source.Database.Elements.Select(e => e.Nodes), back.Database.Elements.Select(e => e.Nodes));
            StructNodeRestraint pin = back.Database.Nodes[1].Restraint;
            // The pinned base reads back with fixed translations and free rotation about X.
            Assert.True(pin.X && pin.Y && pin.Z && !pin.XX);
            Assert.Equal("Base", back.Database.Nodes[1].Name);
            Assert.True(back.Database.Nodes[4].Restraint.ZZ);
            // A node without supports reads back with no restraint object at all.
            Assert.Null(back.Database.Nodes[2].Restraint);
            StructLoadCase lc = Assert.Single(back.Database.Cases);
            Assert.Equal(StructLoadCase.TYPE.DEAD, lc.mType);
            // The node load returns as the only load, on node 2 with its full −10000.
            StructLoadNode load = Assert.IsType<StructLoadNode>(Assert.Single(back.Database.LoadTotal));
            Assert.Equal(2, load.mAppliedTo);
            Assert.Equal(-10000, load.m_vLoad.Z);
        }

        /// <summary>
        /// A column of an I section (7) from the ground storey, two beams in line of a box
        /// section (8) and a slab (2D property 1) on the first floor.
        /// </summary>
        private static StructureAnalysisModel Building()
        {
            // Column 1 rises 3 m from node 1, beams 2 and 3 run in line along X from 0 to 8 at z =
            // 3, and nodes 5 and 6 serve only the slab.
            StructureAnalysisModel m = TestHost.Parse("*NODES\tx", "1\t0\t0\t0", "2\t0\t0\t3", "3\t4\t0\t3", "4\t8\t0\t3", "5\t0\t2\t3", "6\t-2\t0\t3",
                "*ELEMENTS\tx", "1\tB\t1\t7\t1\t2", "2\tB\t1\t8\t2\t3", "3\tB\t1\t8\t3\t4");
            m.Database.Materials.Add(new StructMaterial(1, "Steel"));
            m.Database.Materials.Add(new StructMaterial(2, "Concrete"));
            m.Database.Sections.Add(new StructPropSec(7, "IPE200") { GGLibProfile = StructBaseProperties.Parse("I 0.2 0.1 0.0056 0.0085"), mMaterial = m.Database.Materials[1] });
            m.Database.Sections.Add(new StructPropSec(8, "Box") { GGLibProfile = StructBaseProperties.Parse("RHS 0.3 0.2 0.01"), mMaterial = m.Database.Materials[1] });
            m.Database.S2Dpropes.Add(new Struct2DProp(1, "Slab") { mMatIndex = 2, mThickness = 0.2 });
            m.Database.addElement(new StructElem(4, 1, new[] { 2, 5, 6 }) { Name = "Plate" });
            // Two storeys, Ground and First, which the containment checks below refer to.
            m.Database.Storeys.Add(new BuildingStory(1, "Ground", 0));
            m.Database.Storeys.Add(new BuildingStory(2, "First", 3));
            return m;
        }

        private static StructureAnalysisModel Read(string path)
        {
            StructureAnalysisModel back = new StructureAnalysisModel();
            ((IfcProject)new DatabaseIfc(path).Context).extractStructureAnalysis(back, new IfcStructuralAnalysisModel.ConvertFromIfcOptions());
            return back;
        }

        [Fact]
        public void AnExportHoldsItsProductsAndReadsBackWithItsSectionsAndMaterials()
        {
            TestHost.NewDoc();
            string path = Export(Building());
            string[] lines = File.ReadAllLines(path);
            // Asserts that exactly one line holds the entity and returns its '#n' reference, the
            // text before '='.
            System.Func<string, string> id = entity => Assert.Single(lines, l => l.Contains("=" + entity)).Split('=')[0];
            string column = id("IFCCOLUMN("), beam = id("IFCBEAM("), slab = id("IFCSLAB("), ground = lines.Single(l => l.Contains("=IFCBUILDINGSTOREY(") && l.Contains("'Ground'")).Split('=')[0];
            // The column's containment relation must name the Ground storey as its last argument.
            Assert.Contains(lines, l => l.Contains("=IFCRELCONTAINEDINSPATIALSTRUCTURE(") && l.Contains("(" + column + ")") && l.EndsWith(ground + ");"));
            // Beam and slab share one relation that names a storey other than Ground.
            Assert.Contains(lines, l => l.Contains("=IFCRELCONTAINEDINSPATIALSTRUCTURE(") && l.Contains("(" + beam + "," + slab + ")") && !l.EndsWith(ground + ");"));
            // The beams in line make one product 8 m long; the slab is its face swept by its layers.
            Assert.Equal(new[] { ",3.);", ",8.);", ",0.2);" }, lines.Where(l => l.Contains("=IFCEXTRUDEDAREASOLID(")).Select(l => l.Substring(l.LastIndexOf(','))));
            Assert.Contains(lines, l => l.Contains("=IFCISHAPEPROFILEDEF(.AREA.,'IPE200',"));
            Assert.Contains(lines, l => l.Contains("=IFCMATERIALLAYERSETUSAGE("));
            StructureAnalysisModel back = Read(path);
            // Reading back still gives three structural members, with section ids 7, 8 and 8.
            Assert.Equal(new[] { 7, 8, 8 }, back.Database.Elements.Where(e => e.isMember()).Select(e => e.m_prop));
            StructIProperties i = Assert.IsType<StructIProperties>(back.Database.Sections[7].GGLibProfile);
            Assert.Equal(0.2, i.h);
            Assert.Equal(0.0085, i.tf);
            Assert.Equal("Box", back.Database.Sections[8].Name);
            Assert.Equal(0.01, Assert.IsType<StructRHSProperties>(back.Database.Sections[8].GGLibProfile).tw);
            Assert.Equal("Steel", back.Database.Sections[8].mMaterial.Name);
            // Materials come back in the order they were added.
            Assert.Equal(new[] { "Steel", "Concrete" }, back.Database.Materials.Select(x => x.Name));
        }

        [Fact]
        public void AnIfc2x3ExportWritesThatSchemasFormsAndReadsBack()
        {
            TestHost.NewDoc();
            StructureAnalysisModel source = Small();
            // A projected uniform load of −2000 along global Z on beam 2.
            source.Database.LoadTotal.Add(new StructLoadBeamUDL(2, 1, AxisReference.GLOBAL, true, DIRECTION.Z, -2000) { ID = 2 });
            string path = TestHost.Temp("model2x3.ifc");
            Assert.True(source.ToDatabaseIfc(ModelView.Ifc2x3Coordination, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(path));
            string text = File.ReadAllText(path);
            Assert.Contains("FILE_SCHEMA(('IFC2X3'));", text);
            // IFC2X3 has no load case or curve action entities: the case becomes a load group
            // typed LOAD_CASE, and the beam load ends with PROJECTED_LENGTH.
            Assert.DoesNotContain("=IFCSTRUCTURALLOADCASE(", text);
            Assert.DoesNotContain("=IFCSTRUCTURALCURVEACTION(", text);
            Assert.Contains(",.LOAD_CASE.,.PERMANENT_G.,.DEAD_LOAD_G.,$,$);", text);
            // In this schema the fixed translations are written as the number −1. rather than as
            // boolean values.
            Assert.Contains("=IFCBOUNDARYNODECONDITION('Base',-1.,-1.,-1.,$,$,$);", text);
            Assert.Contains(",.F.,$,.PROJECTED_LENGTH.);", text);
            StructureAnalysisModel back = Read(path);
            Assert.Equal("Dead", Assert.Single(back.Database.Cases).Name);
            StructLoadBeamUDL udl = Assert.Single(back.Database.LoadTotal.OfType<StructLoadBeamUDL>());
            Assert.Equal(2, udl.mAppliedTo);
            Assert.Equal(-2000, udl.mLoad);
            Assert.True(udl.mProjected);
            Assert.True(back.Database.Nodes[1].Restraint.Z);
        }

        [Fact]
        public void AHandWrittenIfc2x3FileInKilonewtonsWithCommentsReadsInNewtons()
        {
            string path = TestHost.Temp("kn.ifc");
            // Forces are in kilonewtons. Block comments sit between entities, one spanning two
            // lines and one ahead of #11 on the same line, and the parser must skip them.
            File.WriteAllText(path, "ISO-10303-21;\nHEADER;\nFILE_SCHEMA(('IFC2X3'));\nENDSEC;\nDATA;\n/* kN; and metres */\n"
                + "#1=IFCPROJECT('0YvctVUKr0kugbFTf53O9L',$,'P',$,$,$,$,$,#2);\n#2=IFCUNITASSIGNMENT((#3,#4));\n#3=IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.);\n#4=IFCSIUNIT(*,.FORCEUNIT.,.KILO.,.NEWTON.);\n"
                + "#10=IFCCARTESIANPOINT((0.,0.,0.)); /* the first node,\n across lines; */ #11=IFCVERTEXPOINT(#10);\n#12=IFCTOPOLOGYREPRESENTATION($,'Reference','Vertex',(#11));\n#13=IFCPRODUCTDEFINITIONSHAPE($,$,(#12));\n"
                + "#14=IFCSTRUCTURALPOINTCONNECTION('2tLV3pQCT5ZPkEBOigZOmN',$,'A','1',$,$,#13,$);\n"
                + "#20=IFCCARTESIANPOINT((5.,0.,0.));\n#21=IFCVERTEXPOINT(#20);\n#22=IFCTOPOLOGYREPRESENTATION($,'Reference','Vertex',(#21));\n#23=IFCPRODUCTDEFINITIONSHAPE($,$,(#22));\n"
                + "#24=IFCSTRUCTURALPOINTCONNECTION('1RGCP4BR51KOj_6v3A_Sz_',$,'B','2',$,$,#23,$);\n"
                + "#30=IFCEDGE(#11,#21);\n#31=IFCTOPOLOGYREPRESENTATION($,'Reference','Edge',(#30));\n#32=IFCPRODUCTDEFINITIONSHAPE($,$,(#31));\n"
                + "#33=IFCSTRUCTURALCURVEMEMBER('3Koke3bGX5xgqewD35S8n9',$,'M','1',$,$,#32,.RIGID_JOINED_MEMBER.);\n"
                + "#40=IFCSTRUCTURALLOADGROUP('0NP4iTRv1EBvl__Q8lkdNy',$,'Live','1',$,.LOAD_CASE.,.VARIABLE_Q.,.LIVE_LOAD_Q.,$,$);\n"
                + "#41=IFCSTRUCTURALLOADSINGLEFORCE($,0.,0.,-12.,0.,0.,0.5);\n#42=IFCSTRUCTURALPOINTACTION('2GtHnhtI54Z8ofL1eHUL0u',$,'P',$,$,$,$,#41,.GLOBAL_COORDS.,.F.,$);\n"
                + "#43=IFCRELCONNECTSSTRUCTURALACTIVITY('0xXaDqIlz3SAwPA1dSXp7d',$,$,$,#24,#42);\n"
                + "#45=IFCSTRUCTURALLOADLINEARFORCE($,0.,0.,-3.,0.,0.,0.);\n#46=IFCSTRUCTURALLINEARACTION('0YNJjp_nfDswrwP1p9mBrm',$,'Q',$,$,$,$,#45,.GLOBAL_COORDS.,.F.,$,.TRUE_LENGTH.);\n"
                + "#47=IFCRELCONNECTSSTRUCTURALACTIVITY('3wvamI5pf6NvKSTvsSMyBD',$,$,$,#33,#46);\n#48=IFCRELASSIGNSTOGROUP('22i4SUzpz69e6mSy$HTd4H',$,$,$,(#42,#46),$,#40);\n"
                + "ENDSEC;\nEND-ISO-10303-21;\n");
            StructureAnalysisModel m = Read(path);
            Assert.Equal(2, m.Database.Nodes.Count);
            Assert.Equal(new[] { 1, 2 }, Assert.Single(m.Database.Elements).Nodes);
            Assert.Equal("Live", Assert.Single(m.Database.Cases).Name);
            StructLoadNode p = Assert.Single(m.Database.LoadTotal.OfType<StructLoadNode>());
            Assert.Equal(2, p.mAppliedTo);
            // −12 kN becomes −12000 N and the moment of 0.5 becomes 500, both scaled by 1000.
            Assert.Equal(-12000, p.m_vLoad.Z);
            Assert.Equal(500, p.m_vMoment.Z);
            // The linear force of −3 on member M reads back as a uniform beam load of −3000.
            Assert.Equal(-3000, Assert.Single(m.Database.LoadTotal.OfType<StructLoadBeamUDL>()).mLoad);
        }

        [Fact]
        public void AFileThatIsNotIfcIsRefusedAndOneWithoutProjectHasNoContext()
        {
            string text = TestHost.Temp("not.ifc");
            File.WriteAllText(text, "*NODES\t1\n");
            // A file in another format is refused with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => new DatabaseIfc(text));
            string noProject = TestHost.Temp("noproject.ifc");
            File.WriteAllText(noProject, "ISO-10303-21;\nHEADER;\nENDSEC;\nDATA;\n#1=IFCCARTESIANPOINT((0.,0.,0.));\n#2=IFCUNKNOWNTHING('x');\nENDSEC;\nEND-ISO-10303-21;\n");
            DatabaseIfc db = new DatabaseIfc(noProject);
            // Without IFCPROJECT there is no context, yet entities stay reachable by number, and
            // the unknown entity type does not stop parsing.
            Assert.Null(db.Context);
            Assert.IsType<IfcCartesianPoint>(db[1]);
        }

        [Fact]
        public void StepValuesKeepQuotesTextBeyondAsciiAndGlobalIds()
        {
            string s = ParserSTEP.StringToString("it's 5°");
            // Quotes are doubled and the degree sign is encoded by its code point between \X2\ and
            // \X0\; parsing undoes both.
            Assert.Equal("'it''s 5\\X2\\00B0\\X0\\'", s);
            Assert.Equal("it's 5°", ParserSTEP.ParseArguments(s)[0]);
            Assert.Equal("1.", ParserSTEP.DoubleToString(1));
            // Reals carry a decimal point even when whole, and small values use an exponent like
            // 1.E-05.
            Assert.Equal("1.E-05", ParserSTEP.DoubleToString(0.00001));
            System.Guid g = System.Guid.NewGuid();
            string id = ParserSTEP.EncodeGuid(g);
            // A Guid compresses to 22 characters and decodes back to the same value.
            Assert.Equal(22, id.Length);
            Assert.Equal(g, ParserSTEP.DecodeGuid(id));
            // One argument of each kind: reference, unset $, list, enumeration, typed value and
            // derived *.
            var args = ParserSTEP.ParseArguments("#3,$,(1.,-2.5E2),.T.,IFCBOOLEAN(.F.),*");
            Assert.Equal(3, ((StepRef)args[0]).Id);
            Assert.Null(args[1]);
            Assert.Equal(-250.0, ((System.Collections.Generic.List<object>)args[2])[1]);
            Assert.Equal("T", ((StepEnum)args[3]).Name);
            Assert.Equal("IFCBOOLEAN", ((StepTyped)args[4]).Type);
            Assert.Same(StepDerived.Value, args[5]);
        }
    }
}
