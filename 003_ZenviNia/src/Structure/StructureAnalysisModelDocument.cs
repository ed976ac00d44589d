using Rhino;

namespace ZenviNia.Structure
{
    /// <summary>
    /// The model's ties to the document that shows it and the Grasshopper document that owns it.
    /// </summary>
    public partial class StructureAnalysisModel
    {
        internal static bool bSuppressLicense;
        internal static string prefix = "Midas";
        internal ulong dbID;
        internal bool bRhinoDoc;
        /// <summary>
        /// End offsets no longer than this (metres) are not kept on beams.
        /// </summary>
        internal double offsetTol = 0.001;

        /// <summary>
        /// Forgets the drawn objects; unless keepDrawn they leave the document too.
        /// </summary>
        internal void close(RhinoDoc doc, bool keepDrawn)
        {
            Database.forgetDrawn(!keepDrawn && doc != null);
        }

        /// <summary>
        /// Draws the model into the active document as a bake does.
        /// </summary>
        internal bool bakeToRhino(BakeOptions options, ref string err)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                err = "No document to bake into";
                return false;
            }
            PrepareDocument(doc);
            return BakeAndReport(doc);
        }
    }
}
