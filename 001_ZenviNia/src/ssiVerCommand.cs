/*
 * Rhino command that prints the running assembly's name and version to the command line and always
 * succeeds.
 */
using Rhino.Commands;
using System;
using System.Reflection;

namespace ZenviNia
{
    public class ssiVerCommand : Rhino.Commands.Command
    {
        public override Guid Id
        {
            get { return new Guid("{2FF0C92F-7283-4767-A609-93D8FAA80D5C}"); }
        }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref+"Version"; } }

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            Assembly assm = Assembly.GetExecutingAssembly();
            // AssemblyName.ToString gives the display name with version, culture and key token,
            // and the bare version number follows it here.
            Rhino.RhinoApp.Write(assm.GetName()?.ToString() + " Version " + assm.GetName().Version.ToString() + "\n");
            return Result.Success;
        }
    }
}
