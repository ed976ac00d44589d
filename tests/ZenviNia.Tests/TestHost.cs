/*
 * Holds shared test setup and the Grasshopper solver harness. NewDoc resets the static state the
 * plug-in keeps; Parse and ParseFile fill the shared model from .mgt lines; Temp hands out paths
 * in one temporary folder; and Output captures console text. Solver places one component in a
 * fresh Grasshopper document, feeds each input through a GooSource holding the given goo, solves
 * the document, and reads outputs and messages back. Test parallelization is disabled for the
 * whole assembly because these helpers change static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenviNia.Tests
{
    /// <summary>
    /// A fresh host for each test: an empty document in metres, a fresh model, no licence box.
    /// </summary>
    internal static class TestHost
    {
        internal static RhinoDoc NewDoc()
        {
            RhinoDoc doc = RhinoDoc.CreateHeadless(null);
            doc.ModelUnitSystem = UnitSystem.Meters;
            // Scales are computed from the metre units set just above.
            GGRhino.GGRhino.setScales(doc);
            ggGHUtil.LicenseSuppression = true;
            GGRhino.MelmeBexOptions.SettingsPath = Temp("settings.txt");
            // Each test starts with no saved settings file in the temp folder.
            File.Delete(GGRhino.MelmeBexOptions.SettingsPath);
            ggAssembly.mOptions = new GGRhino.MelmeBexOptions();
            ggGHUtil.mModel = new StructureAnalysisModel();
            // Fresh options, model and context replace whatever an earlier test left behind.
            StructureModel.RhinoContext = new StructRhinoContext();
            return doc;
        }

        internal static StructureAnalysisModel Parse(params string[] lines)
        {
            // Parses into the shared model itself, so commands run afterwards see what was read.
            StructureAnalysisModel m = ggGHUtil.mModel;
            List<string> log = new List<string>();
            // The test fails if ParseText returns false; the log it fills is discarded.
            Assert.True(m.ParseText(lines.ToList(), StructObj.STATUS.ACTIVE, true, ref log));
            return m;
        }

        internal static StructureAnalysisModel ParseFile(string file)
        {
            // Data is resolved against the working folder of the test run.
            return Parse(File.ReadAllLines(Path.Combine("Data", file)));
        }

        internal static string Temp(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "zenvinia-tests");
            // CreateDirectory does nothing if the folder exists; files in it keep their names
            // across tests, so callers delete any they must start without.
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        internal static string Output(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so an action that throws, even a failing assertion inside
                // it, does not leave the console redirected.
                Console.SetOut(old);
            }
            return sw.ToString();
        }
    }

    /// <summary>
    /// An input holding whatever goo a test gives it, as a wire from another component would.
    /// </summary>
    internal class GooSource : GH_PersistentParam<IGH_Goo>
    {
        public GooSource() : base(new GH_InstanceDescription("Source", "S", "Test data", "Test", "Test")) { }
        public override Guid ComponentGuid { get { return new Guid("{6D1E0E11-9F70-4B5B-9C11-1C8E2B6F1A01}"); } }
        /// <summary>
        /// Prompts cancel, so a source only ever supplies the persistent data a test puts in it.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<IGH_Goo> values) { return GH_GetterResult.cancel; }
        protected override GH_GetterResult Prompt_Singular(ref IGH_Goo value) { return GH_GetterResult.cancel; }
    }

    /// <summary>
    /// Puts a component in a document with data on its inputs and solves it as the host does.
    /// </summary>
    internal static class Solver
    {
        internal static T Solve<T>(T component, params object[] inputs) where T : GH_Component
        {
            GH_Document doc = new GH_Document();
            doc.AddObject(component, false);
            for (int i = 0; i < inputs.Length; i++)
            {
                // A null entry leaves that input without a source.
                if (inputs[i] == null)
                    continue;
                GooSource src = new GooSource();
                // A list other than a string gives one item per element; for example a list of
                // three goo gives three items. Any other value gives one item, and each item must
                // be IGH_Goo for the cast below.
                IEnumerable<object> items = inputs[i] is System.Collections.IList && !(inputs[i] is string) ? ((System.Collections.IList)inputs[i]).Cast<object>() : new[] { inputs[i] };
                foreach (object o in items)
                    src.PersistentData.Append((IGH_Goo)o);
                doc.AddObject(src, false);
                // Entry i is wired to input i, so the order of the inputs array follows the
                // component's input order.
                component.Params.Input[i].AddSource(src);
            }
            doc.NewSolution(true);
            return component;
        }

        internal static List<IGH_Goo> Out(GH_Component c, int index)
        {
            // Collects items from every branch into one flat list, skipping nulls.
            return c.Params.Output[index].VolatileData.AllData(true).ToList();
        }

        internal static G One<G>(GH_Component c, int index = 0) where G : class, IGH_Goo
        {
            // Fails unless exactly one item is present; the item comes back as null if it is not a
            // G.
            return Assert.Single(Out(c, index)) as G;
        }

        internal static string Errors(GH_Component c)
        {
            // Errors come first, then warnings, one message per line.
            return string.Join("\n", c.RuntimeMessages(GH_RuntimeMessageLevel.Error).Concat(c.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
        }
    }
}
