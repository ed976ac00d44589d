using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// StructLoad with eccentricity
    /// </summary>
    internal class StructLoadDistWithEccentricity : StructLoadDist, IStructDistributedLoad
    {
        /// <summary>
        /// x eccentrictity
        /// </summary>
        internal double mEccentricity;
        /// <summary>
        /// Normal Constructor
        /// </summary>
        public StructLoadDistWithEccentricity() : base() { }
        /// <summary>
        /// Parse StructLoadDistWithEccentricity from string
        /// </summary>
        /// <param name="str">String</param>
        /// <returns>StructLoadDistWithEccentricity</returns>
        internal static StructLoadDistWithEccentricity Parse(string str)
        {
            // Uses default scale factors, since no scale is passed in.
            return parse(getFields(str), new StructureModel.ScaleFactors());
        }
        /// <summary>
        /// Parse StructLoadDistWithEccentricity
        /// </summary>
        /// <param name="fields">List of components from parsing string</param>
        /// <param name="scale">Scale factors</param>
        /// <returns>StructLoadDistWithEccentricity</returns>
        internal static StructLoadDistWithEccentricity parse(List<string> fields, StructureModel.ScaleFactors scale)
        {
            // A null field list gives null, which matches what the rest of this method returns.
            if (fields == null)
                return null;
            // The first field is normalised through cja, but the result is not used.
            string s = FieldParser.Keyword(fields[0]);
            // Always returns null, whatever the fields hold.
            return null;
        }
    }
}
