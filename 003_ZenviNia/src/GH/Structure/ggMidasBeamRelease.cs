/*
 * A Grasshopper component that turns six boolean flags for one element end, three translations and
 * three rotations, into a GH_ElemRelease wrapping a StructElementRelease. Its output is meant for
 * the start or end release inputs of the beam attributes component. Every flag defaults to false
 * and every input is optional, so an unwired component yields a release with all flags false.
 */
using System;
using Grasshopper.Kernel;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Defines releases at the ends of a beam.
    /// </summary>
    public class ggMidasBeamRelease : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Initializes a new instance of the ggMidasBeamRelease class.
        /// </summary>
        public ggMidasBeamRelease()
          : base(string.Concat(Properties.Resources.ComponentPrefix, Properties.Resources.AnalysisPrefix, "BeamRelease"), "BeamRelease (Midas)", string.Concat(Properties.Resources.AnalysisPrefix, "Release at ends of Beam."))
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("fixXX", "XX", "Inline Translation release of referenced end", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("fixYY", "YY", "In-Plane releases of referenced end", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("fixZZ", "ZZ", "Out-of-Plane releases of referenced end", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("fixRY", "RY", "In-Plane release of referenced end", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("fixRZ", "RZ", "Out-of-Plane release of referenced end", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("fixRX", "RX", "Torsional release of referenced end", GH_ParamAccess.item, false);
            // Loops over all six registered inputs so each is optional; each also has a default of
            // false.
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("BeamRelease", "Release", Properties.Resources.AnalysisPrefix + "BeamRelease to assign to Beam", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The rotation flags are read in input order RY, RZ, RX and passed to
            // StructElementRelease in that same order after the three translation flags, so
            // reordering inputs would change which flag lands in which constructor argument.
            bool fxx = false;
            bool fyy = false;
            bool fzz = false;
            bool ry = false;
            bool rz = false;
            DA.GetData(0, ref fxx);
            DA.GetData(1, ref fyy);
            DA.GetData(2, ref fzz);
            DA.GetData(3, ref ry);
            DA.GetData(4, ref rz);
            bool rx = false;
            DA.GetData(5, ref rx);
            GH_ElemRelease obj = new GH_ElemRelease();
            obj.Value = new ZenviNia.Structure.Elements.StructElementRelease(fxx, fyy, fzz, ry, rz, rx);
            DA.SetData(0, obj);
        }
        /// <summary>
        /// Returning false keeps the release out of the bake commands, since it holds no geometry.
        /// </summary>
        public override bool IsBakeCapable
        {
            get { return false; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{a67fb1ad-147a-499b-af13-f47f73c1b086}"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Release;
            }
        }
    }
}
