/*
 * Builds a StructNodeRestraint from six boolean fixity flags alone, with no name, and outputs it
 * wrapped in GH_NodeRestraint. The component is hidden from the toolbar. Each flag is copied only
 * when its input yields data, so unread flags keep the constructor's values.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
   public class ggNodeRestraint_OBSOLETE : ggGHCompStructureAttributes
   {
      public ggNodeRestraint_OBSOLETE()
        : base(Properties.Resources.ComponentPrefix + Properties.Resources.AnalysisPrefix + afb.prh(47018), afb.prh(46939), afb.prh(46918) + Properties.Resources.AnalysisPrefix + afb.prh(47018)) { }

      protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
      {
         pManager.AddGenericParameter(afb.prh(46137), afb.prh(46556), Properties.Resources.AnalysisPrefix + afb.prh(41816), GH_ParamAccess.item);
      }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        /// <summary>
        /// Indices 0 to 5 map to X, Y, Z, XX, YY and ZZ. Unlike the newer restraint component,
        /// there is no name input, so every index is one lower.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter(afb.prh(41740), afb.prh(41191), afb.prh(41194), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(41088), afb.prh(41140), afb.prh(41142), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(41047), afb.prh(41029), afb.prh(41031), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(41085), afb.prh(41018), afb.prh(41006), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(43173), afb.prh(44631), afb.prh(44566), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(44559), afb.prh(45015), afb.prh(45008), GH_ParamAccess.item, false);

            IGH_Param par = pManager[0];
            IGH_Param par2 = pManager[1];
            IGH_Param par3 = pManager[2];
            IGH_Param par4 = pManager[3];
            // All six inputs are optional and default to false, so an unconnected component
            // produces a fully free restraint unless the constructor sets otherwise.
            par4.Optional = par3.Optional = par2.Optional = par.Optional = pManager[4].Optional = pManager[5].Optional = true;
        }
      protected override void SolveInstance(IGH_DataAccess DA)
      {
         // The shared flag is only ever assigned through a guarded GetData, so a failed read
         // leaves the matching property untouched.
         Boolean b = false;
         StructNodeRestraint mRestraint = new StructNodeRestraint();
         if (DA.GetData(0, ref b))
            mRestraint.X = b;
         if (DA.GetData(1, ref b))
            mRestraint.Y = b;
         if (DA.GetData(2, ref b))
            mRestraint.Z = b;
         if (DA.GetData(3, ref b))
            mRestraint.XX = b;
         if (DA.GetData(4, ref b))
            mRestraint.YY = b;
         if (DA.GetData(5, ref b))
            mRestraint.ZZ = b;

         // The output uses the same GH_NodeRestraint wrapper as the newer restraint component.
         GH_NodeRestraint comp = new GH_NodeRestraint(mRestraint);
         DA.SetData(0, comp);
      }
      /// <summary>
      /// The output is data only, so baking is turned off.
      /// </summary>
      public override bool IsBakeCapable
      {
         get { return false; }
      }
      public override Guid ComponentGuid
      {
         get {  return new Guid(afb.prh(44103)); }
      }
        protected override Bitmap Icon
        {
            get { return Properties.Resources.NodeRestraint; }
        }
    }
}
