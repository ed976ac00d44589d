/*
 * Static settings shared by the Grasshopper components: category and subcategory names, short
 * labels and command prefixes, and the toolbar bitmaps taken from the project's resources.
 */
using System.Drawing;

namespace ZenviNia.GH
{
    internal class ggGH
    {
        internal static string mGHCat = "MelmeBexAnalysis";
        internal static string mGHCatShortName = "SA";
        /// <summary>
        /// Each bitmap is read once, when ggGH's static fields are initialized, and the same Bitmap
        /// instance is then shared by every caller.
        /// </summary>
        internal static Bitmap mAddNode = ZenviNia.Properties.Resources.NodeCreate;
        internal static string mApplication = "Midas";
        internal static Bitmap mAddBeam = ZenviNia.Properties.Resources.BeamCreate;
        internal static Bitmap mAddFE = ZenviNia.Properties.Resources.FEpoints;
        internal static Bitmap mGenFE = ZenviNia.Properties.Resources.FEmesh;
        internal static Bitmap mNodeAtt = ZenviNia.Properties.Resources.NodeAttribute;
        internal static Bitmap mNodeRestraint = ZenviNia.Properties.Resources.NodeRestraint;
        internal static Bitmap mNodeSupport = ZenviNia.Properties.Resources.NodeSupport;
        internal static Bitmap mCreateList = ZenviNia.Properties.Resources.ListCreate;
        internal static Bitmap mBeamAtt = ZenviNia.Properties.Resources.BeamAttribute;
        internal static Bitmap mBeamRel = ZenviNia.Properties.Resources.BeamRelease;
        internal static Bitmap mBeamType = ZenviNia.Properties.Resources.BeamType;
        internal static Bitmap mBake = ZenviNia.Properties.Resources.BakeStructure;
        internal static Bitmap mTribLoad = ZenviNia.Properties.Resources.TributoryLoad;
        /// <summary>
        /// Several string settings are declared on one line; mLabelLoadCaseAbr is the abbreviated
        /// form used alongside mLabelLoadCase.
        /// </summary>
        internal static string mPref = "ggMidas", mGHSubCat = "Midas", mLabelBeam = "Beam", mLabelNode = "Node", mLabelLoadCase = "Case", mLabelLoadCaseAbr = "C";
    }
}
