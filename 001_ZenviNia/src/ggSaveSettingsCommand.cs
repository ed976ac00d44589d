/*
 * Rhino command that asks GGRhinoUtil to save its application settings and always returns Success,
 * without checking anything from that call.
 */
using Rhino.Commands;
using System;

namespace ZenviNia
{
    public class ggSaveSettingsCommand : Rhino.Commands.Command
    {
        public override Guid Id
        {
            get { return new Guid("{039FB131-7FBA-4370-AFD9-7484DFE69DD6}"); }
        }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "SaveSettings"; } }
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            GGRhinoUtil.Instance.SaveAppSettings();
            return Result.Success;
        }
    }
}
