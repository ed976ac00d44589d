/*
 * Splits a beam into its property ID, curve, start and end nodes, a working-line plane, name and
 * GUID string, one per output in that order. End nodes are looked up from the IDs the beam stores.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    
    public class ggMidasDecomposeBeam : ggGHCompStructureElement
    {
        public ggMidasDecomposeBeam() : base(Properties.Resources.ComponentPrefix+"джы"+ggGH.mApplication, "джы"+ggGH.mApplication, ""+ggGH.mApplication+"|+")
        {}            
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(ggGH.mApplication+" beam", "Curve", "Curve Geometry"+ggGH.mApplication, GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("ID", "ID", "Midas Property ID"+ggGH.mApplication+" ID", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C",  "Curve geometry", GH_ParamAccess.item);
            pManager.AddGenericParameter(" Node A", " Node", "Start Node", GH_ParamAccess.item);
            pManager.AddGenericParameter(" Node B", " Node", "End Node", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Wl Plane", "Wl", "Working Line Plane", GH_ParamAccess.item);
            pManager.AddTextParameter("Section", "Sec", "Section Name", GH_ParamAccess.item);
            pManager.AddTextParameter("Identifier", "Id", "Console Identifier", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a beam input every output stays empty.
            GH_Beam be = null;
            if (DA.GetData(0, ref be))
            {
                IStructBeam m = be.Value;
                DA.SetData(0, new GH_Integer(m.PropID));
                Curve crv = m.Curve;
                DA.SetData(1, new GH_Curve(m.Curve));
                DA.SetData(2, new GH_StructPointRef(ggGHUtil.RetrieveNode(m.NodeA)));
                DA.SetData(3, new GH_StructPointRef(ggGHUtil.RetrieveNode(m.NodeB)));
                // The plane's x axis is the unit tangent at the curve start, and its y axis is the
                // orientation z axis crossed with x. For example, tangent (1,0,0) and z (0,0,1)
                // give y (0,1,0), so the plane normal matches z.
                Vector3d zAxis = m.OrientationPlane().ZAxis, xAxis = crv.TangentAtStart;
                zAxis.Unitize();
                xAxis.Unitize();
                Vector3d yAxis = Vector3d.CrossProduct(zAxis, xAxis);
                DA.SetData(4, new Plane(crv.PointAtStart, xAxis, yAxis));
                DA.SetData(5, m.Name);
                DA.SetData(6, m.Guid.ToString());
            }
        }
        public override System.Guid ComponentGuid => new System.Guid("{5F66A331-A68C-4A33-817E-8FA8C76C0D1E}");
        protected override System.Drawing.Bitmap Icon => Properties.Resources.IconDecomposeBeam;
    }
}
