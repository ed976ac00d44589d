/*
 * Three Grasshopper components each create one structural load per solve and add it to the shared
 * ggGHUtil.mModel.Database.LoadTotal collection. Two make a node load from force and action
 * vectors, with their inputs in different order, and one makes a uniformly distributed beam load.
 * Each new load takes its id from LoadTotal.nextIndex(1) and is wrapped in GH_StructLoad for the
 * output. The ids are collected in mExistData, and ClearData hands them to ggGHUtil.clearLoads
 * before emptying the list, so loads added by one solve are removed when the component's data is
 * cleared.
 */
using System;
using System.Runtime.Remoting.Activation;

using Grasshopper.Kernel;

using ZenviNia;
using ZenviNia.Structure;

using Rhino.Geometry;
using ZenviNia.Structure.StructLoads;
using Grasshopper.Kernel.Types;
using ZenviNia.Unit;

namespace ZenviNia.GH.Structure
{
    public class ggLoadNode : ggGHComp
    {
        public ggLoadNode() : base(Properties.Resources.ComponentPrefix + "Load Node", "Load Node", "Loads on StructNode as nodal truss in ", Properties.Resources.Category, Properties.Resources.SubCategory + "Analysis")
        {
        }
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int index = pManager.AddGenericParameter("Node", "Node", "Node to which load is applied to", GH_ParamAccess.item);
            index = pManager.AddGenericParameter("Load Case", "Load Case", "Load Cases", GH_ParamAccess.item);
            index = pManager.AddVectorParameter("Force", "F", "External Loading in local Coord.", GH_ParamAccess.item);
            index = pManager.AddVectorParameter("Action", "Act", "External Action Loading in local Coord as Force/Density/Length", GH_ParamAccess.item);
            // The default unit follows isActiveRhinoImperial(): kip when it returns true,
            // otherwise kN. Its integer value becomes the parameter default.
            Units.Force ifc = isActiveRhinoImperial() ? Units.Force.kip : Units.Force.kN;
            string[] names = Enum.GetNames(typeof(Units.Force));
            index = pManager.AddIntegerParameter("UnitForce", "UnitF", "Unit Force " + ggGHBasic.createEnumValueList(names), GH_ParamAccess.item, (int)ifc);
            ggGHBasic.createEnumInput(pManager[index] as Grasshopper.Kernel.Parameters.Param_Integer, names);
            index = pManager.AddTextParameter("ID", "ID", "Code ID to identify the application of the load", GH_ParamAccess.item);
            // Force, Action and ID may be empty. Node and Load Case must be supplied or the solve
            // produces nothing.
            pManager[3].Optional = pManager[2].Optional = pManager[5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Truss", "Truss", "Truss", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase gHLoad = null;
            // The node is read from input 0 and the load case from input 1, as registered.
            if(DA.GetData(1, ref gHLoad))
            {
                GH_StructPointRef node = null;
                if(DA.GetData(0, ref node))
                {
                    // Both vectors start as Vector3d.Unset, which RhinoCommon reports as not
                    // valid, so an empty optional input stays distinct from a zero vector.
                    Vector3d F = Vector3d.Unset, M = Vector3d.Unset;
                    DA.GetData(2, ref F);
                    DA.GetData(3, ref M);
                    // A load needs at least one of the two vectors. When both are missing, an
                    // error is reported and nothing is added to LoadTotal.
                    if (!F.IsValid && !M.IsValid)
                    { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unset force and moment vector"); return; }

                    int num = 0;
                    // num starts at 0, but UnitForce carries a default, so it is normally
                    // replaced. The following cast accepts any integer without a range check.
                    DA.GetData<int>(4, ref num);
                    Units.Force unit = Units.Force.kN;
                    try { unit = (Units.Force)num; } catch (Exception) { }

                    // With Unset, the vectors are stored as entered. Otherwise the force is
                    // divided by the unit factor, and the action is also divided by it and, for
                    // kip or lbf only, multiplied by 0.3048. For example, an action of (10, 0, 0)
                    // in kip with factor f becomes (3.048 / f, 0, 0).
                    if (unit != Units.Force.Unset)
                    {
                        double factor = Units.getForceUnitFactor(unit);
                        if (F.IsValid)
                            F = F / factor;
                        if (M.IsValid)
                            M = M / factor * (unit == Units.Force.kip || unit == Units.Force.lbf ? .3048 : 1.0);
                    }

                    string descr = "";
                    // The load stores the ids of the node and load case, not the objects; the
                    // third argument is passed as 0.
                    StructLoadNode sln = new StructLoadNode(node.Value.ID, gHLoad.Value.ID, 0, F, M);
                    // The id is taken from nextIndex(1) before Add, so the load already carries it
                    // when it enters LoadTotal.
                    sln.ID = ggGHUtil.mModel.Database.LoadTotal.nextIndex(1);
                    ggGHUtil.mModel.Database.LoadTotal.Add(sln);

                    // The Code ID becomes the load name only when given; otherwise m_sLoadName
                    // keeps what StructLoadNode set.
                    if (DA.GetData(5, ref descr))
                        sln.m_sLoadName = descr;
                    // Recording the id is what lets ClearData remove this load from LoadTotal.
                    mExistData.Add(sln.ID);
                    DA.SetData(0, new GH_StructLoad(sln));
                }
            }
        }

        public override void ClearData()
        {
            // clearLoads receives every id added since the last clear. The list is emptied
            // afterwards so the same ids are not passed again.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("e5895406-c695-4b64-8101-77bc7dda5bbd"); } }

        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.pvu; } }
    }
    public class ggLoadNode_OBSOLETE : ggGHComp
    {
        public ggLoadNode_OBSOLETE() : base(Properties.Resources.ComponentPrefix + "Load Node", "Load Node", "Create an IFC truss node load", Properties.Resources.Category, Properties.Resources.SubCategory + "Analysis")
        { }
        /// <summary>
        /// Hidden exposure keeps this component out of the toolbar while its GUID still identifies
        /// it in documents.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Here Load Case comes first and Node second, and no ID input is registered.
            int index = pManager.AddGenericParameter("Load Case", "Load Case", "Load Case or LoadGroup", GH_ParamAccess.item);
            index = pManager.AddGenericParameter("Node", "Node", "Node to which load is applied to", GH_ParamAccess.item);
            index = pManager.AddVectorParameter("Force", "F", "External Loading in local Coord.", GH_ParamAccess.item);
            index = pManager.AddVectorParameter("Action", "Act", "External Action Loading in local Coord as Force/Density/Length", GH_ParamAccess.item);
            Units.Force ifc = isActiveRhinoImperial() ? Units.Force.kip : Units.Force.kN;
            string[] names = Enum.GetNames(typeof(Units.Force));
            index = pManager.AddIntegerParameter("UnitForce", "UnitF", "Unit Force " + ggGHBasic.createEnumValueList(names), GH_ParamAccess.item, (int)ifc);
            ggGHBasic.createEnumInput(pManager[index] as Grasshopper.Kernel.Parameters.Param_Integer, names);
            pManager[3].Optional = pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        { pManager.AddGenericParameter("IfcStructuralLoadGroup", "LoadGroup", "IfcStructuralLoadGroup", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase gHLoad = null;
            if(DA.GetData(0, ref gHLoad))
            {
                IGH_Goo obj = null;
                // The node arrives as IGH_Goo and is tested with as GH_StructPointRef below. Any
                // other goo therefore yields the "Invalid parameter" error rather than a failed
                // read.
                if (DA.GetData<IGH_Goo>(1, ref obj))
                {
                    Vector3d F = Vector3d.Unset, M = Vector3d.Unset;
                    DA.GetData(2, ref F);
                    DA.GetData(3, ref M);
                    if (!F.IsValid && !M.IsValid)
                    { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unset force and moment vector"); return; }

                    int num = 0;
                    DA.GetData<int>(4, ref num);
                    Units.Force unit = Units.Force.kN;
                    try { unit = (Units.Force)num; } catch (Exception) { }

                    // The scaling matches the node load above: force divided by the factor, action
                    // divided and, for kip or lbf, multiplied by 0.3048.
                    if (unit != Units.Force.Unset)
                    {
                        double factor = Units.getForceUnitFactor(unit);
                        if (F.IsValid)
                            F = F / factor;
                        if (M.IsValid)
                            M = M / factor* (unit == Units.Force.kip || unit == Units.Force.lbf ? .3048 : 1.0);
                    }
                    GH_StructPointRef node = obj as GH_StructPointRef;
                    if (node != null)
                    {
                        StructLoadNode sln = new StructLoadNode(node.Value.ID, gHLoad.Value.ID, 0, F, M); 
                        sln.ID = ggGHUtil.mModel.Database.LoadTotal.nextIndex(1);
                        // Here the id is recorded before the load enters LoadTotal. Both happen
                        // before the output is set.
                        mExistData.Add(sln.ID);
                        ggGHUtil.mModel.Database.LoadTotal.Add(sln);
                        DA.SetData(0, new GH_StructLoad(sln));
                    }
                    else
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid parameter supplied for Load");
                }
            }
        }

        public override void ClearData()
        {
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("050a9028-6b2a-44af-99b0-4f44fb3987b8"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.pvu; } }
    }

    public class ggLoadBeamUDL : ggGHComp
    {
        public ggLoadBeamUDL() : base(Properties.Resources.ComponentPrefix + "Load Beam UDL", "Load Beam UDL", "Create an uniformly distributed load on a beam", Properties.Resources.Category, Properties.Resources.SubCategory + "Analysis")
        { }
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int index = pManager.AddGenericParameter("Load Case", "LoadCase", "Load Case", GH_ParamAccess.item);
            index = pManager.AddGenericParameter("Beam", "Beam", "Beam", GH_ParamAccess.item);
            index = pManager.AddNumberParameter("Value", "F", "External Loading in W/m2 for area loads", GH_ParamAccess.item);

            string[] names = Enum.GetNames(typeof(DIRECTION));
            index = pManager.AddIntegerParameter("Direction", "Direction", "Direction " + ggGHBasic.createEnumValueList(names), GH_ParamAccess.item, (int)DIRECTION.Z);
            ggGHBasic.createEnumInput(pManager[index] as Grasshopper.Kernel.Parameters.Param_Integer, names);

            index = pManager.AddBooleanParameter("IsGlobal", "IsGlobal", "IsGlobal", GH_ParamAccess.item, false);

            index = pManager.AddBooleanParameter("IsProjected", "IsProjected", "Specifies if load distributed on projected or actual length", GH_ParamAccess.item, false);
            
            names = Enum.GetNames(typeof(Units.ForcePerLength));
            // The default unit value is 5 when isActiveRhinoImperial() returns true and 1
            // otherwise; either is cast to ForcePerLength in SolveInstance.
            index = pManager.AddIntegerParameter("UnitLength", "UnitLength", "Enum " + ggGHBasic.createEnumValueList(names), GH_ParamAccess.item, isActiveRhinoImperial() ? 5 : 1);
            ggGHBasic.createEnumInput(pManager[index] as Grasshopper.Kernel.Parameters.Param_Integer, names);

            index = pManager.AddTextParameter("ID", "ID", "Code ID to identify the application of the load", GH_ParamAccess.item);
            // Only ID is optional. Value has no default, so it must be connected or set, while
            // Direction, the booleans and UnitLength fall back to their defaults.
            pManager[7].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Beam", "Load Beam", "Load Beam", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase gH_LoadCase = null;
            if(DA.GetData(0,ref gH_LoadCase))
            {
                GH_StructElement ghSE = null;
                if(DA.GetData(1, ref ghSE))
                {
                    double udl = 0;
                    // Without a value the solve stops before any load is made.
                    if (!DA.GetData(2, ref udl))
                        return;
                    DIRECTION dir = DIRECTION.Z;
                    int num = 0;
                    // Only missing data keeps Z. An integer outside DIRECTION's values passes
                    // through the cast unchanged.
                    if (DA.GetData<int>(3, ref num))
                    {
                        try
                        {
                            dir = (DIRECTION)num;
                        }
                        catch (Exception) { }
                    }

                    bool proj = false, global = false;
                    Units.ForcePerLength unit = Units.ForcePerLength.KiloNewtonPerMetre;
                    DA.GetData<bool>(4, ref global);
                    DA.GetData<bool>(5, ref proj);
                    // The combination is only warned about; the load is still created with both
                    // flags as given.
                    if (proj && global)
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "[IsProjected] has no effect when [Global] is true");
                    
                    // num is reused: if input 6 yields no data, it still holds the direction
                    // integer from input 3, which is then cast to ForcePerLength.
                    DA.GetData<int>(6, ref num);
                    try{unit = (Units.ForcePerLength)num;} catch (Exception){}

                    // The factor stays 1 for Unset, so the value is used as entered. Otherwise the
                    // value is multiplied by it, e.g. 2.5 with factor f gives 2.5 × f.
                    double factor = 1;
                    if (unit != Units.ForcePerLength.Unset)
                        factor = Units.getForcePerLengthUnitFactor(unit);

                    string descr = "";
                    // descr stays empty when no ID arrives, yet it is assigned to m_sLoadName in
                    // every case.
                    DA.GetData<string>(7, ref descr);

                    // IsValid on the beam goo decides between creating the load and the "Unknown
                    // beam" error, so only valid beams reach LoadTotal.
                    if (ghSE.IsValid)
                    {
                        // This load receives the whole load case object rather than its id, plus
                        // the beam id. The axis reference is GLOBAL when IsGlobal is true and
                        // LOCAL otherwise.
                        StructLoad load = new StructLoadBeamUDL(ghSE.Value.ID, gH_LoadCase.Value, global ? AxisReference.GLOBAL : AxisReference.LOCAL, proj, dir, factor * udl);
                        load.ID = ggGHUtil.mModel.Database.LoadTotal.nextIndex(1);
                        ggGHUtil.mModel.Database.LoadTotal.Add(load);
                        load.m_sLoadName = descr;
                        mExistData.Add(load.ID);
                        DA.SetData(0, new GH_StructLoad(load));
                    }
                    else
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unknown beam");
                }
            }
        }
        public override void ClearData()
        {
            // Loads created by earlier solves are removed from LoadTotal through their recorded
            // ids, then the list is emptied.
            ggGHUtil.clearLoads(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        public override Guid ComponentGuid { get { return new Guid("046a2e05-ecf7-4d6e-9473-400f3e4e4a71"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.pvu; } }
    }
}
