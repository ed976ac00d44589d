/*
 * Grasshopper component that creates a prescribed displacement at one node and registers it as a
 * load in the shared model. Translation and rotation are both optional, but at least one must be
 * non-zero. The translation is scaled from CAD units before a StructLoadNodeDisp is built, given
 * the next LoadTotal id, added, and tracked in mExistData so that ClearData can remove it on
 * recompute.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using ZenviNia.Structure;
using ZenviNia.GGRhino;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    public class ggLoadNodeDisplacement : ggGHComp
    {
        public ggLoadNodeDisplacement() : base(Properties.Resources.ComponentPrefix + "Node Displacement", "NodeDisp", "Creates a Nodal Displacement", Properties.Resources.Category, Properties.Resources.SubCategory)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Case", "LC", "GG Structural.Load case(s)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node", "N", "Node to apply load to", GH_ParamAccess.item);
            pManager.AddVectorParameter("Translation", "T", "Structural Translation at node", GH_ParamAccess.item);
            pManager.AddVectorParameter("Rotation", "R", "Structural Rotation around node.  Not implemented", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "Desc", "Structural Load Description", GH_ParamAccess.item);
            // Inputs 2, 3 and 4 are optional, so translation and rotation stay at Vector3d.Zero
            // when they are not connected.
            pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Load", "L", "The Structural Load", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase lc = null;
            if (!DA.GetData<GH_LoadCase>(0, ref lc))
                return;
            GH_StructPointRef gnode = null;
            if (!DA.GetData<GH_StructPointRef>(1, ref gnode))
                return;
            Vector3d trans = Vector3d.Zero, rot = Vector3d.Zero;
            DA.GetData<Vector3d>(2, ref trans);
            DA.GetData<Vector3d>(3, ref rot);
            // Input is rejected when both vectors are invalid or both are zero. For example, a
            // translation of (0,0,5) with no rotation passes, while two zero vectors raise the
            // error.
            if ((!trans.IsValid && !rot.IsValid) || (trans.IsZero && rot.IsZero))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No valid input");
                return;
            }
            string desc = "";
            // Only the translation is multiplied by GGRhino.mScaleFromCAD; the rotation is passed
            // as entered.
            StructLoadNodeDisp slc = new StructLoadNodeDisp(gnode.Value.ID, lc.Value.ID, trans * GGRhino.GGRhino.mScaleFromCAD, rot);
            slc.ID = ggGHUtil.mModel.Database.LoadTotal.nextIndex(1);
            ggGHUtil.mModel.Database.LoadTotal.Add(slc);
            // The description is applied only when the optional input was supplied.
            if (DA.GetData<string>(4, ref desc))
                slc.Description = desc;
            mExistData.Add(slc.ID);
            DA.SetData(0, new GH_StructLoad(slc));
        }
        public override void ClearData()
        {
            // Removes the displacement loads this component added, clears the list, then runs the
            // base clear.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("b27e135c-8528-4fb0-809c-66a7984bdd67"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ggLoadBeamUDL; }
        }
    }
}
