/*
 * Assembly-wide static values: the version string read from the executing assembly, a shared
 * options object, the plug-in name, and the command prefix, plug-in id and file strings for .mct
 * data.
 */
using ZenviNia.GGRhino;
using Grasshopper.Kernel;
using System;
using System.Reflection;

namespace ZenviNia
{
    internal class ggAssembly
    {
        internal static string Version = "unknown";
        internal static MelmeBexOptions mOptions = new MelmeBexOptions();
        internal static string mName = "ggRhinoMidas";

        static ggAssembly()
        {
            // Reflection failures are swallowed so the static constructor cannot throw; Version
            // then stays "unknown".
            try
            {
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch(Exception)
            {

            }
            try
            {
                // mName starts non-empty, so the assembly name is used only if its initializer is
                // empty.
                if (string.IsNullOrEmpty(mName))
                    mName = Assembly.GetExecutingAssembly().GetName().Name;
            }
            catch (Exception)
            {

            }
        }
        
    }
    internal class ggPluginBasic
    {
        internal static string strCmdPref = "ggMidas";
        public static Guid mPlugInID = new Guid("{0463C260-4848-4B7C-A071-21A759BEA021}");
        internal static string abrev = "MDS";
        internal static string mExtText = ".mct";
        internal static string fileDesc = "Midas Structural Data (*.mct)";
        internal static string dlgFileDesc = "Midas Structural Data (*.mct)|*.mct";
        internal static string mStrModelType = "MDS";
        internal static string mStrModelTypeAbrev = "MDS";
        /// <summary>
        /// Static initializers run in textual order, so strCmdPref is already set when these two
        /// strings are built, giving "ggMidasZZLicenseRequest" and "ggMidasZZSupportRequest".
        /// </summary>
        internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
        internal static string mSupportRequest = strCmdPref + "ZZSupportRequest";
    }
}
