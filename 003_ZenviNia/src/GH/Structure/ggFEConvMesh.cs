/*
 * Converts a mesh into finite elements through ggGHUtil.MeshGenFE, using one 2D property and the
 * default settings of a new GH_ConvertMeshFE. After generation it writes the material ID into
 * every StructElem that was produced. It outputs those elements and the generated nodes, and
 * records the element IDs in mExistData so that ClearData releases them before the next solve.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component to convert a mesh object to finite elements
    /// </summary>
    public class ggFEConvMesh : ggGHCompStructureElement
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ggFEConvMesh() : base(Properties.Resources.ComponentPrefix+"гукщ", "гукд", "гуку")
        {
            // The component's geometry preview starts switched off.
            Hidden = true;
        }
        /// <summary>
        /// Set exposure to Quinary
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        /// <summary>
        /// ClearData
        /// </summary>
        public override void ClearData()
        {
            // Release must happen before the list is cleared, or the recorded elements could no
            // longer be found.
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseFE(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>
        /// Register Input Parameters
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("св", "св", "Properties", GH_ParamAccess.item);
            pManager.AddGenericParameter("MM", "MM", "Material", GH_ParamAccess.item);
            pManager.AddMeshParameter("MM", "MM", "Mesh to convert", GH_ParamAccess.item);
        }
        /// <summary>
        /// Register Output Parameters
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Supported", "S", "Nodes with support condition", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Nodes", "N", "Nodes", GH_ParamAccess.list);
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh m = null;
            GH_Struct2dProp prop = null;
            GH_StructMaterial mat = null;
            // All three inputs are required; if any is missing, nothing is generated or recorded.
            if (DA.GetData(0, ref prop) && DA.GetData(1, ref mat) && DA.GetData(2, ref m))
            {
                // A fresh instance each solve, so tolerance, element type and mesh options always
                // come from its defaults.
                GH_ConvertMeshFE param = new GH_ConvertMeshFE();
                List<StructNode> nodes = new List<StructNode>();
                Mesh restmesh = new Mesh();
                // A negative setting means "use the document tolerance": for example, -1 gives
                // ModelAbsoluteTolerance of the active document, or 0.0001 when no document is
                // open.
                double tol = param.mTolerance * GGRhino.GGRhino.mScaleToCAD;
                if (param.mTolerance < 0)
                {
                    RhinoDoc doc = RhinoDoc.ActiveDoc;
                    if (doc != null)
                        tol = doc.ModelAbsoluteTolerance;
                    else
                        tol = 0.0001;
                }
                List<Vector3d> offsets = new List<Vector3d>();
                List<double> eccentricities = new List<double>();
                StructElem.StructFiniteElemAtts atts = new StructElem.StructFiniteElemAtts(param.mElementType, "", 1, System.Drawing.Color.Empty, false, param.mElementOption, null,
                    null, tol, 0);
                // Only the one property ID is passed, so every generated element gets that
                // property; nodes receives the generated nodes.
                List<IStructFiniteElement> fes = ggGHUtil.MeshGenFE(new List<int>() { prop.Value.ID }, m, atts, out nodes, param.mMeshOption, offsets, eccentricities, null, out restmesh);
                List<GH_StructFiniteElement> source = new List<GH_StructFiniteElement>(fes.Count);
                int dir = mat.Value.mID;
                // OfType keeps only StructElem results and skips nulls, so other element kinds are
                // neither output nor recorded.
                IEnumerable<StructElem> elems = fes.OfType<StructElem>();
                foreach (StructElem se in elems)
                {
                    if(se != null)
                    {
                        se.mMaterialID = dir;
                        // Recorded IDs let ClearData release these elements later.
                        mExistData.Add(se.ID);
                        source.Add(new GH_StructFiniteElement(se));
                    }
                }
                DA.SetDataList(0, source);
                DA.SetDataList(1, nodes.ConvertAll(n => new GH_StructPointRef(n)));
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.IconConvertMesh;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid => new System.Guid("{BBBBAEAD-3CD1-4047-8DEC-442BD5A51D21}");
    }
}
