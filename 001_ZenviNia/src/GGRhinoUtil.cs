using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.PlugIns;
using ZenviNia.GGRhino;
using ZenviNia.GH;
using ZenviNia.Ifc;
using ZenviNia.Structure;

namespace ZenviNia
{
    /// <summary>
    /// What the Rhino plug-in's commands and hooks do, joined to the model of the Grasshopper
    /// plug-in.
    /// </summary>
    public class GGRhinoUtil
    {
        public static GGRhinoUtil Instance { get; private set; }
        private readonly ggPluginAssembly mPlugIn;
        private readonly ggGHEventHandler mHandler;
        private bool mEulaAccepted;
        /// <summary>
        /// Shows the licence agreement and tells whether it was accepted.
        /// </summary>
        internal static Func<bool> ShowEula = () => Forms.EulaForm.Ask();

        public GGRhinoUtil(ggPluginAssembly plugIn)
        {
            Instance = this;
            mPlugIn = plugIn;
            mHandler = new ggGHEventHandler();
        }

        /// <summary>
        /// Starts the Grasshopper event handler on the document events it handles, reads the
        /// saved settings and takes the document's units.
        /// </summary>
        public LoadReturnCode init(ref string errorMessage)
        {
            RhinoDoc.DocumentPropertiesChanged += mHandler.RhinoDocPropChange;
            RhinoDoc.EndOpenDocument += mHandler.RhinoDocOpenEnd;
            Grasshopper.Instances.DocumentServer.DocumentAdded += mHandler.OnDocumentAdded;
            Grasshopper.Instances.DocumentServer.DocumentRemoved += mHandler.OnDocumentRemoved;
            ggAssembly.mOptions.Load(MelmeBexOptions.SettingsPath);
            GGRhino.GGRhino.setScales(RhinoDoc.ActiveDoc);
            return LoadReturnCode.Success;
        }

        public void unload()
        {
            RhinoDoc.DocumentPropertiesChanged -= mHandler.RhinoDocPropChange;
            RhinoDoc.EndOpenDocument -= mHandler.RhinoDocOpenEnd;
            Grasshopper.Instances.DocumentServer.DocumentAdded -= mHandler.OnDocumentAdded;
            Grasshopper.Instances.DocumentServer.DocumentRemoved -= mHandler.OnDocumentRemoved;
            SaveAppSettings();
        }

        /// <summary>
        /// The import file type: its description, and its extension without the dot.
        /// </summary>
        public string AddFileType(ref string ext)
        {
            ext = ggPluginAssembly.mExt.TrimStart('.');
            return ggPluginAssembly.fileDesc;
        }

        /// <summary>
        /// Reads a model from a file (the path; asked for when empty, by the dialog in an
        /// interactive run) or from the clipboard's text, then draws it into the document. Both
        /// stay behind the licence check the file reader holds.
        /// </summary>
        public bool openModel(RhinoDoc doc, string file, bool fromFile, bool interactive)
        {
            StructureAnalysisModel model = ggGHUtil.mModel;
            string msg = "";
            bool ok;
            string path = file;
            if (fromFile && string.IsNullOrEmpty(path) && !interactive && RhinoGet.GetString("Midas file to import", false, ref path) != Result.Success)
            {
                RhinoApp.WriteLine("No file given");
                return false;
            }
            if (LicenseManager.Instance.checkLicense(ref msg) != LicenseManager.Status.Valid)
            {
                RhinoApp.WriteLine(msg);
                return false;
            }
            // What the model drew before goes while it is still known, so a second import
            // replaces the first.
            model.PrepareDocument(doc);
            if (fromFile)
                ok = model.ReadFile(path);
            else
            {
                List<string> log = new List<string>();
                string text = "";
                try
                {
                    text = System.Windows.Forms.Clipboard.GetText();
                }
                catch (Exception ex)
                {
                    RhinoApp.WriteLine(ex.Message);
                }
                ok = model.ParseText(text.Split('\n').ToList(), StructObj.STATUS.ACTIVE, true, ref log);
            }
            if (!ok)
                return false;
            return model.BakeAndReport(doc);
        }

        /// <summary>
        /// What the document keeps of the model: where it was read from and its title.
        /// </summary>
        public string writeDoc()
        {
            StructureAnalysisModel model = ggGHUtil.mModel;
            if (string.IsNullOrEmpty(model.Database.mSourcePath) && string.IsNullOrEmpty(model.Information.Title))
                return "";
            return "Source=" + model.Database.mSourcePath + "\nName=" + model.Database.mSourceName + "\nTitle=" + model.Information.Title;
        }

