/*
 * Builds a StructNodeRestraint from an optional name and six boolean fixity flags, X, Y, Z, XX, YY
 * and ZZ, and outputs it wrapped in GH_NodeRestraint. Each input is read on its own and copied
 * onto the restraint only when GetData succeeds; otherwise the value set by the
 * StructNodeRestraint constructor stays.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
   public class ggNodeRestraint : ggGHCompStructureAttributes
   {
      public ggNodeRestraint()
        : base(Properties.Resources.ComponentPrefix + Properties.Resources.AnalysisPrefix + afb.prh(45542), afb.prh(45468), afb.prh(45488) + Properties.Resources.AnalysisPrefix + afb.prh(45542)) { }

      protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
      {
         pManager.AddGenericParameter(afb.prh(45498), afb.prh(45381), Properties.Resources.AnalysisPrefix + afb.prh(45383), GH_ParamAccess.item);
      }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        /// <summary>
        /// Input order matters to SolveInstance: index 0 is the name, and indices 1 to 6 are X, Y,
        /// Z, XX, YY and ZZ.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(afb.prh(45387), afb.prh(45342), afb.prh(45319), GH_ParamAccess.item);
            pManager.AddBooleanParameter(afb.prh(45363), afb.prh(45350), afb.prh(45344), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(46809), afb.prh(46796), afb.prh(46798), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(46823), afb.prh(46826), afb.prh(46740), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(46733), afb.prh(46771), afb.prh(46780), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(46676), afb.prh(46682), afb.prh(46663), GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(afb.prh(46719), afb.prh(46701), afb.prh(46640), GH_ParamAccess.item, false);

            IGH_Param par = pManager[0];
            IGH_Param par2 = pManager[1];
            IGH_Param par3 = pManager[2];
            IGH_Param par4 = pManager[3];
            // All seven inputs are optional. The boolean inputs default to false, while the text
            // input has no default, so an unconnected name leaves Name as the constructor set it.
            par4.Optional = par3.Optional = par2.Optional = par.Optional = pManager[4].Optional = pManager[5].Optional = pManager[6].Optional = true;
        }
      protected override void SolveInstance(IGH_DataAccess DA)
      {
         StructNodeRestraint mRestraint = new StructNodeRestraint();
         string name = "";
         if (DA.GetData(0, ref name))
            mRestraint.Name = name;
         // One bool is reused for all six reads. Because every assignment sits behind its own
         // GetData check, a value left over from an earlier read is never copied onto a later
         // flag.
         bool b = false;
         if (DA.GetData(1, ref b))
            mRestraint.X = b;
         if (DA.GetData(2, ref b))
            mRestraint.Y = b;
         if (DA.GetData(3, ref b))
            mRestraint.Z = b;
         if (DA.GetData(4, ref b))
            mRestraint.XX = b;
         if (DA.GetData(5, ref b))
            mRestraint.YY = b;
         if (DA.GetData(6, ref b))
            mRestraint.ZZ = b;

         // The restraint is wrapped in GH_NodeRestraint so it can travel through generic
         // parameters.
         GH_NodeRestraint comp = new GH_NodeRestraint(mRestraint);
         DA.SetData(0, comp);
      }
      /// <summary>
      /// The output is data only, with no geometry, so baking is turned off.
      /// </summary>
      public override bool IsBakeCapable
      {
         get { return false; }
      }
      public override Guid ComponentGuid
      {
         get {  return new Guid(afb.prh(47007)); }
      }
        protected override Bitmap Icon
        {
            get { return Properties.Resources.NodeRestraint; }
        }
    }
}
