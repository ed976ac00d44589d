/*
 * Defines a Rhino command that hands each run to the shared GGRhinoUtil instance's getSummary and
 * returns its result.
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
    public class getSelectionSumm : Command
    {
        public override Guid Id
        { get { return new Guid("{F529497A-42D5-4BEA-9EA9-D6B492BDB631}"); } }

        public override string EnglishName
        { get { return ggPluginAssembly.strCmdPref + "GetSelectSummary"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The value is cast to Result, so its number picks the outcome Rhino reports.
            return (Result)GGRhinoUtil.Instance.getSummary();
        }
    }
}
