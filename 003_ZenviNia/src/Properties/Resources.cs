/*
 * Supplies the plug-in's fixed naming strings for its ribbon components and a bitmap for every
 * icon property. The strings are literals returned by getters, with no stored state. Every icon
 * getter calls Blank, which opens the embedded PNG from the assembly, decodes it into a new Bitmap
 * and closes the stream. Each read therefore repeats the lookup and decode, and callers get
 * separate instances that they own.
 */
using System.Drawing;
using System.IO;

namespace ZenviNia.Properties
{
    /// <summary>
    /// The plug-in's ribbon names and icons. No icon art ships: every icon is the blank 24x24
    /// placeholder embedded beside this file.
    /// </summary>
    internal static class Resources
    {
        internal static string ComponentPrefix { get { return "ggMidas"; } }
        internal static string AnalysisPrefix { get { return "SA"; } }
        internal static string Category { get { return "MelmeBexAnalysis"; } }
        internal static string SubCategory { get { return "Midas"; } }

        private static Bitmap Blank()
        {
            // The name must match the embedded resource's namespace-qualified name exactly. If it
            // doesn't, GetManifestResourceStream returns null and constructing the Bitmap throws.
            using (Stream s = typeof(Resources).Assembly.GetManifestResourceStream("ZenviNia.Properties.blank24.png"))
                return new Bitmap(s);
        }

        /// <summary>
        /// Each read returns a new Bitmap, so two reads, even of different properties, never share
        /// one instance.
        /// </summary>
        internal static Bitmap NodeCreate { get { return Blank(); } }
        internal static Bitmap BeamCreate { get { return Blank(); } }
        internal static Bitmap CreateBeam { get { return Blank(); } }
        internal static Bitmap FEpoints { get { return Blank(); } }
        internal static Bitmap FEmesh { get { return Blank(); } }
        internal static Bitmap NodeAttribute { get { return Blank(); } }
        internal static Bitmap NodeRestraint { get { return Blank(); } }
        internal static Bitmap NodeSupport { get { return Blank(); } }
        internal static Bitmap OSNodeRestraint { get { return Blank(); } }
        internal static Bitmap ListCreate { get { return Blank(); } }
        internal static Bitmap BeamAttribute { get { return Blank(); } }
        internal static Bitmap MemberAttributes { get { return Blank(); } }
        internal static Bitmap BeamRelease { get { return Blank(); } }
        internal static Bitmap Release { get { return Blank(); } }
        internal static Bitmap BeamType { get { return Blank(); } }
        internal static Bitmap BakeStructure { get { return Blank(); } }
        internal static Bitmap TributoryLoad { get { return Blank(); } }
        internal static Bitmap ggLoadBeamUDL { get { return Blank(); } }
        internal static Bitmap pvd { get { return Blank(); } }
        internal static Bitmap pvm { get { return Blank(); } }
        internal static Bitmap pvu { get { return Blank(); } }
        internal static Bitmap IconDecomposeBeam { get { return Blank(); } }
        internal static Bitmap IconConvertMesh { get { return Blank(); } }
        internal static Bitmap IconCreateArea { get { return Blank(); } }
        internal static Bitmap IconCreateGroup { get { return Blank(); } }
    }
}
