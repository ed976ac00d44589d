// Stand-in for the host CAD program's API (RhinoCommon: Rhino.RhinoApp, Rhino.Commands,
// Rhino.PlugIns, Rhino.FileIO, Rhino.Input): a small host that loads a plug-in, registers its
// commands, runs typed command lines, imports files and saves and opens documents with the
// plug-in's own data. Only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Input;
using Rhino.PlugIns;

namespace Rhino
{
    public static class RhinoApp
    {
        private static readonly List<PlugIn> mPlugIns = new List<PlugIn>();
        private static readonly List<Command> mCommands = new List<Command>();
        private static readonly Queue<string> mPending = new Queue<string>();

        public static void Write(string message)
        {
            // Output goes to standard output here, whereas Rhino writes the text to its
            // command-line history.
            Console.Out.Write(message);
        }

        public static void WriteLine(string message)
        {
            Console.Out.WriteLine(message);
        }

        public static IEnumerable<Command> Commands { get { return mCommands; } }
        public static IEnumerable<PlugIn> PlugIns { get { return mPlugIns; } }

        /// <summary>
        /// Creates each PlugIn class of the assembly, runs its OnLoad and registers the Command
        /// classes the assembly holds. Returns the first plug-in, or null.
        /// </summary>
        public static PlugIn LoadPlugIn(Assembly assembly)
        {
            PlugIn first = null;
            foreach (Type t in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(PlugIn).IsAssignableFrom(t)))
            {
                PlugIn p = (PlugIn)Activator.CreateInstance(t);
                string error = "";
                LoadReturnCode rc = p.OnLoad(ref error);
                if (!string.IsNullOrEmpty(error))
                    WriteLine(error);
                if (rc != LoadReturnCode.Success)
                    continue;
                mPlugIns.Add(p);
                first = first ?? p;
            }
            foreach (Type t in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(Command).IsAssignableFrom(t)))
                if (!mCommands.Any(c => c.GetType() == t))
                    mCommands.Add((Command)Activator.CreateInstance(t));
            return first;
        }

        /// <summary>
        /// Calls OnShutdown on every loaded plug-in, as the host does when it closes.
        /// </summary>
        public static void Exit()
        {
            // Here Exit only calls OnShutdown on each loaded plug-in and forgets the plug-ins and
            // commands. The process keeps running, unlike Rhino, which closes the application.
            foreach (PlugIn p in mPlugIns)
                p.OnShutdown();
            mPlugIns.Clear();
            mCommands.Clear();
        }

        /// <summary>
        /// Runs a line as the command line does: the first word names the command (a leading _
        /// or - is dropped), the rest answers its prompts. _Import, _Save, _Open and _New are the
        /// host's own.
        /// </summary>
        public static bool RunScript(string script, bool echo)
        {
            List<string> words = Split(script);
            if (words.Count == 0)
                return false;
            string name = words[0].TrimStart('_', '-');
            mPending.Clear();
            foreach (string w in words.Skip(1))
                mPending.Enqueue(w);
            if (echo)
                WriteLine("Command: " + script.Trim());
            try
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                string arg = string.Join(" ", words.Skip(1));
                switch (name.ToLowerInvariant())
                {
                    case "import":
                        return Import(doc, arg);
                    case "save":
                        return Save(doc, arg);
                    case "open":
                        return Open(arg);
                    case "new":
                        RhinoDoc.CreateHeadless(null);
                        return true;
                }
                Command cmd = mCommands.FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
                if (cmd == null)
                {
                    WriteLine("Unknown command: " + name);
                    return false;
                }
                Result r = cmd.RunCommand(doc, RunMode.Scripted);
                if (r != Result.Success)
                    WriteLine(cmd.EnglishName + ": " + r);
                return true;
            }
            finally
            {
                mPending.Clear();
            }
        }

        /// <summary>
        /// The next word typed after the command, or null when the line is used up.
        /// </summary>
        internal static string NextWord()
        {
            return mPending.Count > 0 ? mPending.Dequeue() : null;
        }

        /// <summary>
        /// Leaves a word that no prompt took for the next prompt.
        /// </summary>
        internal static void PutBack(string word)
        {
            List<string> rest = mPending.ToList();
            mPending.Clear();
            mPending.Enqueue(word);
            foreach (string w in rest)
                mPending.Enqueue(w);
        }

        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            string cur = "";
            bool quoted = false;
            foreach (char ch in line ?? "")
            {
                if (ch == '"')
                    quoted = !quoted;
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (cur.Length > 0)
                        words.Add(cur);
                    cur = "";
                }
                else
                    cur += ch;
            }
            if (cur.Length > 0)
                words.Add(cur);
            return words;
        }

        private static bool Import(RhinoDoc doc, string path)
        {
            string ext = Path.GetExtension(path).TrimStart('.');
            foreach (FileImportPlugIn p in mPlugIns.OfType<FileImportPlugIn>())
            {
                FileTypeList types = p.AddFileTypes(new FileReadOptions());
                int index = types.Extensions.FindIndex(e => string.Equals(e.TrimStart('.'), ext, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                    continue;
                bool ok = p.ReadFile(path, index, doc, new FileReadOptions());
                if (!ok)
                    WriteLine("Unable to import " + path);
                return ok;
            }
            WriteLine("No import plug-in reads " + path);
            return false;
        }

        // The stand-in's document file keeps each plug-in's own data, keyed by its type name.
        private const string FileTag = "RHINO-STANDIN-3DM 1";

        /// <summary>
        /// Save writes this stub's own tagged binary layout, not an openNURBS .3dm file as Rhino
        /// does. Only plug-ins whose ShouldCallWriteDocument returns true are stored, each as a
        /// length-prefixed block. Open can read only files written by this method.
        /// </summary>
        private static bool Save(RhinoDoc doc, string path)
        {
            FileWriteOptions options = new FileWriteOptions();
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(FileTag);
                List<PlugIn> writers = mPlugIns.Where(p => p.ShouldCallWriteDocument(options)).ToList();
                w.Write(writers.Count);
                foreach (PlugIn p in writers)
                {
                    MemoryStream ms = new MemoryStream();
                    BinaryArchiveWriter archive = new BinaryArchiveWriter(new BinaryWriter(ms));
                    p.WriteDocument(doc, archive, options);
                    w.Write(p.GetType().FullName);
                    w.Write((int)ms.Length);
                    w.Write(ms.ToArray());
                }
            }
            doc.Path = path;
            return true;
        }

        private static bool Open(string path)
        {
            RhinoDoc doc = new RhinoDoc();
            using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
            {
                if (r.ReadString() != FileTag)
                {
                    WriteLine("Not a document: " + path);
                    return false;
                }
                int n = r.ReadInt32();
                for (int i = 0; i < n; i++)
                {
                    string key = r.ReadString();
                    byte[] data = r.ReadBytes(r.ReadInt32());
                    PlugIn p = mPlugIns.FirstOrDefault(x => x.GetType().FullName == key);
                    if (p != null)
                        p.ReadDocument(doc, new BinaryArchiveReader(new BinaryReader(new MemoryStream(data))), new FileReadOptions());
                }
            }
            RhinoDoc.Open(doc, path);
            return true;
        }
    }
}

