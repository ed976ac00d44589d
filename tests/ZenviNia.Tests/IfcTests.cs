using System.IO;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.STEP;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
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
            StructureAnalysisModel m = TestHost.Parse("*NODES\tx", "1\t0\t0\t0", "2\t0\t0\t3", "3\t4\t0\t3", "4\t4\t0\t0", "5\t0\t2\t3",
                "*ELEMENTS\tx", "1\tB\t1\t1\t1\t2", "2\tB\t1\t1\t2\t3", "3\tB\t1\t1\t3\t4");
            m.Information.Title = "Frame";
            m.Database.Nodes[1].Restraint = new StructNodeRestraint(true, true, true, false, false, false);
            m.Database.Nodes[1].Name = "Base";
            m.Database.Nodes[4].Restraint = new StructNodeRestraint(true, true, true, true, true, true);
            m.Database.addElement(new StructElem(4, 0, new[] { 2, 3, 5 }) { Name = "Plate" });
            m.Database.Cases.Add(new StructLoadCase(1, "Dead", StructLoadCase.TYPE.DEAD, false));
            m.Database.LoadTotal.Add(new StructLoadNode(2, 1, 0, new Vector3d(0, 0, -10000), Vector3d.Zero) { ID = 1 });
            return m;
        }

        private static string Export(StructureAnalysisModel m)
        {
            string path = TestHost.Temp("model.ifc");
            Assert.True(m.ToDatabaseIfc(ModelView.Ifc4NotAssigned, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(path));
            return path;
        }

        [Fact]
        public void ExportWritesTheModelsEntitiesAsIsoText()
        {
            TestHost.NewDoc();
            string[] lines = File.ReadAllLines(Export(Small()));
            Assert.Equal("ISO-10303-21;", lines[0]);
            Assert.Contains("FILE_SCHEMA(('IFC4'));", lines);
            Assert.Equal("END-ISO-10303-21;", lines.Last());
            Assert.Contains(lines, l => l.Contains("=IFCPROJECT(") && l.Contains("'Frame'"));
            Assert.Equal(5, lines.Count(l => l.Contains("=IFCSTRUCTURALPOINTCONNECTION(")));
            Assert.Contains(lines, l => l.Contains("=IFCBOUNDARYNODECONDITION('Base',IFCBOOLEAN(.T.),IFCBOOLEAN(.T.),IFCBOOLEAN(.T.),$,$,$);"));
            Assert.Equal(3, lines.Count(l => l.Contains("=IFCSTRUCTURALCURVEMEMBER(")));
            Assert.Single(lines, l => l.Contains("=IFCSTRUCTURALSURFACEMEMBER("));
            Assert.Contains(lines, l => l.Contains("=IFCSTRUCTURALLOADCASE(") && l.Contains(".PERMANENT_G.,.DEAD_LOAD_G."));
            Assert.Contains(lines, l => l.Contains("=IFCSTRUCTURALLOADSINGLEFORCE($,0.,0.,-10000.,0.,0.,0.);"));
            Assert.Contains(lines, l => l.Contains("=IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.);"));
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
            Assert.Equal(source.Database.Nodes.Select(n => n.LocalPoint), back.Database.Nodes.Select(n => n.LocalPoint));
            Assert.Equal(source.Database.Nodes[1].Guid == System.Guid.Empty ? back.Database.Nodes[1].Guid : source.Database.Nodes[1].Guid, back.Database.Nodes[1].Guid);
            Assert.Equal(source.Database.Elements.Select(e => e.Nodes), back.Database.Elements.Select(e => e.Nodes));
            StructNodeRestraint pin = back.Database.Nodes[1].Restraint;
            Assert.True(pin.X && pin.Y && pin.Z && !pin.XX);
            Assert.Equal("Base", back.Database.Nodes[1].Name);
            Assert.True(back.Database.Nodes[4].Restraint.ZZ);
            Assert.Null(back.Database.Nodes[2].Restraint);
            StructLoadCase lc = Assert.Single(back.Database.Cases);
            Assert.Equal(StructLoadCase.TYPE.DEAD, lc.mType);
            StructLoadNode load = Assert.IsType<StructLoadNode>(Assert.Single(back.Database.LoadTotal));
            Assert.Equal(2, load.mAppliedTo);
            Assert.Equal(-10000, load.m_vLoad.Z);
        }

        [Fact]
        public void AFileThatIsNotIfcIsRefusedAndOneWithoutProjectHasNoContext()
        {
            string text = TestHost.Temp("not.ifc");
            File.WriteAllText(text, "*NODES\t1\n");
            Assert.Throws<InvalidDataException>(() => new DatabaseIfc(text));
            string noProject = TestHost.Temp("noproject.ifc");
            File.WriteAllText(noProject, "ISO-10303-21;\nHEADER;\nENDSEC;\nDATA;\n#1=IFCCARTESIANPOINT((0.,0.,0.));\n#2=IFCUNKNOWNTHING('x');\nENDSEC;\nEND-ISO-10303-21;\n");
            DatabaseIfc db = new DatabaseIfc(noProject);
            Assert.Null(db.Context);
            Assert.IsType<IfcCartesianPoint>(db[1]);
        }

        [Fact]
        public void StepValuesKeepQuotesTextBeyondAsciiAndGlobalIds()
        {
            string s = ParserSTEP.StringToString("it's 5°");
            Assert.Equal("'it''s 5\\X2\\00B0\\X0\\'", s);
            Assert.Equal("it's 5°", ParserSTEP.ParseArguments(s)[0]);
            Assert.Equal("1.", ParserSTEP.DoubleToString(1));
            Assert.Equal("1.E-05", ParserSTEP.DoubleToString(0.00001));
            System.Guid g = System.Guid.NewGuid();
            string id = ParserSTEP.EncodeGuid(g);
            Assert.Equal(22, id.Length);
            Assert.Equal(g, ParserSTEP.DecodeGuid(id));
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
