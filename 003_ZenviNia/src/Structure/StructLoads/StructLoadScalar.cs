using System;
using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Load defined by a single magnitude
    /// </summary>
    internal class StructLoadScalar : StructLoad
    {
        /// <summary>
        /// Constructor for StructLoadScalar
        /// </summary>
        /// <param name="elem">Id of object to which load is applied</param>
        /// <param name="caseID">Id of loadCase</param>
        /// <param name="load">Magnitude of load</param>
        internal StructLoadScalar(int elem, int caseID, double load) : base(elem, caseID, load) { }
        /// <summary>
        /// Parse StructLoadScalar from string
        /// </summary>
        /// <param name="str">String</param>
        /// <param name="scale">Scale factors</param>
        /// <returns>StructLoadScalar</returns>
        internal static StructLoadScalar Parse(string str, StructureModel.ScaleFactors scale)
        {
            // Field splitting is delegated to getFields, with the caller's scale factors passed
            // on.
            return parse(getFields(str), scale);
        }
        /// <summary>
        /// Parse StructLoadScalar
        /// </summary>
        /// <param name="fields">List of components from parsing string</param>
        /// <param name="scale">Scale factors</param>
        /// <returns>StructLoadScalar</returns>
        internal static StructLoadScalar parse(List<string> fields, StructureModel.ScaleFactors scale)
        {
            // Always returns null, so Parse never yields a scalar load.
            return null;
        }
    }
}
