/*
 * Checks that, with no licence granted, each gated helper on ggGHUtil throws with the same message
 * and leaves the model untouched. BakeFromIFC instead reports the refusal through its message, and
 * the licence service refuses requests.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void EveryLicencedModelCallStopsAtTheCheck()
        {
            TestHost.NewDoc();
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            // Each call is wrapped so Assert.Throws can run it; together they cover allocation,
            // node transforms, and IFC export and import.
            Action[] gated =
            {
                () => ggGHUtil.allocateLoadCase(new StructLoadCase(1, "D", StructLoadCase.TYPE.DEAD, false)),
                () => ggGHUtil.allocateStage(new StructStage("S", 1)),
                () => ggGHUtil.allocateMaterial(new StructMaterial(0, "S")),
                () => ggGHUtil.allocate2dProp(new Struct2DProp(0, "P")),
                () => ggGHUtil.allocateSection("R 0.2 0.1", "R", null, new StructPropSec.Parameters()),
                () => ggGHUtil.allocateLine(1, 2, Point3d.Unset, Point3d.Unset, null, new Structure.Elements.LineAttributes()),
                () => ggGHUtil.TransformNode(m.Database.Nodes[1], 1, Transform.Identity, 0.001),
                () => ggGHUtil.ExportToIFC(ModelView.Ifc4NotAssigned),
                () => { string log = ""; ggGHUtil.ConvertFromIFC(new DatabaseIfc(ModelView.Ifc4NotAssigned), true, null, ref log); },
            };
            foreach (Action call in gated)
                Assert.Contains("No licence has been granted", Assert.Throws<Exception>(call).Message);
            string msg = "";
            Assert.False(ggGHUtil.BakeFromIFC(new DatabaseIfc(ModelView.Ifc4NotAssigned), true, "", null, ref msg));
            Assert.Contains("No licence has been granted", msg);
            // The refused calls must not have added the load case or the section named R.
            Assert.Empty(m.Database.Cases);
            Assert.DoesNotContain(m.Database.Sections, s => s.Name == "R");
        }

        [Fact]
        public void TheServiceRefusesEveryRequest()
        {
            string msg = "";
            Assert.Equal(LicenseManager.Status.Refused, LicenseManager.Instance.requestLicense(ref msg));
            Assert.Equal("The licence service refused: No licence server is available", msg);
            // A profile check after the refusal must not report a valid licence.
            Assert.NotEqual(LicenseManager.Status.Valid, LicenseManager.Instance.checkProfileLicense(ref msg));
        }
    }
}
