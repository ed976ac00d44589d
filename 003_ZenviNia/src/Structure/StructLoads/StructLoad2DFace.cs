using Rhino.Geometry;
using ZenviNia.Ifc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Load located at 2d Surface
    /// </summary>
    public class StructLoad2DFace : StructLoadDist
    {
        /// <summary>
        /// Surface load intensity at node 2
        /// </summary>
        internal double mLoadNode2 = double.NaN;
        /// <summary>
        /// Surface load intensity at node 3
        /// </summary>
        internal double mLoadNode3 = double.NaN;
        /// <summary>
        /// Surface load intensity at node 4
        /// </summary>
        internal double mLoadNode4 = double.NaN;
        /// <summary>
        /// Normal Constructor for StructLoad2DFace
        /// </summary>
        internal StructLoad2DFace() : base() { }
        /// <summary>
        /// Copy Constructor for StructLoad2DFace
        /// </summary>
        /// <param name="l">StructLoad2DFace</param>
        internal StructLoad2DFace(StructLoad2DFace l) : base(l) { }
        /// <summary>
        /// Parse StructLoad2DFace from string
        /// </summary>
        /// <param name="str">String</param>
        /// <returns>StructLoad2DFace</returns>
        internal static StructLoad2DFace Parse(string str)
        {
            // Uses default scale factors, since no scale is passed in.
            return parse(getFields(str), new StructureModel.ScaleFactors());
        }
        /// <summary>
        /// Parse StructLoad2DFace
        /// </summary>
        /// <param name="fields">List of strings</param>
        /// <param name="scale">Scale factors</param>
        /// <returns>StructLoad2DFace</returns>
        internal static StructLoad2DFace parse(List<string> fields, StructureModel.ScaleFactors scale)
        {
            // Always returns null, so no face load is produced from text.
            return null;
        }

        /// <summary>
        /// Create Load for Ifc
        /// </summary>
        /// <param name="im">FemIfcModel</param>
        /// <param name="lc">Ifc Structural Load Case</param>
        internal override void triggerIFC(IfcStructuralAnalysisModel im, IfcStructuralLoadCase lc)
        {
            // Only mLoad is used; the per-node intensities are not included. Moment directions
            // give a zero vector. Example: mLoad 5 with Z gives (0, 0, 5).
            Vector3d v = (mDir == DIRECTION.X ? mLoad * Vector3d.XAxis : mDir == DIRECTION.Y ? mLoad * Vector3d.YAxis : (mDir == DIRECTION.Z ? mLoad * Vector3d.ZAxis : Vector3d.Zero));
            IfcStructuralLoadPlanarForce l = new IfcStructuralLoadPlanarForce(im.Database);
            l.Name = Name;
            l.PlanarForce = v;
            // The global flag is true only for GLOBAL references; other references are passed as
            // local.
            lc.AddStructuralSurfaceMemberLoad(Name, ifcSurfaces(), l, mAxisRef == AxisReference.GLOBAL, mProjected, new List<int>());
        }
    }

    /// <summary>
    /// Set of 4 node loads on 2d faces
    /// </summary>
    internal class StructLoad2DQuadFace : StructLoad2DFace
    {
        /// <summary>
        /// Node Loads
        /// </summary>
        double[] mQuadLoads = new double[4] { 0, 0, 0, 0 };
        /// <summary>
        /// Normal Constructor for StructLoad2DQuadFace
        /// </summary>
        internal StructLoad2DQuadFace() : base() { }
    }
}
