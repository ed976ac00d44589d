/*
 * Grasshopper component that applies a constant temperature change to one structural element and
 * registers it as a load in the shared model. SolveInstance reads the load case, element and
 * temperature, builds a StructLoadBeamTemp of type CONS, assigns the next LoadTotal id, adds the
 * load, and tracks its id in mExistData. ClearData removes those loads before the next solution.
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
    public class ggLoadElementTemp : ggGHComp
    {
        public ggLoadElementTemp() : base(Properties.Resources.ComponentPrefix + "Temp Change on Element", "ElemTemp", "Creates a Temperature change on Element.", Properties.Resources.Category, Properties.Resources.SubCategory)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Case", "LC", "GG Structural.Load case(s)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Element", "E", "Structural Element; Beam/Ribs/Panel/Brace etc.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Temp", "T", "Temperature change effecting beam (+ive value: +ve thermal expansion stresses)", GH_ParamAccess.item);
            pManager.AddTextParameter("Description", "Desc", "Structural Load Description", GH_ParamAccess.item);
            pManager[3].Optional = true;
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
            GH_StructElement gGoo = null;
            if (!DA.GetData<GH_StructElement>(1, ref gGoo))
                return;
            // The element value is taken before the validity check, and it is used only if
            // gGoo.IsValid is true.
            StructElem se = gGoo.Value;
            double force = 0;
            if (!DA.GetData<double>(2, ref force))
                return;
            // The description input is optional, so it is read only after the load exists and
            // applied only when a value was supplied.
            string desc = "";
            if (gGoo.IsValid)
            {
                // The temperature value goes in unchanged with type CONS. No unit conversion is
                // applied, unlike the force components.
                StructLoad slc = new StructLoadBeamTemp(se.ID, lc.Value.ID, StructLoadBeamTemp.TYPE.CONS, force);
                slc.ID = ggGHUtil.mModel.Database.LoadTotal.nextIndex(1);
                ggGHUtil.mModel.Database.LoadTotal.Add(slc);
                if (DA.GetData<string>(3, ref desc))
                    slc.Description = desc;
                // Tracking the id lets ClearData remove this load on the next recompute.
                mExistData.Add(slc.ID);
                DA.SetData(0, new GH_StructLoad(slc));
            }
            else
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to convert input to Beam");
        }
        public override void ClearData()
        {
            // Removes the tracked loads from the model, then clears the list and the base data.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("73395b97-3361-4f62-b0b1-a813cae1e6ba"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.ggLoadBeamUDL; } }
    }
}
