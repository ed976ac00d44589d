using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component for creating a name group (StructList)
    /// </summary>
    public class ggCreateGroup : ggGHCompStructureElement
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ggCreateGroup() : base(Properties.Resources.ComponentPrefix+"gumи", "gun", "guo")
        {}
        /// <summary>
        /// Register Output Parameters
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("grouping", "g", "Name Grouping (StructList)", GH_ParamAccess.item);
        }
        /// <summary>
        /// Set exposure to Septenary
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        /// <summary>
        /// Register Input Parameters
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("name", "name", "Name of object", GH_ParamAccess.item);
            pManager.AddGenericParameter("nodes", "nodes", "Structural point objects to include", GH_ParamAccess.list);
            pManager.AddGenericParameter("FE", "FE", "Structural FiniteElem objects to include", GH_ParamAccess.list);
            // Nodes and elements are optional, so a group may hold only a name and empty member
            // lists.
            pManager[1].Optional = pManager[2].Optional = true;
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string msg = "";
            try
            {
                string name = "";
                List<GH_StructFiniteElement> lines = new List<GH_StructFiniteElement>();
                List<GH_StructPointRef> nodes = new List<GH_StructPointRef>();
                // An empty or missing name produces no group and records no ID.
                if (DA.GetData(0, ref name) && !string.IsNullOrEmpty(name))
                {
                    DA.GetDataList(1, nodes);
                    DA.GetDataList(2, lines);
                    // The group takes the model's next free list ID. Members are stored by their
                    // node IDs and element IDs, not by object.
                    ZenviNia.Structure.StructLists.StructList sl = new ZenviNia.Structure.StructLists.StructList(ggGHUtil.mModel.Database.Lists.nextIndex(1), name, nodes.Select<GH_StructPointRef, int>(a => a.Value.ID), lines.Select<GH_StructFiniteElement, int>(a => a.Value.ID));
                    ggGHUtil.mModel.Database.Lists.Add(sl);
                    // The ID is recorded so that ClearData removes this group from the model on
                    // the next solve.
                    mExistData.Add(sl.ID);
                    DA.SetData(0, new GH_List(sl));
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.StackTrace);
            }
        }
        /// <summary>
        /// ClearData
        /// </summary>
        public override void ClearData()
        {
            // Each list ID created by earlier solves is released from the model before the base
            // clears.
            foreach (int id in mExistData)
                ggGHUtil.releaseList(id);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// Write data for persistence
        /// </summary>
        /// <param name="writer">IO Writer</param>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.IconCreateGroup;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid => new System.Guid("{678881DC-4450-4A8B-BF9E-6A02EF48D42D}");
    }
}