namespace Rhino.Commands
{
    public enum Result
    {
        Success = 0,
        Cancel = 1,
        Nothing = 2,
        Failure = 3,
        UnknownCommand = 4,
        CancelModelessDialog = 5,
        ExitRhino = 0x0FFFFFFF
    }

    public enum RunMode
    {
        Interactive = 0,
        Scripted = 1
    }

    [Flags]
    public enum Style
    {
        None = 0,
        Hidden = 1,
        ScriptRunner = 2,
        Transparent = 4
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styleFlags)
        {
            Styles = styleFlags;
        }

        public Style Styles { get; private set; }
    }

    public abstract class Command
    {
        public abstract string EnglishName { get; }
        public virtual Guid Id { get { return GetType().GUID; } }
        protected internal abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    }
}

namespace Rhino.PlugIns
{
    public enum PlugInLoadTime
    {
        Disabled = 0,
        AtStartup = 1,
        WhenNeeded = 2
    }

    public enum LoadReturnCode
    {
        Success = 1,
        ErrorShowDialog = 0,
        ErrorNoDialog = -1
    }

    public abstract class PlugIn
    {
        public virtual PlugInLoadTime LoadTime { get { return PlugInLoadTime.WhenNeeded; } }
        protected internal virtual LoadReturnCode OnLoad(ref string errorMessage) { return LoadReturnCode.Success; }
        protected internal virtual void OnShutdown() { }
        protected internal virtual bool ShouldCallWriteDocument(FileWriteOptions options) { return false; }
        protected internal virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
        protected internal virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }
        public virtual object GetPlugInObject() { return null; }
    }

    public abstract class FileImportPlugIn : PlugIn
    {
        protected internal abstract FileTypeList AddFileTypes(FileReadOptions options);
        protected internal abstract bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options);
    }

    public class FileTypeList
    {
        internal readonly List<string> Descriptions = new List<string>();
        internal readonly List<string> Extensions = new List<string>();

        public int AddFileType(string description, string extension)
        {
            Descriptions.Add(description);
            Extensions.Add(extension ?? "");
            return Extensions.Count - 1;
        }
    }
}

namespace Rhino.FileIO
{
    public class FileReadOptions
    {
    }

