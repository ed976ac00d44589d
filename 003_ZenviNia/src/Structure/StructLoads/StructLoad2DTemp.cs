using Rhino.Geometry;
using ZenviNia.Ifc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// StructLoad2DTemp
    /// </summary>
    public class StructLoad2DTemp : StructLoad
    {
        /// <summary>
        /// Local Temperature type
        /// </summary>
        public enum TYPE
        {
            /// <summary>
            /// Constant temperature difference
            /// </summary>
            CONS,
            /// <summary>
            /// Linear temperature difference over thickness
            /// </summary>
            DZ,
            /// <summary>
            /// General temperature difference over thickness
            /// </summary>
            GEN
        }
        /// <summary>
        /// Temperature type
        /// </summary>
        internal TYPE mTempType = TYPE.CONS;
        /// <summary>
        /// Top temperature
        /// </summary>
        internal double mTopTemp;
        /// <summary>
        /// Bottom temperature
        /// </summary>
        internal double mBottomTemp;
        /// <summary>
        /// Middle temperature
        /// </summary>
        internal double mMiddleTemp = 0;
        /// <summary>
        /// Anti-symmetric temperature difference
        /// </summary>
        internal double mAntiSymmetricDiff;
        /// <summary>
        /// Positive lateral difference
        /// </summary>
        internal double mPositiveLateralDiff;
        /// <summary>
        /// Negative lateral difference
        /// </summary>
        internal double mNegativeLateralDiff = double.NaN;
        /// <summary>
        /// Lateral center temperature
        /// </summary>
        internal double mLateralCenterTemp = double.NaN;

        /// <summary>
        /// Normal Constructor for StructLoad2DTemp
        /// </summary>
        public StructLoad2DTemp(int elem, int caseID, double load) : base(elem, caseID, load) { }
        /// <summary>
        /// Parse StructLoad2DTemp from string
        /// </summary>
        /// <param name="str">String</param>
        /// <param name="scale">Scale factors</param>
        /// <returns>StructLoad2DTemp</returns>
        internal static StructLoad2DTemp Parse(string str, StructureModel.ScaleFactors scale)
        {
            // Field splitting is delegated to getFields, with the caller's scale factors passed
            // on.
            return parse(getFields(str), scale);
        }
        /// <summary>
        /// Parse StructLoad2DTemp
        /// </summary>
        /// <param name="fields">List of components from parsing string</param>
        /// <param name="scale">Scale factors</param>
        /// <returns>StructLoad2DTemp</returns>
        internal static StructLoad2DTemp parse(List<string> fields, StructureModel.ScaleFactors scale)
        {
            // Always returns null, so no temperature load is produced from text.
            return null;
        }

        /// <summary>
        /// Adds to FemIfcModel
        /// </summary>
        /// <param name="im">Ifc Structural Analysis Model to which the results are written</param>
        /// <param name="lc">Ifc Structural Load Case</param>
        internal override void triggerIFC(IfcStructuralAnalysisModel im, IfcStructuralLoadCase lc)
        {
            // Only mLoad is passed as the temperature; the other two values are 0, so top, bottom
            // and lateral fields are not written.
            IfcStructuralLoadTemperature l = new IfcStructuralLoadTemperature(im.Database, mLoad, 0, 0);
            l.Name = Name;
            // Applied to the surface member as a planar action, whatever mTempType is.
            lc.AddStructuralSurfaceMemberLoad(Name, ifcSurfaces(), l, true, false, new List<int>());
        }
    }
}
