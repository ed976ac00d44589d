using Rhino.Geometry;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Struct for defining load direction in Structural Analysis context
    /// </summary>
    public struct StructLoadDirection
    {
        /// <summary>
        /// Reference system for definition of load
        /// </summary>
        public AxisReference mDefinedBy;
        /// <summary>
        /// Direction of load
        /// </summary>
        public DIRECTION mDir;
        /// <summary>
        /// Constructor for StructLoadDirection
        /// </summary>
        /// <param name="reference">Reference system for definition of load</param>
        /// <param name="axis">Direction of load</param>
        public StructLoadDirection(AxisReference reference, DIRECTION axis)
        {
            // Both fields are copied as given; no check ties the direction to the reference
            // system.
            mDefinedBy = reference;
            mDir = axis;
        }
    }

}
