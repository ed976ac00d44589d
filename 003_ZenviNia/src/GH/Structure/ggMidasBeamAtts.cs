/*
 * A Grasshopper component that collects end releases, local axis vectors, part and group numbers
 * and an end offset, and packs them into one beam attributes object for the beam creation
 * component. Both release inputs use the custom release parameter seeded with a default release,
 * so they carry a value even when unwired. The axis vectors and the offset are multiplied by
 * GGRhino.mScaleFromCAD before storage, while part and group numbers pass through unchanged. The
 * title, colour and section-offset flag are fixed values rather than inputs.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace ZenviNia.GH.Structure
{
    public class ggMidasBeamAtts : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Initializes a new instance of the ggMidasBeamAtts class.
        /// </summary>
        public ggMidasBeamAtts()
          : base(string.Concat(Properties.Resources.ComponentPrefix, Properties.Resources.AnalysisPrefix, "BeamAttributes"), "BeamAttributes (Midas)", string.Concat("Defines ", Properties.Resources.AnalysisPrefix, "Beam Attributes. Related BeamProp comes in as input to the beam."))
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Each release input gets a default GH_ElemRelease as persistent data, so an
            // unconnected input still hands SolveInstance a release object instead of leaving the
            // local default alone.
            ggMidasParamBeamRelease startRelease = new ggMidasParamBeamRelease();
            startRelease.SetPersistentData(new GH_ElemRelease());
            ggMidasParamBeamRelease endRelease = new ggMidasParamBeamRelease();
            endRelease.SetPersistentData(new GH_ElemRelease());
            pManager.AddParameter(startRelease, "StartRelease", "i-sRL", String.Concat("Start release"), GH_ParamAccess.item);
            pManager.AddParameter(endRelease, "EndRelease", "j-eRL", string.Concat("End release"), GH_ParamAccess.item);
            pManager.AddVectorParameter("y-Axis", "y(V)", "y-Axis direction of Element profile.\nbeam: out-of-plane uninlined\nshell: in-plane/in-line direction.\nIf not assigned then parallel to GCS xy-plane\nor global yz-plane (if parallel to z-axis).", GH_ParamAccess.item);
            pManager.AddVectorParameter("z-Axis", "z(V)", "beam: in-plane direction (if assigned)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("PartNumber", "PN#", "Part Number associated with all Beams.", GH_ParamAccess.item ,1);
            pManager.AddIntegerParameter("GroupNumber", "GN#", "Group Number associated with all Beams.", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("EndOffset",  "Off", "End Offset for Rigid End modelling", GH_ParamAccess.item,0);
            // Inputs 0 to 5 are marked optional; EndOffset at index 6 is not, but its default of 0
            // lets it solve unwired.
            pManager[0].Optional = pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(Properties.Resources.AnalysisPrefix + "BeamAttributes", "Atts", "Defines " + Properties.Resources.AnalysisPrefix + "BeamAttributes", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // No inputs exist for title or colour, so every attributes object gets an empty title
            // and Color.Empty.
            string title = "";
            Grasshopper.Kernel.Types.GH_Colour mycol = new Grasshopper.Kernel.Types.GH_Colour(System.Drawing.Color.Empty);
            
            // The counter walks the inputs in registration order, so these reads must stay in the
            // same order as RegisterInputParams or values land in the wrong variables.
            int counter = 0;
            GH_ElemRelease startRelease = new GH_ElemRelease();
            GH_ElemRelease endRelease = new GH_ElemRelease();
            DA.GetData(counter++, ref startRelease);
            DA.GetData(counter++, ref endRelease);
            // If an axis input has no data the zero vector is kept and passed on (scaled, still
            // zero).
            Vector3d y = new Vector3d(), z = new Vector3d();
            DA.GetData(counter++, ref y);
            DA.GetData(counter++, ref z);

            int pn = 1;
            int gn = 1;
            // The section-offset flag has no input and is always passed as false.
            bool soffModify = false;
            DA.GetData(counter++, ref pn);
            DA.GetData(counter++, ref gn);
            double off = 0;
            DA.GetData(counter++, ref off);
            // Lengths are converted from CAD units by sc: with sc of 0.001 an offset of 250
            // becomes 0.25, and the axis vectors are scaled by the same factor, so their lengths
            // change with sc.
            double sc = GGRhino.GGRhino.mScaleFromCAD;
            GH_BeamAtts obj = new GH_BeamAtts(new ZenviNia.Structure.Elements.StructElem.StructCurveElemAtts(gn, title, mycol.Value, soffModify, pn, startRelease.Value, endRelease.Value, y * sc, z * sc, off * sc));
            DA.SetData(0, obj);
        }
        /// <summary>
        /// Writing defers entirely to the base class; this component adds no state of its own to
        /// the file.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{7de68f18-c0a4-4703-8e4e-5d0ceab2f04a}"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.MemberAttributes;
            }
        }
    }
}
