/*
 * Plain data holders for a structural model. An alignment holds chainage/radius points, optionally
 * a type code and the ID of a grid plane. A vehicle path refers to a section by ID and carries an
 * offset, an interval, an evaluation type and a length. A path load refers to a load by ID.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZenviNia.Structure
{
    public class Alignment : StructObj
    {
        internal int mGrid;
        internal int mType;
        /// <summary>
        /// Points are copied into this list by the constructors, so later changes to the caller's
        /// list do not affect the alignment.
        /// </summary>
        internal List<AlignmentPoint> mPoints = new List<AlignmentPoint>();
        public Alignment() : base()
        {
        }
        public Alignment(int id, string name, List<AlignmentPoint> alignPoints) : base(id, name)
        {
            mPoints.AddRange(alignPoints);
        }
        /// <summary>
        /// Chains to the public constructor to copy the points, then stores d as the type code.
        /// </summary>
        internal Alignment(int a, string b, List<AlignmentPoint> c, int d) : this(a, b, c)
        {
            mType = d;
        }
        /// <summary>
        /// Stores the grid plane's topology ID in mGrid.
        /// </summary>
        internal Alignment(int a, string b, StructGridPlane c, List<AlignmentPoint> d) : this(a, b, d) { mGrid = c.mID; }
    }
    public class AlignmentPoint
    {
        public double Chainage;
        public double Radius;
        public AlignmentPoint(double chainage, double radius)
        {
            Chainage = chainage;
            Radius = radius;
        }
    }
    public class PathVehicle : StructObj
    {
        internal int mSectionID;
        internal double mOffset;
        internal double mInterval;
        /// <summary>
        /// Defaults that apply until changed: evaluation type 1 and length 0.5.
        /// </summary>
        internal int mEvaluationType = 1;
        internal double mLength = .5;
        public PathVehicle() : base() { }
        public PathVehicle(int id, string name, int alignment) : base (id, name)
        {
            // The alignment argument is stored as the section ID; no separate alignment field
            // exists.
            mSectionID = alignment;
        }
    }
    public class PathLoad : StructObj
    {
        internal int mLoadId;
        public PathLoad() : base() { }
    }
}