    public class FileWriteOptions
    {
        public FileWriteOptions()
        {
            FileVersion = 7;
        }

        public int FileVersion { get; set; }
        public bool WriteSelectedObjectsOnly { get; set; }
    }

    public class BinaryArchiveWriter
    {
        private readonly BinaryWriter mWriter;

        internal BinaryArchiveWriter(BinaryWriter writer)
        {
            mWriter = writer;
        }

        public void Write3dmChunkVersion(int major, int minor)
        {
            mWriter.Write(major);
            mWriter.Write(minor);
        }

        public void WriteString(string value)
        {
            mWriter.Write(value ?? "");
            mWriter.Flush();
        }
    }

    public class BinaryArchiveReader
    {
        private readonly BinaryReader mReader;

        internal BinaryArchiveReader(BinaryReader reader)
        {
            mReader = reader;
        }

        /// <summary>
        /// Throws at the end of the plug-in's data, as the host does for a missing chunk.
        /// </summary>
        public void Read3dmChunkVersion(out int major, out int minor)
        {
            major = mReader.ReadInt32();
            minor = mReader.ReadInt32();
        }

        public string ReadString()
        {
            return mReader.ReadString();
        }
    }
}

namespace Rhino.Input
{
    public static class RhinoGet
    {
        /// <summary>
        /// The next word typed on the command line: Nothing when the line is used up (Cancel
        /// unless acceptNothing), Cancel for Escape.
        /// </summary>
        public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
        {
            // The prompt is never shown in this stub, unlike Rhino, which displays it on the
            // command line. The answer comes from the remaining words of the line passed to
            // RunScript.
            string word = RhinoApp.NextWord();
            if (word == null || word.Equals("_Enter", StringComparison.OrdinalIgnoreCase))
                return acceptNothing ? Result.Nothing : Result.Cancel;
            if (word.Equals("_Escape", StringComparison.OrdinalIgnoreCase) || word.Equals("_Cancel", StringComparison.OrdinalIgnoreCase))
                return Result.Cancel;
            outputString = word;
            return Result.Success;
        }
    }

    public enum GetResult
    {
        NoResult = 0,
        Cancel = 1,
        Nothing = 2,
        Option = 3,
        Number = 4,
        String = 7
    }
}

namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffValue = offValue;
            OnValue = onValue;
        }

        public bool CurrentValue { get; set; }
        internal string OffValue { get; private set; }
        internal string OnValue { get; private set; }
    }

    /// <summary>
    /// Answers from the rest of the typed command line: "Name=Value", "Name" or a toggle's value
    /// sets the toggle and gives Option; Enter, the end of the line or another word (left for the
    /// next prompt) gives Nothing; Escape gives Cancel.
    /// </summary>
    public class GetOption
    {
        private readonly List<KeyValuePair<string, OptionToggle>> mToggles = new List<KeyValuePair<string, OptionToggle>>();

        /// <summary>
        /// The body is empty, so the prompt is dropped. Rhino shows it on the command line.
        /// </summary>
        public void SetCommandPrompt(string prompt)
        {
        }

        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue)
        {
            mToggles.Add(new KeyValuePair<string, OptionToggle>(englishName, toggleValue));
            return mToggles.Count;
        }

        public GetResult Get()
        {
            string word = RhinoApp.NextWord();
            if (word == null || word.Equals("_Enter", StringComparison.OrdinalIgnoreCase))
                return GetResult.Nothing;
            if (word.Equals("_Escape", StringComparison.OrdinalIgnoreCase) || word.Equals("_Cancel", StringComparison.OrdinalIgnoreCase))
                return GetResult.Cancel;
            string[] parts = word.Split(new[] { '=' }, 2);
            foreach (KeyValuePair<string, OptionToggle> t in mToggles)
            {
                OptionToggle o = t.Value;
                if (parts.Length == 1 && string.Equals(word, o.OnValue, StringComparison.OrdinalIgnoreCase))
                    o.CurrentValue = true;
                else if (parts.Length == 1 && string.Equals(word, o.OffValue, StringComparison.OrdinalIgnoreCase))
                    o.CurrentValue = false;
                else if (!string.Equals(parts[0], t.Key, StringComparison.OrdinalIgnoreCase))
                    continue;
                else if (parts.Length == 1)
                    o.CurrentValue = !o.CurrentValue;
                else if (string.Equals(parts[1], o.OnValue, StringComparison.OrdinalIgnoreCase))
                    o.CurrentValue = true;
                else if (string.Equals(parts[1], o.OffValue, StringComparison.OrdinalIgnoreCase))
                    o.CurrentValue = false;
                return GetResult.Option;
            }
            RhinoApp.PutBack(word);
            return GetResult.Nothing;
        }
    }
}
