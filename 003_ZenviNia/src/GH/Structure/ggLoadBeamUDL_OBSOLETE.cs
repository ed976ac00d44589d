/*
 * Hidden Grasshopper component that still builds a uniformly distributed load on one beam, so
 * saved definitions that use it keep loading. It reads a load case, a beam, a magnitude, a
 * direction, a projected flag, a local flag and a force-per-length unit. It scales the magnitude,
 * registers a StructLoadBeamUDL in the shared LoadTotal under the next free id, and outputs that
 * load as a one-item list. Ids added during a solution are kept in mExistData, and ClearData
 * removes them from the model before the next one.
 */
using System;
using System.Collections.Generic;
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
    public class ggLoadBeamUDL_OBSOLETE: ggGHComp
    {
        public ggLoadBeamUDL_OBSOLETE():base(Properties.Resources.ComponentPrefix + "UDL on Beam (OBSOLETE)", "BeamUDL", "Creates a Uniformly Distributed Load on Beam (deprecated, use Beam Load with Load Type)", Properties.Resources.Category, Properties.Resources.SubCategory)
        { }
        /// <summary>
        /// Hidden exposure takes the component out of the toolbar, while the GUID below still lets
        /// existing definitions find it.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Case", "LC", "GG Structural.Load case(s)", GH_ParamAccess.item);
            pManager.AddGenericParameter("Beams", "B", "Structural Element; i.e.Beam", GH_ParamAccess.item);
            pManager.AddNumberParameter("UDL", "L", "Uniformly Distributed Force along Beam for given Direction with magnitude (+ve in +ve direction)", GH_ParamAccess.item);
            string[] ns = Enum.GetNames(typeof(DIRECTION));
            pManager.AddIntegerParameter(_Direction.mName, "Dir", _Direction.mDescription +  ggGHBasic.createEnumValueList(ns), GH_ParamAccess.item, (int)DIRECTION.Z);
            ggGHBasic.createEnumInput(pManager[3] as Param_Integer, ns);
            pManager.AddBooleanParameter("Projected", "P", "Projected Length in Structural model", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Local", "L", "Local Coordinate System", GH_ParamAccess.item, false);
            ns = Enum.GetNames(typeof(Units.ForcePerLength));
            // The default unit is kipFootPerIn for an imperial Rhino document and
            // KiloNewtonPerMetre otherwise. pManager[6] on the next line refers to this input.
            pManager.AddIntegerParameter("Units", "U", "Units of Input force as described in Units[ " + ggGHBasic.createEnumValueList(ns) + "]", GH_ParamAccess.item, isActiveRhinoImperial() ? (int)Units.ForcePerLength.kipFootPerIn : (int)Units.ForcePerLength.KiloNewtonPerMetre);
            ggGHBasic.createEnumInput(pManager[6] as Param_Integer, ns);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Loads", "L", "The Structural Load(s)", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase lc = null;
            if (!DA.GetData<GH_LoadCase>(0, ref lc))
                return;
            IGH_Goo gGoo = null;
            // The beam arrives as generic Goo and is checked for GH_Beam further down, not here.
            if (!DA.GetData<IGH_Goo>(1, ref gGoo))
                return;
            double udl = 0;
            if (!DA.GetData<double>(2, ref udl))
                return;
            DIRECTION dir = DIRECTION.Z;
            int val = 0;
            if (DA.GetData<int>(3, ref val))
            {
                try { dir = (DIRECTION)val; }
                catch (Exception) { }
            }
            bool projected = false, local = false;
            Units.ForcePerLength units = Units.ForcePerLength.KiloNewtonPerMetre;
            DA.GetData<bool>(4, ref projected);
            DA.GetData<bool>(5, ref local);
            // This is only a warning: the load is still created with both flags set as given.
            if (projected && local)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Load projects only apply in global coordinate system");
            DA.GetData<int>(6, ref val);
            try { units = (Units.ForcePerLength)val; }
            catch (Exception) { }
            double udlFactor = 1;
            // N_m keeps a factor of 1. Other units multiply the input by
            // getForcePerLengthUnitFactor(units), so the magnitude is scaled rather than divided.
            if (units != Units.ForcePerLength.N_m)
                udlFactor = Units.getForcePerLengthUnitFactor(units);
            // Non-beam input and invalid beams both end in the same error, with no load added.
            if (gGoo is GH_Beam && (gGoo as GH_Beam).IsValid)
            {
                // The whole load case object lc.Value is passed, not only its ID, together with
                // the projected flag.
                StructLoad slc = new StructLoadBeamUDL((gGoo as GH_Beam).Value.ID, lc.Value, local ? AxisReference.LOCAL : AxisReference.GLOBAL, projected, dir, udlFactor * udl);
                slc.ID = ggGHUtil.mModel.Database.LoadTotal.nextIndex(1);
                ggGHUtil.mModel.Database.LoadTotal.Add(slc);
                mExistData.Add(slc.ID);
                // The output parameter uses list access, so the single load is wrapped in a
                // one-element list.
                DA.SetDataList(0, new List<GH_StructLoad>() { new GH_StructLoad(slc) });
            }
            else
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to convert input to Beam");
        }
        public override void ClearData()
        {
            // Removes the loads this component added, empties the id list, then runs the base
            // clear.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("3bf5fcbf-6c3c-4ed1-ad11-a7fc4b7ed79c"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ggLoadBeamUDL; }
        }
    }
}
