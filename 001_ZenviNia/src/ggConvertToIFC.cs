/*
 * Rhino command that runs GGRhinoUtil.ConvertToIFC and maps its boolean outcome to Success or
 * Failure; the command name is built from the shared prefix.
 */
using Rhino.Commands;
using System;

namespace ZenviNia
{
    public class ggConvertToIFC : Rhino.Commands.Command
    {
        public override Guid Id
        {
            get { return new Guid("{678F2266-BAF8-4E02-937D-D82E263E546B}"); }
        }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref +"ConvertToIFC"; } }
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.ConvertToIFC() ? Result.Success : Result.Failure;
        }
    }
}
