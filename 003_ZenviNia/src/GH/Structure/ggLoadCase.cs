/*
 * Builds one structural load case per solve from a name, an integer id, a type code and optional
 * description, self-weight flag and Code ID. It wraps the case in GH_LoadCase for the single
 * output and registers it through ggGHUtil.allocateLoadCase. The id of each registered case goes
 * into mExistData, so that ClearData can pass every one to ggGHUtil.releaseLoadCase before the
 * component's data is rebuilt.
 */
using Grasshopper.Kernel;
using ZenviNia.Structure;
using ZenviNia.Structure.StructLoads;
using System;
using System.ComponentModel;
using System.Runtime.Remoting.Activation;

namespace ZenviNia.GH.Structure
{
    public class ggLoadCase : ggGHComp
    {
        public ggLoadCase() : base(Properties.Resources.ComponentPrefix + "Load Case", "Load Case", "Load case with", Properties.Resources.Category, Properties.Resources.SubCategory + "Analysis")
        {
        }
        public override Grasshopper.Kernel.GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int index = pManager.AddTextParameter("Name", "Name", "Name", GH_ParamAccess.item);
            index = pManager.AddIntegerParameter("Id", "Id", "Load Case Id", GH_ParamAccess.item, 1);
            index = pManager.AddTextParameter("Description", "Description", "Description", GH_ParamAccess.item);
            
            string[] names = Enum.GetNames(typeof(ZenviNia.Structure.StructLoads.StructLoadCase.TYPE));
            index = pManager.AddIntegerParameter("Enum", "Enum", "Hint Type" + ggGHBasic.createEnumValueList(names), GH_ParamAccess.item, 1);
            ggGHBasic.createEnumInput(pManager[index] as Grasshopper.Kernel.Parameters.Param_Integer, names);

            index = pManager.AddBooleanParameter("Geom", "Geom", "Automatically generate face and beam loads from analytical", GH_ParamAccess.item, false);
            index = pManager.AddTextParameter("Code ID", "ID", "ID", GH_ParamAccess.item);
            // Only Description and Code ID may be left empty. Name must arrive or nothing is
            // produced, while Id, Enum and Geom carry defaults.
            pManager[2].Optional = pManager[5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Load Case" + LoadCaseSuffix, LoadCaseNickName, "Load Case" + LoadCaseSuffix, GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            // Without a name the solve ends with no output and nothing allocated, so no id reaches
            // mExistData.
            if(DA.GetData(0, ref name))
            {
                int number = 0;
                if (!DA.GetData(1, ref number))
                    return;
                string descr = "";
                StructLoadCase.TYPE type = StructLoadCase.TYPE.LIVE;
                int num = 1;
                // LIVE remains only when no integer arrives. A C# enum cast does not check range,
                // so an integer outside TYPE's defined values becomes an undefined TYPE value
                // rather than LIVE.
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
                // A true Geom gives the case the downward unit self-weight vector (0, 0, -1).
                // False or missing leaves SelfWeight as the constructor set it.
                if (DA.GetData(4, ref geom) && geom)
                    lc.SelfWeight = new Rhino.Geometry.Vector3d(0, 0, -1);
                // descr is reused here, so a missing Code ID leaves mSelfWeightGroup untouched even
                // when a description was read.
                if (DA.GetData(5, ref descr))
                    lc.mSelfWeightGroup = descr;

                GH_LoadCase gh_load = new GH_LoadCase(lc);

                DA.SetData(0, gh_load);
                ggGHUtil.allocateLoadCase(lc);
                // Recording lc.ID is what lets the next ClearData release this case.
                mExistData.Add(lc.ID);
            }
        }
        /// <summary>
        /// Grasshopper matches saved component instances to this class by this GUID, so it must
        /// stay constant.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("88ffc324-aec7-4b11-a34f-f0ede33b24cc"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.pvu; } }
        /// <summary>
        /// These mutable statics feed the output name and nickname at registration, so changing
        /// them affects only components registered afterwards.
        /// </summary>
        internal static string LoadCaseSuffix = "Load Case";
        internal static string LoadCaseNickName = "Load case";
        public override void ClearData()
        {
            // Every recorded id is released before the list is emptied and base.ClearData runs, so
            // no id is released twice.
            for (int i = 0; i < mExistData.Count; i++)
            {
                int id = mExistData[i];
                ggGHUtil.releaseLoadCase(id);
            }
            mExistData.Clear();
            base.ClearData();
        }
    }
}
