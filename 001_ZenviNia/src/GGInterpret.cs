/*
 * Registers a script-runner Rhino command that asks whether to read input from a file or the
 * clipboard, then passes the choice to GGRhinoUtil.openModel.
 */
using Rhino.Commands;
using System;

namespace ZenviNia
{
    [Rhino.Commands.CommandStyle(Style.ScriptRunner)]
    public class GGInterpret : global::Rhino.Commands.Command
    {
        public override string EnglishName
        {
            get { return "ggImportMidas"; }
        }
        public override Guid Id
        {
            get { return new Guid("{C59006F7-5196-4B72-82E5-270D7AF5D463}"); }
        }

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            // The toggle starts on File (true); choosing Clipboard passes false to openModel.
            Rhino.Input.Custom.GetOption go = new Rhino.Input.Custom.GetOption();
            Rhino.Input.Custom.OptionToggle tgl = new Rhino.Input.Custom.OptionToggle(true, "Clipboard", "File");
            int index = go.AddOptionToggle("Input", ref tgl);
            Rhino.Input.GetResult res = go.Get();
            // Each pick of the option flips the toggle and prompts again; any result other than an
            // option pick or a cancel, such as pressing Enter, moves on.
            while (res == Rhino.Input.GetResult.Option)
                res = go.Get();
            if (res == Rhino.Input.GetResult.Cancel)
                return Result.Cancel;
            // No filename is passed, and the last argument is true only in interactive mode.
            return GGRhinoUtil.Instance.openModel(doc,"", tgl.CurrentValue, mode == Rhino.Commands.RunMode.Interactive) ? Result.Success : Result.Failure;
        }
    }
}