        public void ReadDocument(string data)
        {
            StructureAnalysisModel model = ggGHUtil.mModel;
            foreach (string line in data.Split('\n'))
            {
                string[] kv = line.Split(new[] { '=' }, 2);
                if (kv.Length < 2)
                    continue;
                if (kv[0] == "Source")
                    model.Database.mSourcePath = kv[1];
                else if (kv[0] == "Name")
                    model.Database.mSourceName = kv[1];
                else if (kv[0] == "Title")
                    model.Information.Title = kv[1];
            }
        }

        /// <summary>
        /// The object handed to scripts: this plug-in's operations.
        /// </summary>
        public static object GetPlugInObjectInterface(ref Guid id)
        {
            id = ggPluginAssembly.mPlugInID;
            return Instance;
        }

        /// <summary>
        /// Asks the licence service for a licence, once the licence agreement is accepted.
        /// </summary>
        public Result requestLicense()
        {
            if (!mEulaAccepted && !(mEulaAccepted = ShowEula()))
            {
                RhinoApp.WriteLine("The licence agreement was not accepted");
                return Result.Cancel;
            }
            string msg = "";
            LicenseManager.Status status = LicenseManager.Instance.requestLicense(ref msg);
            RhinoApp.WriteLine(status == LicenseManager.Status.Valid ? "Licence granted" : msg);
            return status == LicenseManager.Status.Valid ? Result.Success : Result.Failure;
        }

        public int updateLicense()
        {
            string msg = "";
            if (LicenseManager.Instance.checkLicense(ref msg) == LicenseManager.Status.Valid)
            {
                RhinoApp.WriteLine("Licence valid");
                return (int)Result.Success;
            }
            RhinoApp.WriteLine(msg);
            return (int)Result.Failure;
        }

        public void disableEventWatcher()
        {
            mHandler.mEnabled = false;
            RhinoApp.WriteLine("Grasshopper event watcher disabled");
        }

        /// <summary>
        /// Writes the model's nodes, one NODE record a line, to the file named at the prompt or,
        /// when none is named, to the command line.
        /// </summary>
        public int extractNodes()
        {
            List<StructNode> nodes = ggGHUtil.mModel.Database.Nodes.ToList();
            if (nodes.Count == 0)
            {
                RhinoApp.WriteLine("The model has no nodes");
                return (int)Result.Nothing;
            }
            string path = "";
            Result r = RhinoGet.GetString("File for the node coordinates <command line>", true, ref path);
            if (r == Result.Cancel)
                return (int)Result.Cancel;
            IEnumerable<string> lines = nodes.Select(n => n.ToString());
            if (r == Result.Success)
                File.WriteAllLines(path, lines);
            else
                foreach (string line in lines)
                    RhinoApp.WriteLine(line);
            return (int)Result.Success;
        }

        /// <summary>
        /// Counts the selected objects of the model by the kind of record they carry.
        /// </summary>
        public int getSummary()
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (RhinoObject o in doc.Objects.GetSelectedObjects(false, false))
            {
                List<string> fields = StructObj.getFields(o.Attributes.GetUserString(StructureAnalysisModel.ObjectUserKey));
                if (fields == null)
                    continue;
                string kind = FieldParser.Keyword(fields[0]);
                counts[kind] = counts.TryGetValue(kind, out int c) ? c + 1 : 1;
            }
            if (counts.Count == 0)
            {
                RhinoApp.WriteLine("No model objects are selected");
                return (int)Result.Nothing;
            }
            RhinoApp.WriteLine(string.Join(", ", counts.OrderBy(k => k.Key).Select(k => k.Value + " " + k.Key)));
            return (int)Result.Success;
        }

        /// <summary>
        /// Reads the IFC file named at the prompt into a new model drawn into the document.
        /// </summary>
        public bool convertFromIFC()
        {
            string path = "";
            if (RhinoGet.GetString("IFC file to read", false, ref path) != Result.Success)
                return false;
            string log = "";
            try
            {
                DatabaseIfc db = new DatabaseIfc(path);
                if (ggGHUtil.BakeFromIFC(db, true, path, new IfcStructuralAnalysisModel.ConvertFromIfcOptions(), ref log))
                    return true;
            }
            catch (Exception ex)
            {
                log = ex.Message;
            }
            RhinoApp.WriteLine(log);
            return false;
        }

        /// <summary>
        /// Writes the model as IFC to the file named at the prompt.
        /// </summary>
        public bool ConvertToIFC()
        {
            string path = "";
            if (RhinoGet.GetString("IFC file to write", false, ref path) != Result.Success)
                return false;
            try
            {
                return ggGHUtil.ExportToIFC(ModelView.Ifc4NotAssigned, path, new StructureAnalysisModel.ConvertToIfcOptions());
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(ex.Message);
                return false;
            }
        }

        public void SaveAppSettings()
        {
            ggAssembly.mOptions.Save(MelmeBexOptions.SettingsPath);
        }
    }
}
