/*
 * Rhino command that runs GGRhinoUtil.convertFromIFC and maps its boolean outcome to Success or
 * Failure; the command name is built from the shared prefix.
 */
using Rhino.Commands;
using System;

namespace ZenviNia
{
    public class ggConvertFromIFC : Rhino.Commands.Command
    {
        public override Guid Id
        {
            get { return new Guid("{CCB77E1A-E883-42DA-BD18-1A428BFE692B}"); }
        }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref +"ConvertFromIFC"; } }
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.convertFromIFC() ? Result.Success : Result.Failure;
        }
    }
}
