/*
 * Creates a structural load case from a name, an id, a type code, an optional description and a
 * self-weight flag. It outputs the case wrapped in GH_LoadCase and registers it via
 * ggGHUtil.allocateLoadCase while remembering its id. ClearData later passes each remembered id to
 * ggGHUtil.releaseLoadCase, so allocation in SolveInstance and release in ClearData must stay
 * paired.
 */
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZenviNia.GH.Structure
{
    public class ggLoadCase_OBSOLETE : ggGHComp
    {
        public ggLoadCase_OBSOLETE() : base(Properties.Resources.ComponentPrefix + "Load Case", "Load Case", "Load case with", Properties.Resources.Category, Properties.Resources.SubCategory + "Analysis")
        { }
        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar, yet documents containing it
        /// resolve to this class through ComponentGuid.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int index = pManager.AddTextParameter("Name", "Name", "Name", GH_ParamAccess.item);
            index = pManager.AddIntegerParameter("Id", "Id", "Load Case Id", GH_ParamAccess.item, 1);
            index = pManager.AddTextParameter("Description", "Description", "Description", GH_ParamAccess.item);
            string[] names = Enum.GetNames(typeof(ZenviNia.Structure.StructLoads.StructLoadCase.TYPE));
            index = pManager.AddIntegerParameter("Enum", "Enum", "Hint Type" + ggGHBasic.createEnumValueList(names), GH_ParamAccess.item, 1);
            ggGHBasic.createEnumInput(pManager[index] as Grasshopper.Kernel.Parameters.Param_Integer, names);
            // Description at index 2 is the only optional input. Geom is registered after this
            // line and keeps its default false.
            pManager[2].Optional = true;
            pManager.AddBooleanParameter("Geom", "Geom", "Automatically generate face and beam loads from analytical", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        { pManager.AddGenericParameter("Load Case" + LoadCaseSuffix, LoadCaseNickName, "Load Case" + LoadCaseSuffix, GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            if(DA.GetData<string>(0, ref name))
            {
                int number = 0;
                if (!DA.GetData(1, ref number))
                    return;
                string descr = "";
                StructLoadCase.TYPE type = StructLoadCase.TYPE.LIVE;
                int num = 1;
                // Only missing data keeps LIVE. An integer outside TYPE's defined values passes
                // through the cast unchanged, because C# enum casts do not range-check.
                if (DA.GetData<int>(3, ref num))
                {
                    try
                    {
                        type = (StructLoadCase.TYPE)num;
                    }
                    catch { }
                }
                StructLoadCase lc = new StructLoadCase(number, name, type, false);
                if (DA.GetData(2, ref descr))
                    lc.Description = descr;
                bool geom = false;
                // Only a true Geom sets SelfWeight, to the unit vector (0, 0, -1) pointing down
                // the Z axis.
                if (DA.GetData<bool>(4, ref geom))
                {
                    if(geom)
                        lc.SelfWeight = new Rhino.Geometry.Vector3d(0, 0, -1);
                }

                GH_LoadCase gh_load = new GH_LoadCase(lc);

                DA.SetData(0, gh_load);
                ggGHUtil.allocateLoadCase(lc);
                // Recording lc.ID here is what lets ClearData release this case later.
                mExistData.Add(lc.ID);
            }
        }
        public override Guid ComponentGuid { get { return new Guid("5b8044e4-a7ca-4678-8a33-7d7f94e37c92"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.pvu; } }
        internal static string LoadCaseSuffix = "Load Case";
        internal static string LoadCaseNickName = "Load case";
        public override void ClearData()
        {
            // Each id is released first, then the list is emptied and base.ClearData runs.
            foreach (int id in mExistData)
                ggGHUtil.releaseLoadCase(id);
            mExistData.Clear();
            base.ClearData();
        }
    }
}
