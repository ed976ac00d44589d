using Rhino.Geometry;
using System;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Abstract load with distribution over axis
    /// </summary>
    public abstract class StructLoadDist : StructLoad, IStructLoadDirected, IStructDistributedLoad
    {
        /// <summary>
        /// Reference system for definition of load
        /// </summary>
        public AxisReference mAxisRef = AxisReference.GLOBAL;
        /// <summary>
        /// Axis ID
        /// </summary>
        internal int axId;
        /// <summary>
        /// Load direction
        /// </summary>
        public DIRECTION mDir = DIRECTION.X;
        /// <summary>
        /// If true, the load is projected, otherwise it's not
        /// </summary>
        public bool mProjected = false;
        /// <summary>
        /// Parse String for AxisReference
        /// </summary>
        /// <param name="str">String to be parsed</param>
        /// <param name="axisID">ID of axis if it's an axis</param>
        /// <returns>AxisReference value </returns>
        internal static AxisReference parseRef(string str, ref int axisID)
        {
            // Names are matched case-insensitively; checked before the numeric parse so these
            // words never become axis ids.
            if (string.Compare(str, "GLOBAL", true) == 0)
                return AxisReference.GLOBAL;
            if (string.Compare(str, "LOCAL", true) == 0)
                return AxisReference.LOCAL;
            if (string.Compare(str, "ELEMENT", true) == 0)
                return AxisReference.ELEMENT;
            // A numeric string is taken as an axis id and written to axisID.
            if (int.TryParse(str, out axisID))
                return AxisReference.AXIS;
            // Anything unrecognised, including an empty string, falls back to GLOBAL; axisID is
            // then set by the failed TryParse to 0.
            return AxisReference.GLOBAL;
        }
        /// <summary>
        /// Normal Constructor for StructLoadDist
        /// </summary>
        public StructLoadDist() : base() { }
        /// <summary>
        /// Copy Constructor for StructLoadDist
        /// </summary>
        /// <param name="ld">StructLoadDist</param>
        protected StructLoadDist(StructLoadDist ld) : base(ld)
        {
            axId = ld.axId;
            mLoad = ld.mLoad;
            mDir = ld.mDir;
            mAxisRef = ld.mAxisRef;
            mProjected = ld.mProjected;
        }
        protected StructLoadDist(int id, int caseID, AxisReference axis, bool projected, DIRECTION dir, double load)
            : base(id, caseID, 0)
        {
            mAxisRef = axis;
            mProjected = projected;
            mDir = dir;
            mLoad = load;
        }      
        /// <summary>
        /// Get associated StructuralAxis
        /// </summary>
        /// <returns></returns>
        public StructAxis StructAxis()
        {
            // Every reference other than AXIS returns a new global Cartesian axis on the world XY
            // plane.
            if (mAxisRef != AxisReference.AXIS)
                return new StructAxis(0, "Global", STRUCTAXISTYPE.CART, Plane.WorldXY);
            // axId is looked up only for AXIS references.
            return mModel.Database.Axes[axId];
        }
        /// <summary>
        /// Get type string for load
        /// </summary>
        /// <param name="uniform">uniform load if true</param>
        /// <returns>Load type string</returns>
        protected string typeDir(bool uniform)
        {
            // Forces use FY for uniform and PY for other loads; moments switch these below.
            string pre = (uniform ? "FY" : "PY");
            string dir;
            // Only GLOBAL gives "G"; every other reference is "L".
            switch (mAxisRef)
            {
                case AxisReference.GLOBAL:
                    dir = "G";
                    break;
                default:
                    dir = "L";
                    break;
            }
            if (mDir == DIRECTION.X)
                dir += "X";
            else if (mDir == DIRECTION.Y)
                dir += "Y";
            else if (mDir == DIRECTION.Z)
                dir += "Z";
            else
            {
                // Any direction other than X, Y, Z is treated as a moment. Example: uniform,
                // GLOBAL, YY gives "MY_GY"; non-uniform, LOCAL, X gives "PY_LX".
                pre = (uniform ? "MY" : "MPY");
                if (mDir == DIRECTION.XX)
                    dir += "X";
                else if (mDir == DIRECTION.YY)
                    dir += "Y";
                else if (mDir == DIRECTION.ZZ)
                    dir += "Z";
            }
            // If the direction is none of the six listed, only "G" or "L" follows the underscore.
            return pre + "_" + dir;
        }
    }
}
