/*
 * Loads the plug-in into a headless host and drives it as a user would: commands are typed through
 * Run and checked against the console text they print, while Grasshopper documents are added,
 * solved and removed to check the shared model held in ggGHUtil.mModel. Each test starts from the
 * document TestHost.NewDoc makes, which also replaces that shared model, the options and the
 * settings path. The plug-in is loaded only after that reset has run. Dispose exits the host after
 * every test, and tests run one at a time because the assembly turns parallel runs off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.GH;
using ZenviNia.Structure;

namespace ZenviNia.Tests
{
    /// <summary>
    /// The Rhino plug-in loaded into the host and its commands typed as a user types them.
    /// </summary>
    public class RhinoPlugInTests : IDisposable
    {
        /// <summary>
        /// Headless document for this test, created in metres; tests draw into it and inspect its
        /// objects.
        /// </summary>
        private readonly RhinoDoc mDoc;

        public RhinoPlugInTests()
        {
            // Building the document also resets the shared model, options and settings file, so
            // each test starts without what an earlier test parsed or saved.
            mDoc = TestHost.NewDoc();
            RhinoApp.LoadPlugIn(typeof(ggPluginAssembly).Assembly);
        }

        public void Dispose()
        {
            // xUnit builds a new instance for each test and disposes it afterwards, so the host is
            // exited once per test.
            RhinoApp.Exit();
        }

        private static string Run(string line)
        {
            // Runs the line without echo and returns everything printed to the console meanwhile,
            // so assertions can match on the command's messages.
            return TestHost.Output(() => RhinoApp.RunScript(line, false));
        }

        [Fact]
        public void LoadingStartsTheEventHandlerOnTheDocumentEvents()
        {
            Assert.NotNull(GGRhinoUtil.Instance);
            Assert.Equal(10, RhinoApp.Commands.Count());
            // Only the unit system is changed here, with no call to setScales, so the new scale of
            // 1000 must come from the plug-in's document event handler.
            mDoc.ModelUnitSystem = UnitSystem.Millimeters;
            Assert.Equal(1000, GGRhino.GGRhino.mScaleToCAD);
            GH_Document gh = new GH_Document();
            Instances.DocumentServer.AddDocument(gh);
            // Adding a Grasshopper document makes the shared model one keyed by that document's
            // RuntimeID.
            Assert.Equal(gh.RuntimeID, ggGHUtil.mModel.dbID);
            StructureAnalysisModel first = ggGHUtil.mModel;
            GH_Document other = new GH_Document();
            Instances.DocumentServer.AddDocument(other);
            Instances.ActiveCanvas.Document = gh;
            // Switching the canvas back to the first document brings back the same model instance
            // rather than building a new one.
            Assert.Same(first, ggGHUtil.mModel);
            Instances.DocumentServer.RemoveDocument(gh);
            // Removing a document drops its model from the list of models.
            Assert.DoesNotContain(first, ggGHUtil.mModels);
            Instances.DocumentServer.RemoveDocument(other);
        }

        /// <summary>
        /// One list shared by both components; each appends its Name when solved, so the list
        /// records the solve order.
        /// </summary>
        private class Order : List<string> { }

        /// <summary>
        /// Marked with ggGHFirstSolve, which the test expects to be solved ahead of ordinary
        /// components while the event watcher is on.
        /// </summary>
        private class FirstComp : ggGHComp, ggGHFirstSolve
        {
            internal Order mOrder;
            public FirstComp() : base("First", "F", "", "Test", "Test") { }
            protected override void RegisterInputParams(GH_InputParamManager pManager) { }
            protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
            /// <summary>
            /// Recording its name is the only effect; it has no inputs or outputs.
            /// </summary>
            protected override void SolveInstance(IGH_DataAccess DA) { mOrder.Add(Name); }
            public override Guid ComponentGuid { get { return new Guid("{0F0F0000-0000-0000-0000-000000000001}"); } }
        }

        /// <summary>
        /// Ordinary component, added to the document first so that insertion order alone would
        /// solve it first.
        /// </summary>
        private class PlainComp : ggGHComp
        {
            internal Order mOrder;
            public PlainComp() : base("Plain", "P", "", "Test", "Test") { }
            protected override void RegisterInputParams(GH_InputParamManager pManager) { }
            protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
            protected override void SolveInstance(IGH_DataAccess DA) { mOrder.Add(Name); }
            public override Guid ComponentGuid { get { return new Guid("{0F0F0000-0000-0000-0000-000000000002}"); } }
        }

        [Fact]
        public void FirstSolveComponentsRunInAPassOfTheirOwnUntilTheWatcherIsDisabled()
        {
            Order order = new Order();
            GH_Document gh = new GH_Document();
            Instances.DocumentServer.AddDocument(gh);
            gh.AddObject(new PlainComp { mOrder = order }, false);
            gh.AddObject(new FirstComp { mOrder = order }, false);
            gh.NewSolution(true);
            Assert.Equal(new[] { "First", "Plain" }, order);
            // One NewSolution call leaves the count at 3 while the watcher is on, yet the later
            // call after disabling it adds only 1, so the first-solve pass costs extra solutions.
            Assert.Equal(3, gh.SolutionCount);
            Run("ggMidasDisableEventWatcher");
            order.Clear();
            gh.NewSolution(true);
            // With the watcher off, solving follows insertion order again: Plain, then First.
            Assert.Equal(new[] { "Plain", "First" }, order);
            Assert.Equal(4, gh.SolutionCount);
            Instances.DocumentServer.RemoveDocument(gh);
        }

        [Fact]
        public void VersionNamesThePlugInAssembly()
        {
            // Carriage returns are stripped so the comparison does not depend on the line ending
            // the host prints.
            Assert.Equal("ggMidas, Version=25.6.27.8, Culture=neutral, PublicKeyToken=null Version 25.6.27.8\n", Run("ggMidasVersion").Replace("\r", ""));
        }

        [Fact]
        public void ImportsStayBehindTheLicenceCheck()
        {
            string model = Path.GetFullPath(Path.Combine("Data", "model.mgt"));
            // The host's own importer, ggImportMidas with a file, and ggImportMidas with clipboard
            // input all fail at the licence check.
            string text = Run("_Import " + model);
            Assert.Contains("No licence has been granted", text);
            Assert.Contains("Unable to import", text);
            Assert.Contains("ggImportMidas: Failure", Run("ggImportMidas File " + model));
            Assert.Contains("No licence has been granted", Run("ggImportMidas Input=Clipboard"));
            // Escaping the prompt reports Cancel rather than Failure.
            Assert.Contains("ggImportMidas: Cancel", Run("ggImportMidas Input=Clipboard _Escape"));
            Assert.Empty(ggGHUtil.mModel.Database.Nodes);
            // The failed imports leave both the model and the document empty.
            Assert.Empty(mDoc.Objects);
        }

        [Fact]
        public void TheDocumentKeepsTheModelsSourceAndTitle()
        {
            ggGHUtil.mModel.Database.mSourcePath = "C:\\models\\frame.mgt";
            ggGHUtil.mModel.Information.Title = "Frame";
            string path = TestHost.Temp("doc.3dm");
            Run("_Save " + path);
            // Replacing the model before opening shows that the source path and title are read
            // back from the saved file.
            ggGHUtil.mModel = new StructureAnalysisModel();
            Run("_Open " + path);
            Assert.Equal("C:\\models\\frame.mgt", ggGHUtil.mModel.Database.mSourcePath);
            Assert.Equal("Frame", ggGHUtil.mModel.Information.Title);
            ggGHUtil.mModel = new StructureAnalysisModel();
            Run("_Save " + path);
            Run("_Open " + path);
            // A fresh model saves an empty source path, which overwrites the earlier value on the
            // next open.
            Assert.Equal("", ggGHUtil.mModel.Database.mSourcePath);
            // Exactly one plug-in is loaded, and its plug-in object is the shared utility
            // instance.
            Assert.Same(GGRhinoUtil.Instance, RhinoApp.PlugIns.Single().GetPlugInObject());
        }

        [Fact]
        public void ExportPointsWritesTheNodesToAFileOrTheCommandLine()
        {
            // The parse fills the shared model, which is what the export command reads.
            TestHost.ParseFile("model.mgt");
            string path = TestHost.Temp("nodes.txt");
            Run("ggMidasExportPoints " + path);
            // Each node is written as one line in the form NODE,id,x,y,z.
            Assert.Equal(new[] { "NODE,1,0,0,0", "NODE,2,5,0,0", "NODE,3,5,4,0", "NODE,4,0,4,0" }, File.ReadAllLines(path));
            // Without a path the same lines are printed to the command line.
            Assert.Contains("NODE,3,5,4,0", Run("ggMidasExportPoints"));
            ggGHUtil.mModel = new StructureAnalysisModel();
            // An empty model makes the command report Nothing.
            Assert.Contains("ggMidasExportPoints: Nothing", Run("ggMidasExportPoints"));
        }

        [Fact]
        public void SelectionSummaryCountsTheSelectedModelObjectsByKind()
        {
            StructureAnalysisModel m = TestHost.ParseFile("model.mgt");
            m.DrawModel(mDoc);
            foreach (Rhino.DocObjects.RhinoObject o in mDoc.Objects.Take(5))
                mDoc.Objects.Select(o.Id);
            mDoc.Objects.AddPoint(new Point3d(9, 9, 9), null);
            // The five selected objects are counted as 1 EL and 4 NODE.
            Assert.Equal("1 EL, 4 NODE\n", Run("ggMidasGetSelectSummary").Replace("\r", ""));
        }

        [Fact]
        public void LicenceCommandsSayTheServiceRefuses()
        {
            // Replacing ShowEula keeps any dialog from opening; declining stops the request with
            // "not accepted" before the service is called.
            GGRhinoUtil.ShowEula = () => false;
            Assert.Contains("not accepted", Run("ggMidasZZLicenseRequest"));
            GGRhinoUtil.ShowEula = () => true;
            // Once the terms are accepted the request goes on and fails because no licence server
            // answers.
            string text = Run("ggMidasZZLicenseRequest");
            Assert.Contains("The licence service refused: No licence server is available", text);
            Assert.Contains("ggMidasZZLicenseRequest: Failure", text);
            Assert.Contains("ggMidasZZLicenseUpdate: Failure", Run("ggMidasZZLicenseUpdate"));
            Assert.Equal(LicenseManager.Status.NotLicensed, LicenseManager.Instance.checkLicense());
            Assert.Equal(LicenseManager.Status.NotLicensed, LicenseManager.Instance.checkOfflineLicense());
        }

        [Fact]
        public void IfcCommandsNeedTheLicenceAndAnIfcFile()
        {
            TestHost.ParseFile("model.mgt");
            string ifc = TestHost.Temp("out.ifc");
            string text = Run("ggMidasConvertToIFC " + ifc);
            Assert.Contains("No licence has been granted", text);
            // The licence check refuses the conversion before anything is written.
            Assert.False(File.Exists(ifc));
            // The .mgt input is rejected as not an IFC even without a licence, so the file type is
            // checked before the licence.
            Assert.Contains("is not an IFC", Run("ggMidasConvertFromIFC " + Path.GetFullPath(Path.Combine("Data", "model.mgt"))));
            string real = TestHost.Temp("real.ifc");
            // Writes a real IFC file straight through the model's API so that the command gets
            // past the file-type check and reaches the licence check.
            ggGHUtil.mModel.ToDatabaseIfc(Ifc.ModelView.Ifc4NotAssigned, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(real);
            Assert.Contains("No licence has been granted", Run("ggMidasConvertFromIFC " + real));
            // Escaping this command's file prompt reports Failure, unlike ggImportMidas, which
            // reports Cancel.
            Assert.Contains("ggMidasConvertToIFC: Failure", Run("ggMidasConvertToIFC _Escape"));
        }

        [Fact]
        public void SaveSettingsWritesTheSettingsFile()
        {
            // Deleting the file first means the assertion can only pass on a file the command
            // itself wrote to the temp settings path.
            File.Delete(GGRhino.MelmeBexOptions.SettingsPath);
            Run("ggMidasSaveSettings");
            Assert.Contains("optDraw3D=", File.ReadAllText(GGRhino.MelmeBexOptions.SettingsPath));
        }

        [Fact]
        public void MissingAndEmptyFilesGiveNoModel()
        {
            // A missing file gives null from readLines and prints a message naming the file.
            string text = TestHost.Output(() => Assert.Null(TextFile.readLines(TestHost.Temp("absent.mgt"))));
            Assert.Contains("absent.mgt", text);
            string empty = TestHost.Temp("empty.mgt");
            // Holds only a comment and a NODE line with no block heading before it, and the parse
            // keeps no nodes from it.
            File.WriteAllText(empty, "; no blocks\nNODE\t1\t0\t0\t0\n");
            Assert.Empty(TestHost.Parse(TextFile.readLines(empty).ToArray()).Database.Nodes);
        }
    }
}
