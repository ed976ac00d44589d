using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino.Geometry;
using ZenviNia.Structure;
using System.Linq;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Grasshopper component that builds one numbered construction stage and reserves it with the
    /// shared stage manager until the component's data is cleared.
    /// </summary>
    public class ggLoadConstructionStage : ggGHComp
    {
        public ggLoadConstructionStage() : base(_structureClasses.alc, _structureClasses.alx, _structureClasses.auf, _structureClasses.agp, _structureClasses.aly) { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            int n = pManager.AddIntegerParameter(_structureClasses.auh, _structureClasses.aui, _structureClasses.auj, GH_ParamAccess.item, 0);
            int m = pManager.AddTextParameter(_structureClasses.auk, _structureClasses.aul, _structureClasses.aum, GH_ParamAccess.item);
            int o = pManager.AddIntegerParameter(_structureClasses.aun, _structureClasses.auo, _structureClasses.aup, GH_ParamAccess.item);
            pManager.AddBooleanParameter(_structureClasses.auq, _structureClasses.aur, _structureClasses.aus, GH_ParamAccess.item, true);
            pManager.AddBooleanParameter(_structureClasses.aut, _structureClasses.auu, _structureClasses.auv, GH_ParamAccess.item, false);
            pManager.AddIntegerParameter(_structureClasses.auw, _structureClasses.aux, _structureClasses.auy, GH_ParamAccess.list);
            pManager.AddColourParameter(_structureClasses.auz, _structureClasses.ava, _structureClasses.avb, GH_ParamAccess.item);
            pManager.AddGenericParameter(_structureClasses.avc, _structureClasses.avd, _structureClasses.ave, GH_ParamAccess.list);
            pManager.AddGenericParameter(_structureClasses.avf, _structureClasses.avg, _structureClasses.avh, GH_ParamAccess.list);
            pManager.AddGenericParameter(_structureClasses.avi, _structureClasses.avj, _structureClasses.avk, GH_ParamAccess.list);
            pManager.AddGenericParameter(_structureClasses.avl, _structureClasses.avm, _structureClasses.avn, GH_ParamAccess.list);
            pManager.AddGenericParameter(_structureClasses.avo, _structureClasses.avp, _structureClasses.avq, GH_ParamAccess.list);
            pManager.AddGenericParameter(_structureClasses.avr, _structureClasses.avs, _structureClasses.avt, GH_ParamAccess.list);
            // Indices 11 and 12 are the start and increment load lists, and 5 to 10 are the
            // colour, activation and deactivation inputs; these positions must follow the
            // registration order above, or the wrong inputs become optional.
            var pm = pManager[11];
            var pm2 = pManager[12];
            pm.Optional = pm2.Optional = true;
            var p = pManager[5];
            var p2 = pManager[6];
            var p3 = pManager[7];
            var p4 = pManager[8];
            var p5 = pManager[9];
            var p6 = pManager[10];
            p6.Optional = p5.Optional = p4.Optional = p3.Optional = p2.Optional = p.Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        { pManager.AddGenericParameter(_structureClasses.avu, _structureClasses.avv, _structureClasses.avw, GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int number = 0;
            string name = "";
            int n = 0;
            // Number, name and the integer passed to the stage constructor are required; when any
            // of them fails, no stage is built or reserved.
            if (DA.GetData(0, ref number) && DA.GetData(1, ref name) && DA.GetData(2, ref n))
            {
                bool emptyData = false;
                StructStage ss = new StructStage(name, n);
                ss.ID = number;
                // Stage number 0 skips the duplicate check, so it is never rejected here; any
                // positive number already present in the stage manager raises an error and returns
                // before the stage is reserved or output.
                if(number>0 && ggGHUtil.mModel.Database.Stages[number]!=null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, _structureClasses.awa + number.ToString());
                    return;
                }
                // The same flag variable is reused for both inputs; each property is assigned only
                // when its own input resolves, so an absent value leaves the stage's default in
                // place.
                if (DA.GetData(3, ref emptyData))
                    ss.CreateOverallDisplacementConstructionStage = emptyData;
                if (DA.GetData(4, ref emptyData))
                    ss.CreateUnitConstructionStage = emptyData;

                List<int> listData = new List<int>();
                if (DA.GetDataList(5, listData))
                    ss.ColourElements.AddRange(listData);

                // Color.Empty stays local unless input 6 delivers a colour, so the stage colour is
                // only overwritten by a real input.
                System.Drawing.Color color = Color.Empty;
                if (DA.GetData(6, ref color)) ss.Colour = color;

                List<GH_StructStageActivationElement> listAE = new List<GH_StructStageActivationElement>();
                // Each list input is appended only when retrieval succeeds; the wrapped values are
                // unwrapped before being stored on the stage.
                if (DA.GetDataList(7, listAE))
                    ss.activateElementsList.AddRange(listAE.Select(a => a.Value));
                List<GH_StructStageDeactivationElement> listDE = new List<GH_StructStageDeactivationElement>();
                if (DA.GetDataList(8, listDE))
                    ss.deactivateElementsList.AddRange(listDE.Select(a => a.Value));
                List<GH_StructStageActivationBoundary> listAB = new List<GH_StructStageActivationBoundary>();
                if (DA.GetDataList(9, listAB))
                    ss.activationConditions.AddRange(listAB.Select(a => a.Value));
                List<string> listDB = new List<string>();
                if (DA.GetDataList(10, listDB))
                    ss.DeactivationBoundaryConditions.AddRange(listDB);

                List<GH_StructStageLoads> listSL = new List<GH_StructStageLoads>();
                List<GH_StructStageLoads> listIL = new List<GH_StructStageLoads>();
                if (DA.GetDataList(11, listSL))
                    ss.activationStaticLoads.AddRange(listSL.Select(a => a.Value));
                if (DA.GetDataList(12, listIL))
                    ss.IncrementLoads.AddRange(listIL.Select(a => a.Value));

                // The handle returned by allocation is kept so ClearData can release every stage
                // this component reserved across solutions; without releasing, the next solve
                // would find its own stage number taken and fail as a duplicate.
                mExistData.Add(ggGHUtil.allocateStage(ss));
                DA.SetData(0, new GH_StructStage(ss));
            }
        }
        public override void ClearData()
        {
            // Stages are released before the handle list is emptied and before the base clear
            // runs, so no reservation outlives the component's cleared state.
            foreach (var i in mExistData)
                ggGHUtil.releaseStage(i);
            mExistData.Clear();
            base.ClearData();
        }

        public override Guid ComponentGuid { get { return new Guid(_structureClasses.baq); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.pvu; } }
    }
}
