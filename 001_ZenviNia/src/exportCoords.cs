/*
 * Defines a Rhino command that does no work itself and passes each run to the shared GGRhinoUtil
 * instance's extractNodes.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;

namespace ZenviNia
{
    public class exportCoords : Rhino.Commands.Command
    {
        /// <summary>
        /// Rhino identifies the command by this fixed Guid, so it must stay unchanged.
        /// </summary>
        public override Guid Id
        { get { return new Guid("{6C5CF27F-39FA-4D9B-B707-B4953A1765DD}"); } }

        public override string EnglishName
        { get { return ggPluginAssembly.strCmdPref + "ExportPoints"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return (Result)GGRhinoUtil.Instance.extractNodes();
        }
    }
}
