/*
 * A hidden Grasshopper component that builds a StructNodeSupport from six numbers, three
 * translational and three rotational, and outputs it as a GH_NodeSupport. Each value is copied
 * into the support's matching k field only when GetData succeeds; otherwise the field keeps what
 * the StructNodeSupport constructor sets. Hidden exposure keeps it off the toolbar while
 * definitions that already contain it can still load it by its GUID.
 */
using System;
using Grasshopper.Kernel;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class ggNodeSupport_OBSOLETE : ggGHCompStructureAttributes
    {

        /// <summary>
        /// Initializes a new instance of the ggNodeSupport_OBSOLETE class.
        /// </summary>
        public ggNodeSupport_OBSOLETE()
          : base(string.Concat(Properties.Resources.ComponentPrefix, "NodeSupport"), "Node Support", "Define Node Support to assign to Nodes.")
        {
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("DX", "DX", "DX", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("DY", "DY", "DY", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("DZ", "DZ", "DZ", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("RX", "RX", "RX", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("RY", "RY", "RY", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("RZ", "RZ", "RZ", GH_ParamAccess.item, 0);
            // All six inputs are optional with a default of 0, so the component solves with
            // nothing wired.
            pManager[0].Optional = pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = true;

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("NodeSupport", "NS", "NodeSupport defining restraint, plus Scaling factors", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double dX = 0;
            double dY = 0;
            double dZ = 0;
            double rX = 0;
            double rY = 0;
            double rZ = 0;
            // The inputs map in order DX to kX, DY to kY, DZ to kZ, RX to kXX, RY to kYY and RZ to
            // kZZ.
            StructNodeSupport ns = new StructNodeSupport();
            if (DA.GetData(0, ref dX))
                ns.kX = dX;
            if (DA.GetData(1, ref dY))
                ns.kY = dY;
            if (DA.GetData(2, ref dZ))
                ns.kZ = dZ;
            if (DA.GetData(3, ref rX))
                ns.kXX = rX;
            if (DA.GetData(4, ref rY))
                ns.kYY = rY;
            if (DA.GetData(5, ref rZ))
                ns.kZZ = rZ;
            var result = new GH_NodeSupport(ns);
            DA.SetData(0, result);
        }
        /// <summary>
        /// Returning false keeps the support out of the bake commands, since it holds no geometry.
        /// </summary>
        public override bool IsBakeCapable
        {
            get { return false; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{4bbf0c5d-d376-43c0-8a34-ca0116b882c9}"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.OSNodeRestraint;
            }
        }
    }
}
