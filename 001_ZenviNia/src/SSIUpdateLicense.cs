/*
 * Rhino command named with the shared command prefix plus a license-update suffix; it casts the
 * value from GGRhinoUtil.updateLicense to a command Result.
 */
using Rhino.Commands;
using System;

namespace ZenviNia
{
    public class SSIUpdateLicense : Rhino.Commands.Command
    {
        public override Guid Id
        {
            get { return new Guid("{4CBBD154-D688-44FA-82EA-886944AB9A68}"); }
        }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ZZLicenseUpdate"; } }

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            return (Result)GGRhinoUtil.Instance.updateLicense();
        }
    }
}
