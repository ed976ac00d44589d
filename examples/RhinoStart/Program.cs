using System;
using Rhino;

namespace ZenviNia.Examples
{
    /// <summary>
    /// Rhino's part: a new document, the plug-in loaded, and each line typed on standard input
    /// run as the command line runs it.
    /// </summary>
    internal static class RhinoStart
    {
        private static void Main()
        {
            RhinoDoc.CreateHeadless(null);
            // A scripted run has nobody to close the licence message box.
            ggGHUtil.LicenseSuppression = true;
            RhinoApp.LoadPlugIn(typeof(ggPluginAssembly).Assembly);
            RhinoApp.WriteLine("Commands: " + string.Join(", ", System.Linq.Enumerable.Select(RhinoApp.Commands, c => c.EnglishName)));
            string line;
            while ((line = Console.ReadLine()) != null)
                if (line.Trim().Length > 0)
                    RhinoApp.RunScript(line, true);
            RhinoApp.Exit();
        }
    }
}
