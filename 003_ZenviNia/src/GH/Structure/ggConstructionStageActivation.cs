/*
 * Three Grasshopper components that turn their inputs into construction-stage records. Two of them
 * take an element input and an integer group id and build an activation or a deactivation record,
 * keyed by a string derived from the element input. The third takes a boundary-condition id and an
 * "Entire" flag and builds a boundary activation record. Each SolveInstance reads its inputs,
 * stops with no output when a required input cannot be read, and then wraps the new record in its
 * Goo type on output 0. None of these components add anything to ggGHUtil.mModel, so unlike the
 * load components they keep no mExistData and do not override ClearData.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using ZenviNia.Structure;
using ZenviNia.GGRhino;
using ZenviNia.Structure.Elements;
using ZenviNia.GH;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Outputs a ConstructionStageActivationElements record that pairs a stage id string with an
    /// activation group number; the group id is passed through without a range check.
    /// </summary>
    public class ggLoadConstructionStageActivationElement : ggGHComp
    {
        public ggLoadConstructionStageActivationElement() : base(Properties.Resources.ComponentPrefix + "Construction Stage BC Activation", "StageElemActivation", "Element Lists for Construction Stage Activation", Properties.Resources.Category, Properties.Resources.SubCategory)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Structural Elements", "E", "Set of elements to be activated", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Groupid", "ID", "Stage Activation Group", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Construction Stage Element SCActivation", "SCeAc", "Construction Stage Element SCActivation", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo gmem = null;
            int groupId = 0;
            // Both inputs are required: if either read fails, the method returns before any output
            // is set, so the output stays empty for this iteration.
            if (!DA.GetData<IGH_Goo>(0, ref gmem) || !DA.GetData<int>(1, ref groupId))
                return;
            string constructionStageId;
            // A GH_List input supplies its Value.Name as the stage id. Any other Goo falls back to
            // ToString(), so the id is whatever text that Goo type renders.
            if (gmem is GH_List)
                constructionStageId = (gmem as GH_List).Value.Name;
            else
                constructionStageId = gmem.ToString();
            ConstructionStageActivationElements csSCActivation = new ConstructionStageActivationElements(constructionStageId, groupId);
            DA.SetData(0, new GH_StructStageActivationElement(csSCActivation));
        }
        /// <summary>
        /// Grasshopper uses this GUID to match saved definitions to the component, so changing it
        /// orphans existing instances in saved files.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("C29DAA9F-E806-4559-9B4C-97DAA85880A8"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ggLoadBeamUDL; }
        }
    }
    /// <summary>
    /// Mirrors the activation component but builds a ConstructionStageDeactivationElements record
    /// and limits the group id.
    /// </summary>
    public class ggLoadConstructionStageDeactivationElement : ggGHComp
    {
        public ggLoadConstructionStageDeactivationElement() : base(Properties.Resources.ComponentPrefix + "Construction Stage BC Deactivation", "StageElemDeactivation", "Element Lists for Construction Stage Deactivation", Properties.Resources.Category, Properties.Resources.SubCategory)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Structural Elements", "E", "Set of elements to be deactivated", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Groupid", "ID", "Stage Deactivation Group", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Construction Stage Element SCDeactivation", "SCeDe", "Construction Stage Element SCDeactivation", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo gmem = null;
            int groupId = 0;
            if (!DA.GetData<IGH_Goo>(0, ref gmem) || !DA.GetData<int>(1, ref groupId))
                return;
            // The accepted range is inclusive on both ends: 0 and 100 pass, while -1 or 101 raise
            // an error and return with no output.
            if (groupId < 0 || groupId > 100)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Supported range for goupId is 0 to 100");
                return;
            }
            string constructionStageId;
            // The stage id is derived the same way as in the activation component: a list's Name,
            // otherwise the Goo's text form.
            if (gmem is GH_List)
                constructionStageId = (gmem as GH_List).Value.Name;
            else
                constructionStageId = gmem.ToString();
            ConstructionStageDeactivationElements csSCDeactivation = new ConstructionStageDeactivationElements(constructionStageId, groupId);
            DA.SetData(0, new GH_StructStageDeactivationElement(csSCDeactivation));
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("a06db67e-3507-46a1-88ed-f893c035f6c5"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ggLoadBeamUDL; }
        }
    }
    /// <summary>
    /// Builds a ConstructionStageActivationBoundary from a text boundary-condition id and a flag
    /// that marks whether the whole structure is activated in this stage.
    /// </summary>
    public class ggLoadConstructionStageActivationBoundary : ggGHComp
    {
        public ggLoadConstructionStageActivationBoundary() : base(Properties.Resources.ComponentPrefix + "Construction Stage BC Activation", "StageBActivation", "Boundary Conditions in Construction Stage Activation", Properties.Resources.Category, Properties.Resources.SubCategory)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("BoundaryCondition ID", "BCID", "Boundary Condition ID", GH_ParamAccess.item);
            // The persistent default of true means the flag still reads as true when nothing is
            // connected, so the read below succeeds.
            pManager.AddBooleanParameter("Entire", "E", "If entire structure to be activated this stage", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Construction Stage BC Activation", "SBCAc", "Construction Stage BC Activation", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string constructionId = "";
            if (!DA.GetData<string>(0, ref constructionId))
                return;
            bool entire = true;
            // If the flag cannot be read, the method returns without output even though the id was
            // read.
            if (!DA.GetData<bool>(1, ref entire))
                return;
            ConstructionStageActivationBoundary cs = new ConstructionStageActivationBoundary(constructionId, entire);
            DA.SetData(0, new GH_StructStageActivationBoundary(cs));
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("1D524E8B-B7CC-4AC3-ADD0-E07CEB930E9D"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ggLoadBeamUDL; }
        }
    }
}
