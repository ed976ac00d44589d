/*
 * Holds meshing settings for 2D regions as plain fields, with defaults set in constructors.
 * RegionAttributes bundles a region type, a MESHTOOLS instance and generation options. MESHTOOLS
 * itself is empty, so its subclasses carry the tool-specific values, and a default region uses
 * CM2_MESHTOOLS.
 */
using System.Drawing;
using Ifc = ZenviNia.Ifc;

namespace ZenviNia.Structure.GSA
{
    public class MESHTOOLS
    {

    }
    public class CM2_MESHTOOLS : MESHTOOLS
    {
        public bool mCreateTriangles;
        public bool mOddElements;
        public bool mSplitQuads;
        public int mOptimumLevel;
        public double mTarget;
        public double mMaxGradient;
        public double mShapeWeight;
        /// <summary>
        /// mCreateTriangles and mOddElements are left at false; only the split, level, target,
        /// gradient and weight fields get starting values here.
        /// </summary>
        public CM2_MESHTOOLS()
        {
            mSplitQuads = true;
            mOptimumLevel = 3;
            mTarget = 1;
            mMaxGradient = 0.5;
            mShapeWeight = 0.6;
        }
    }
    public class QUADBUILD : MESHTOOLS
    {
        public MESHGENSTEP mStep;
        public MESHGENSPEED mSpeed;
        public MESHGENDENSITY mDensity;

        /// <summary>
        /// mStep and mSpeed keep their enum default, the zero value.
        /// </summary>
        public QUADBUILD()
        {
            mDensity = MESHGENDENSITY.SPARSE;
        }
    }
    public class RegionAttributes
    {
        public REGIONTYPE mType;
        public MESHTOOLS mMeshTools;
        public int mLoID;
        public MESHGenElem mElem;
        public MESHGENCAD mCad;
        public MESHGENBANDWIDTH mBandWidth;
        public MESHGENOFFSET mOffset;
        public MESHGENMEMB mMemb;
        public MESHGENSS mSoilSpring;
        public MESHINGOPTION mOption;
        public int mGrid;
        public bool mQuadMesh;
        public double mElementSize;
        public string mName;
        public Color mCol;
        public RegionAttributes()
        {
            mType = REGIONTYPE.TWOD_MESH;
            mLoID = 1;
            mElem = 0;
            mCad = 0;
            mBandWidth = MESHGENBANDWIDTH.NO;
            mOffset = MESHGENOFFSET.NO;
            mMemb = MESHGENMEMB.NO;
            mSoilSpring = MESHGENSS.NO;
            mQuadMesh = true;
            mMeshTools = new CM2_MESHTOOLS();
            mElementSize = 0.1;
            mName = "";
            mOption = 0;
            mGrid = 0;
            mCol = Color.Empty;
        }
        /// <summary>
        /// Runs the default constructor first, so the fields not copied here (mLoID, mQuadMesh,
        /// mElementSize, mName, mCol) keep their defaults rather than the source's values.
        /// mMeshTools is copied as a reference, so both objects share one tool instance.
        /// </summary>
        public RegionAttributes(RegionAttributes atts) : this()
        {
            mType = atts.mType;
            mMeshTools = atts.mMeshTools;
            mElem = atts.mElem;
            mCad = atts.mCad;
            mBandWidth = atts.mBandWidth;
            mOffset = atts.mOffset;
            mMemb = atts.mMemb;
            mSoilSpring = atts.mSoilSpring;
            mOption = atts.mOption;
            mGrid = atts.mGrid;
        }
    }
}
