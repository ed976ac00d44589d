using System;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel.Attributes;
using Rhino.Geometry;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Grasshopper component that pairs a description with a flag into a staged-load definition for
    /// use as start or increment loads of a construction stage.
    /// </summary>
    public class ggLoadConstructionStageLoads : ggGHComp
    {
        public ggLoadConstructionStageLoads() : base(_materialProperties.bdh, _materialProperties.bik, _materialProperties.bde, _materialProperties.beh, _materialProperties.bil) { }
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return Grasshopper.Kernel.GH_Exposure.primary; } }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(_materialProperties.bim, _materialProperties.bin, _materialProperties.bio, Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddBooleanParameter(_materialProperties.bip, _materialProperties.biq, _materialProperties.bir, Grasshopper.Kernel.GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager) { pManager.AddGenericParameter(_materialProperties.bit, _materialProperties.biu, _materialProperties.biv, Grasshopper.Kernel.GH_ParamAccess.item); }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            string description = "";
            // Defaults to true, matching the input's registered default, so an unconnected flag
            // still produces a definition.
            bool noStageData = true;
            // Output is set only when both inputs resolve; a missing description leaves the output
            // empty instead of producing a stage-loads value with a blank description.
            if (DA.GetData(0, ref description) && DA.GetData(1, ref noStageData))
            {
                ConstructionStageLoads ss = new ConstructionStageLoads(description, noStageData);
                DA.SetData(0, new GH_StructStageLoads(ss));
            }
        }
        public override Guid ComponentGuid { get { return new Guid(_materialProperties.biy); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.pvu; } }
    }
}
