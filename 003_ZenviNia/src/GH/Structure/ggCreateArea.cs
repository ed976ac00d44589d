/*
 * Builds one area finite element from a 2D property, an optional material and four corners, and
 * outputs it. Each corner can be a node ID, a node reference, or anything Grasshopper can convert
 * to a 3D point. ggGHUtil.allocateFE creates the element and may return a second element through
 * its ref argument. Every returned element is output and its ID is stored in mExistData, so
 * ClearData can release it through ggGHUtil.releaseFE before the next solve.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections.Generic;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Component for constructing Finite Element type objects from nodes or points
    /// </summary>
    public class ggCreateArea : ggGHCompStructureElement
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ggCreateArea() : base(Properties.Resources.ComponentPrefix+"гужж", "гум", "гуо")
        {}
        /// <summary>
        /// Set exposure to Quinary
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        /// <summary>
        /// ClearData
        /// </summary>
        public override void ClearData()
        {
            // Releases every element ID recorded by earlier solves before the list is emptied;
            // clearing first would lose the IDs and leave those elements unreleased.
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
            // Registration order fixes the indices that SolveInstance reads: 0 property, 1
            // material, 2 to 5 corners P0 to P3.
            pManager.AddGenericParameter("гуг", "x2dp", "2D Library property (optional)", GH_ParamAccess.item);
            pManager.AddGenericParameter("ТСМ", "mat", "Material (Object or ID)", GH_ParamAccess.item);
            pManager.AddGenericParameter("P0", "P0", "First Node Object or ID or 3D Point", GH_ParamAccess.item);
            pManager.AddGenericParameter("P1", "P1", "Second Node Object or ID or 3D Point", GH_ParamAccess.item);
            pManager.AddGenericParameter("P2", "P2", "Third Node Object or ID or 3D Point", GH_ParamAccess.item);
            pManager.AddGenericParameter("P3", "P3", "Fourth Node Object or ID or 3D Point", GH_ParamAccess.item);
        }
        /// <summary>
        /// Register Output Parameters
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // List access because a solve can yield one element or two.
            pManager.AddGenericParameter("корр", "SFE", "Wall/Floor/Plane Stress Object", GH_ParamAccess.list);
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo obj = null;
            // Without a property value nothing is read further and the output stays empty.
            if (DA.GetData(0, ref obj))
            {
                int prop = 0;
                // Checked in order: property wrapper gives its ID, an integer is taken as is, then
                // any value castable to int.
                if (obj is GH_Struct2dProp)
                    prop = (obj as GH_Struct2dProp).Value.ID;
                else if (obj is GH_Integer)
                    prop = (obj as GH_Integer).Value;
                else if (obj.CastTo(out int x))
                    prop = x;
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unknown object for PropSS2D");
                    return;
                }
                // A material that is neither a material wrapper, an integer, nor castable to int
                // stops the solve with an error.
                if (DA.GetData(1, ref obj))
                {
                    if (obj is GH_StructMaterial)
                        _ = (obj as GH_StructMaterial).Value.ID;
                    else if (obj is GH_Integer)
                        _ = (obj as GH_Integer).Value;
                    else if (!obj.CastTo(out int mat))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unknown object for Material");
                        return;
                    }
                }
                IGH_Goo ghn0 = null, ghn1 = null, ghn2 = null, ghn3 = null;
                Point3d p0 = Point3d.Unset, p1 = Point3d.Unset, p2 = Point3d.Unset, p3 = Point3d.Unset;
                // Each corner starts with a distinct negative ID and an unset point. A node or ID
                // input overwrites only the ID, and a point input overwrites only the point, so
                // allocateFE gets one usable value per corner.
                int node0 = -1, node1 = -2, node2 = -3, node3 = -4;
                if (DA.GetData(2, ref ghn0))
                {
                    if (ghn0 is GH_Integer)
                        node0 = (ghn0 as GH_Integer).Value;
                    else if (ghn0 is GH_StructPointRef)
                        node0 = (ghn0 as GH_StructPointRef).Value.ID;
                    else
                    {
                        // Each corner tries the primary conversion first and then the secondary.
                        if (!Grasshopper.Kernel.GH_Convert.ToPoint3d(ghn0, ref p0, GH_Conversion.Both))
                            return;
                    }
                }
                if (DA.GetData(3, ref ghn1))
                {
                    if (ghn1 is GH_Integer)
                        node1 = (ghn1 as GH_Integer).Value;
                    else if (ghn1 is GH_StructPointRef)
                        node1 = (ghn1 as GH_StructPointRef).Value.ID;
                    else
                    {
                        // A value that converts neither way ends the solve with no message and no
                        // output.
                        if (!Grasshopper.Kernel.GH_Convert.ToPoint3d_Primary(ghn1, ref p1) && !Grasshopper.Kernel.GH_Convert.ToPoint3d_Secondary(ghn1, ref p1))
                            return;
                    }
                }
                if (DA.GetData(4, ref ghn2))
                {
                    if (ghn2 is GH_Integer)
                        node2 = (ghn2 as GH_Integer).Value;
                    else if (ghn2 is GH_StructPointRef)
                        node2 = (ghn2 as GH_StructPointRef).Value.ID;
                    else
                    {
                        if (!Grasshopper.Kernel.GH_Convert.ToPoint3d_Primary(ghn2, ref p2) && !Grasshopper.Kernel.GH_Convert.ToPoint3d_Secondary(ghn2, ref p2))
                            return;
                    }
                }
                if (DA.GetData(5, ref ghn3))
                {
                    if (ghn3 is GH_Integer)
                        node3 = (ghn3 as GH_Integer).Value;
                    else if (ghn3 is GH_StructPointRef)
                        node3 = (ghn3 as GH_StructPointRef).Value.ID;
                    else
                    {
                        if (!Grasshopper.Kernel.GH_Convert.ToPoint3d_Primary(ghn3, ref p3) && !Grasshopper.Kernel.GH_Convert.ToPoint3d_Secondary(ghn3, ref p3))
                            return;
                    }
                }
                // Filled by allocateFE through ref only when it creates a second element;
                // otherwise it stays null.
                IStructFiniteElement es2 = null;
                StructElem.StructFiniteElemAtts atts = new StructElem.StructFiniteElemAtts();
                IStructFiniteElement fe = ggGHUtil.allocateFE(prop, node0, node1, node2, node3,
                    p0,p1,p2,p3, null, Vector3d.Unset, 0,  ref es2, atts, false);
                // A null result leaves the output empty and records nothing.
                if (fe != null)
                {
                    List<GH_StructFiniteElement> sourceAdd = new List<GH_StructFiniteElement>();
                    sourceAdd.Add(new GH_StructFiniteElement(fe));
                    // IDs are recorded so the next ClearData releases both elements.
                    mExistData.Add(fe.ID); if (es2 != null)
                    {
                        sourceAdd.Add(new GH_StructFiniteElement(es2));
                        mExistData.Add(es2.ID);
                    }
                    DA.SetDataList(0, sourceAdd);
                }
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.IconCreateArea;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid => new System.Guid("{A1AE2CC4-CDF5-4F20-BB1C-7F0F29DA5DE2}");
    }
}
