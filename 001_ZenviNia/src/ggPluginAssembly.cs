/*
 * Defines a Rhino file-import plug-in that loads at startup and hands its work to GGRhinoUtil.
 * OnLoad creates that helper with this plug-in and runs its init. The other overrides reach the
 * helper through GGRhinoUtil.Instance, covering file-type listing, file reading, document save and
 * load, and shutdown. The helper's state is kept in saved Rhino documents as a single string in a
 * versioned chunk, and that string is passed back to the helper when a document is read.
 */
using Rhino;
using Rhino.FileIO;
using Rhino.PlugIns;
using System;
using System.Reflection;

namespace ZenviNia
{
    public class ggPluginAssembly : FileImportPlugIn
    {
        internal static string strCmdPref = "ggMidas";
        public static Guid mPlugInID = new Guid("{0463C260-4848-4B7C-A071-21A759BEA021}");
        internal static string mName = "ggMidas";
        internal static string fileDesc = "Midas Structural Data (*.mgt)";
        internal static string dlgFileDesc = "Midas Structural Data (*.mgt)|*.mgt";
        internal static string abrev = "Midas";
        internal static string mExt = ".mgt";
        internal static string mStrModelTypeAbrev = "MIDAS";
        internal static string mStrModelType = "MIDAS";
        internal static string mSSITAG = "gg" + abrev;
		
		/// <summary>
		/// Static fields initialize in textual order, so strCmdPref must stay declared above this
		/// line; otherwise the prefix would be missing from the command name.
		/// </summary>
		internal static string mLicRequest = strCmdPref+"ZZLicenseRequest";
        internal static string mVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        internal static bool mInit = true;

        public override PlugInLoadTime LoadTime { get { return PlugInLoadTime.AtStartup; } }
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            try
            {
                GGRhinoUtil ggUtil = new GGRhinoUtil(this);
                return ggUtil.init(ref errorMessage);
            }
            catch (Exception exc) { errorMessage = "Exception " + mName + " " + exc.Message; }
            // If an exception is thrown, it is recorded in errorMessage, but the load still
            // reports Success.
            return LoadReturnCode.Success;
        }

        protected override void OnShutdown()
        {
            GGRhinoUtil.Instance.unload();
        }

        protected override FileTypeList AddFileTypes(FileReadOptions options)
        {
            FileTypeList types = new FileTypeList();
            string strExt = "";
            string description = GGRhinoUtil.Instance.AddFileType(ref strExt);
            types.AddFileType(description, strExt);
            return types;
        }

        protected override bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
        {
            return GGRhinoUtil.Instance.openModel(doc, filename, true, false);
        }
        protected override bool ShouldCallWriteDocument(FileWriteOptions options)
        {
            // Saves that target file versions 2 or 3, and saves of selected objects only, skip the
            // plug-in's document data.
            if (options.FileVersion == 2 || options.FileVersion == 3)
                return false;
            if (options.WriteSelectedObjectsOnly)
                return false;
            return true;
        }
        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            string str = GGRhinoUtil.Instance.writeDoc();
            // When the helper returns an empty string, nothing is written, not even the chunk
            // version.
            if (!string.IsNullOrEmpty(str))
            {
                archive.Write3dmChunkVersion(1, 0);
                archive.WriteString(str);
            }
        }
        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            int major = 0, minor = 0;
            // Any read failure is swallowed, so the rest of the document still opens.
            try
            {
                archive.Read3dmChunkVersion(out major, out minor);
                string str = archive.ReadString();
                if (!string.IsNullOrEmpty(str))
                    GGRhinoUtil.Instance.ReadDocument(str);
            }
            catch (Exception)
            {
            }
        }
        public override object GetPlugInObject() { Guid ggID = Guid.Empty; return GGRhinoUtil.GetPlugInObjectInterface(ref ggID); }
    }
}
