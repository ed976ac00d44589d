/*
 * Rhino command named by ggPluginAssembly.mLicRequest; running it returns whatever Result
 * GGRhinoUtil.requestLicense gives back.
 */
using Rhino;
using Rhino.Commands;
using System;

namespace ZenviNia
{
    public class SSIRequestLicense : global::Rhino.Commands.Command
    {
        public override Guid Id
        {
            get { return new Guid("{F3CA0C6C-4880-4849-B39A-AF27F56C5DC8}"); }
        }
        public override string EnglishName { get { return ggPluginAssembly.mLicRequest; } }
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.requestLicense();
        }

    }
}
