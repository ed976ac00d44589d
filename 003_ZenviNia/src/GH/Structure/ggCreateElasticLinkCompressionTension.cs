using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component for creating an elastic link
    /// </summary>
    public class ggCreateElasticLinkCompressionTension : ggGHCompStructureElement
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ggCreateElasticLinkCompressionTension() : base(Properties.Resources.ComponentPrefix+"gvи", "gvv", "гвц")
        {}
        /// <summary>
        /// Set exposure to Tertiary
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// Register Input Parameters
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structural Point A", "NodeA", "Start Node", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Structural Point B", "NodeB", "End Node", GH_ParamAccess.item);
            // The flag defaults to false, which makes the link tension-only. True makes it
            // compression-only.
            pManager.AddBooleanParameter("Compression", "Comp", "Is Compression Only (opposite to being Tension Only)", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Stiffness", "C", "Stiffness", GH_ParamAccess.item);
            pManager.AddTextParameter("гвн", "Name", "Name", GH_ParamAccess.item);
            pManager[4].Optional = true;
        }
        /// <summary>
        /// Register Output Parameters
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Elastic Link", "Link", "Elastic Link", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_StructPointRef ghn0 = null, ghn1 = null;
            if (DA.GetData(0, ref ghn0) && DA.GetData(1, ref ghn1))
            {
                bool cp = false;
                double tens = 0;
                if (DA.GetData(2, ref cp) && DA.GetData(3, ref tens))
                {
                    // A stiffness within 1e-12 of zero is rejected and no link is created. The
                    // message is posted at Blank level, not as an error.
                    if (System.Math.Abs(tens) < 1e-12)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Zero stiffness not allowed" + tens);
                        return;
                    }
                    string name = "";
                    // The name is optional. If it is not supplied, the link gets an empty string.
                    DA.GetData(4, ref name);
                    // The link joins the two nodes by their IDs, so both nodes must already exist
                    // in the model.
                    ElasticLinkAxial ela = new ElasticLinkAxial(ghn0.Value.mID, ghn1.Value.mID, !cp, tens, name);
                    // The ID is taken from the model's next free constraint ID before the link is
                    // added, so it is unique among constraints.
                    ela.mID = ggGHUtil.mModel.Database.Constraints.nextIndex(1);
                    ggGHUtil.mModel.Database.Constraints.Add(ela);
                    mExistData.Add(ela.ID);
                    DA.SetData(0, new GH_StructObj(ela));
                }
            }
        }
        /// <summary>
        /// ClearData
        /// </summary>
        public override void ClearData()
        {
            // All constraint IDs recorded by earlier solves are released in one call, then the
            // record is cleared.
            ggGHUtil.releaseConstraint(mExistData);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.pvd;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid => new System.Guid("{DE210B56-7B2B-47DE-B37C-27A28246B3B0}");
    }
}
