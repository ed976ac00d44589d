/*
 * Grasshopper component that creates a point force on one beam at a fractional position along it
 * and registers that force in the shared model's load list. SolveInstance checks the inputs,
 * converts the magnitude from the chosen force unit, gives the load the next free id from
 * LoadTotal, adds it there, and records the id in mExistData. ClearData later passes those ids to
 * ggGHUtil.clearLoads, so each recompute first drops the loads that the previous solution added.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using ZenviNia.Unit;
using ZenviNia.Structure;
using ZenviNia.GGRhino;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    public class ggLoadBeamConcentratedForce : ggGHComp
    {
        public ggLoadBeamConcentratedForce():base(Properties.Resources.ComponentPrefix + "Concentrated force on Beam", "BeamForce", "Creates a Concentrated Force on Beam", Properties.Resources.Category, Properties.Resources.SubCategory)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Case", "LC", "GG Structural.Load case(s)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Beams", "Bs", "Structural Element; i.e.Beam", GH_ParamAccess.item);
            pManager.AddNumberParameter("Loc", "L", "Proportion along the Beam", GH_ParamAccess.item);
            pManager.AddNumberParameter("Magnitude", "F", "Force into Beam for given Direction", GH_ParamAccess.item);
            string[] ns = Enum.GetNames(typeof(DIRECTION));
            // The direction is an integer input; pManager[4] must stay this parameter, so any
            // reordering of the registrations must also update that index.
            pManager.AddIntegerParameter(_Direction.mName, "Dir", _Direction.mDescription + ggGHBasic.createEnumValueList(ns), GH_ParamAccess.item, (int)DIRECTION.Z);
            ggGHBasic.createEnumInput(pManager[4] as Param_Integer, ns);
            pManager.AddBooleanParameter("Local", "L", "Local Coordinate System", GH_ParamAccess.item, false);
            ns = Enum.GetNames(typeof(Units.Force));
            // The default unit follows the active Rhino document: kip for imperial, otherwise kN.
            // pManager[6] on the next line must refer to this parameter.
            pManager.AddIntegerParameter("Units", "U", "Units of Input force as described in Units[" + ggGHBasic.createEnumValueList(ns) + "]", GH_ParamAccess.item, isActiveRhinoImperial() ? (int)Units.Force.kip : (int)Units.Force.kN);
            ggGHBasic.createEnumInput(pManager[6] as Param_Integer, ns);
            pManager.AddTextParameter("Description", "Desc", "Structural Load Description", GH_ParamAccess.item);
            pManager[7].Optional = true;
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
            GH_Beam gGoo = null;
            if (!DA.GetData<GH_Beam>(1, ref gGoo))
                return;
            double udl = 0, loc = 0;
            if (!DA.GetData<double>(2, ref loc) || !DA.GetData<double>(3, ref udl))
                return;
            // The location is a proportion of the beam length, so 0 and 1 are accepted and 1.2
            // stops with an error.
            if (loc < 0 || loc > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Location should be between 0 to 1");
                return;
            }
            DIRECTION dir = DIRECTION.Z;
            int val = 0;
            // Direction defaults to Z and changes only when input 4 is read.
            if (DA.GetData<int>(4, ref val))
            {
                try { dir = (DIRECTION)val; }
                catch (Exception) { }
            }
            bool local = false;
            Units.Force units = Units.Force.kN;
            DA.GetData<bool>(5, ref local);
            // The unit integer is read into the same val variable that held the direction.
            DA.GetData<int>(6, ref val);
            try { units = (Units.Force)val; }
            catch (Exception) { }
            double udlFactor = 1;
            // Newtons keep a factor of 1. For any other unit the magnitude is divided by
            // Units.getForceUnitFactor(units) before the load is built.
            if (units != Units.Force.N)
                udlFactor = Units.getForceUnitFactor(units);
            string desc = "";
            DA.GetData<string>(7, ref desc);
            if (gGoo.IsValid)
            {
                // The location is passed negated, so an input of 0.25 reaches StructLoadBeamPoint
                // as -0.25. Local selects the element's axis reference, otherwise the global axes
                // are used.
                StructLoad slc = new StructLoadBeamPoint(gGoo.Value.ID, lc.Value.ID, local ? AxisReference.LOCAL : AxisReference.GLOBAL, dir, -loc, udl/udlFactor);
                // The id comes from LoadTotal.nextIndex(1) and is set before the load is added to
                // the database.
                slc.ID = ggGHUtil.mModel.Database.LoadTotal.nextIndex(1);
                ggGHUtil.mModel.Database.LoadTotal.Add(slc);
                slc.Description = desc;
                // Recording the id lets ClearData remove exactly the loads this component created.
                mExistData.Add(slc.ID);
                DA.SetData(0, new GH_StructLoad(slc));
            }
            else
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to convert input to Beam");
        }
        public override void ClearData()
        {
            // Previously added loads are removed from the model first, then the id list is
            // emptied, and only then does the base clear run.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("bed852d9-a91a-48a0-8482-7746bc55c935"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ggLoadBeamUDL; }
        }
    }
}
