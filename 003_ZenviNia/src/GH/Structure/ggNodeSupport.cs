/*
 * Builds a StructNodeSupport from a name, six boolean fixity flags and six numeric stiffness
 * values, and outputs it wrapped in GH_NodeRestraint. Each input is copied onto the support only
 * when GetData succeeds, so unread values keep what the StructNodeSupport constructor set. The
 * flags map to X, Y, Z, XX, YY and ZZ, and the numbers map to kX through kZZ in the same order.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
   public class ggNodeSupport : ggGHCompStructureAttributes
   {
      public ggNodeSupport()
        : base(Properties.Resources.ComponentPrefix + afb.prh(47014), afb.prh(46940), afb.prh(47960)) { }

      public override GH_Exposure Exposure
      {
          get {  return GH_Exposure.tertiary; }
      }

      /// <summary>
      /// Input layout that SolveInstance relies on: index 0 is the name, indices 1 to 6 are the
      /// boolean flags, and indices 7 to 12 are the matching stiffnesses.
      /// </summary>
      protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
      {
         pManager.AddTextParameter(afb.prh(47333), afb.prh(47173), afb.prh(47175), GH_ParamAccess.item);
         pManager.AddBooleanParameter(afb.prh(47220), afb.prh(47224), afb.prh(47125), GH_ParamAccess.item, false);
         pManager.AddBooleanParameter(afb.prh(47573), afb.prh(48595), afb.prh(48587), GH_ParamAccess.item, false);
         pManager.AddBooleanParameter(afb.prh(41920), afb.prh(41972), afb.prh(41981), GH_ParamAccess.item, false);
         pManager.AddBooleanParameter(afb.prh(41963), afb.prh(41886), afb.prh(41883), GH_ParamAccess.item, false);
         pManager.AddBooleanParameter(afb.prh(41904), afb.prh(41895), afb.prh(42720), GH_ParamAccess.item, false);
         pManager.AddBooleanParameter(afb.prh(42651), afb.prh(42638), afb.prh(42635), GH_ParamAccess.item, false);

         // Each number input passes the same nickname lookup as the boolean input for its axis.
         // For example, index 7 uses the nickname of index 1, and index 12 uses that of index 6.
         // The number inputs default to 0.
         pManager.AddNumberParameter(afb.prh(42656), afb.prh(47224), afb.prh(42666), GH_ParamAccess.item, 0);
         pManager.AddNumberParameter(afb.prh(42566), afb.prh(48595), afb.prh(42568), GH_ParamAccess.item, 0);
         pManager.AddNumberParameter(afb.prh(42596), afb.prh(41972), afb.prh(42606), GH_ParamAccess.item, 0);
         pManager.AddNumberParameter(afb.prh(43050), afb.prh(41886), afb.prh(50927), GH_ParamAccess.item, 0);
         pManager.AddNumberParameter(afb.prh(50865), afb.prh(41895), afb.prh(50757), GH_ParamAccess.item, 0);
         pManager.AddNumberParameter(afb.prh(50700), afb.prh(42638), afb.prh(50737), GH_ParamAccess.item, 0);

         IGH_Param par = pManager[0];
         IGH_Param par2 = pManager[1];
         IGH_Param par3 = pManager[2];
         IGH_Param par4 = pManager[3];
         IGH_Param par5 = pManager[4];
         IGH_Param par6 = pManager[5];
         IGH_Param par7 = pManager[6];
         IGH_Param par8 = pManager[7];
         IGH_Param par9 = pManager[8];
         IGH_Param par10 = pManager[9];
         IGH_Param par11 = pManager[10];
         // All thirteen inputs, indices 0 through 12, are marked optional, so the component solves
         // with none of them connected.
         par10.Optional = par8.Optional = par.Optional = par2.Optional = par3.Optional = par4.Optional = par5.Optional = par6.Optional = par7.Optional = par9.Optional = par11.Optional = pManager[12].Optional = pManager[11].Optional = true;
      }
      protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
      {
         pManager.AddGenericParameter(afb.prh(51189), afb.prh(51093), afb.prh(51088), GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
         StructNodeSupport mRestraint = new StructNodeSupport();
         string name = "";
         if (DA.GetData(0, ref name))
            mRestraint.Name = name;

         // One bool is shared by the six flag reads. Every assignment is guarded by its own
         // GetData result, so a value from an earlier read never reaches a later axis.
         bool B = false;
         if (DA.GetData(1, ref B))
            mRestraint.X = B;
         if (DA.GetData(2, ref B))
            mRestraint.Y = B;
         if (DA.GetData(3, ref B))
            mRestraint.Z = B;
         if (DA.GetData(4, ref B))
            mRestraint.XX = B;
         if (DA.GetData(5, ref B))
            mRestraint.YY = B;
         if (DA.GetData(6, ref B))
            mRestraint.ZZ = B;

         // The stiffnesses are read into separate locals, unlike the flags. Each is still assigned
         // only when its own read succeeds.
         double D = 0, D2 = 0, D3 = 0;

         double K11 = 0, K22 = 0, K33 = 0;
         if (DA.GetData(7, ref D))
            mRestraint.kX = D;
         if (DA.GetData(8, ref D2))
            mRestraint.kY = D2;
         if (DA.GetData(9, ref D3))
            mRestraint.kZ = D3;
         if (DA.GetData(10, ref K11))
            mRestraint.kXX = K11;
         if (DA.GetData(11, ref K22))
            mRestraint.kYY = K22;
         if (DA.GetData(12, ref K33))
            mRestraint.kZZ = K33;


         // The support is wrapped in GH_NodeRestraint, the same wrapper type the restraint
         // components output.
         GH_NodeRestraint comp = new GH_NodeRestraint(mRestraint);
         DA.SetData(0, comp);
      }
      /// <summary>
      /// The output is data only, so baking is turned off.
      /// </summary>
      public override bool IsBakeCapable
      {
        get  { return (false); }
      }
      public override Guid ComponentGuid
      {
         get {  return new Guid(afb.prh(51718)); }
      }
      protected override System.Drawing.Bitmap Icon
      {
         get {    return Properties.Resources.NodeSupport;  }
      }
   }
}
