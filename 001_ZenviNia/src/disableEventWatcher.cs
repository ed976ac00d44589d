/*
 * Rhino command that calls GGRhinoUtil.disableEventWatcher and then always reports success,
 * because nothing from the call is checked; its name uses the shared command prefix.
 */
using Rhino.Commands;
using System;

namespace ZenviNia
{
    public class disableEventWatcher : Rhino.Commands.Command
    {
        public override Guid Id
        {
            get { return new Guid("{552834B0-0F72-4C98-B2F5-E2B9E8D5ADAE}"); }
        }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "DisableEventWatcher"; } }
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            GGRhinoUtil.Instance.disableEventWatcher();
            return Result.Success;
        }
    }
}
