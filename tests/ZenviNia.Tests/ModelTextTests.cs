using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Xunit;
using ZenviNia.Structure;

namespace ZenviNia.Tests
{
    public class ModelTextTests
    {
        internal static StructureAnalysisModel Parse(string file)
        {
            RhinoDoc.CreateHeadless(null);
            StructureAnalysisModel m = new StructureAnalysisModel();
            List<string> log = new List<string>();
            Assert.True(m.ParseText(File.ReadAllLines(Path.Combine("Data", file)).ToList(), StructObj.STATUS.ACTIVE, true, ref log));
            return m;
        }

        [Fact]
        public void ParseTextReadsNodesElementsSectionsAnd2DProperties()
        {
            StructureAnalysisModel m = Parse("model.txt");
            Assert.Equal(4, m.Database.Nodes.Count);
            Assert.Equal(new Rhino.Geometry.Point3d(5, 4, 0), m.Database.Nodes[3].LocalPoint);
            Assert.Equal(new[] { 2, 3 }, m.Database.Elements[2].Nodes);
            Assert.Equal(1, m.Database.Elements[2].m_prop);
            Assert.Equal("IPE200", m.Database.Sections[1].Name);
            Assert.Equal("Slab200", m.Database.S2Dpropes[1].Name);
        }
    }
}
