/*
 * Holds every IFC entity of one model in a list kept in creation order, plus a map from STEP
 * number to entity, and converts the whole set to and from ISO 10303-21 text. Entities built with
 * a database register through Add, which gives each the next free number. Reading runs in three
 * passes. First, each DATA record whose type matches a known concrete entity class is made and
 * keeps its file number. Then every entity parses its arguments, now that all exist, so references
 * resolve by number. Last, every entity's linked hook runs. Writing emits a header chosen from the
 * model view, then one line per entity that has a STEP class name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public enum ReleaseVersion
    {
        IFC2x2,
        IFC2x3,
        IFC4,
        IFC4X1,
        IFC4X2,
        IFC4X3
    }

    /// <summary>
    /// Tags an enum or field with the release that introduced it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
    public class VersionAddedAttribute : Attribute
    {
        public VersionAddedAttribute(ReleaseVersion release)
        {
            Release = release;
        }

        public ReleaseVersion Release { get; private set; }
    }

    /// <summary>
    /// The exchange a file is made for. Views below 5 do not carry structural analysis.
    /// </summary>
    public enum ModelView
    {
        Ifc2x3Coordination = 0,
        /// <summary>
        /// Files read with IFC2X3 in their FILE_SCHEMA get this view.
        /// </summary>
        Ifc2x3NotAssigned = 5,
        Ifc4NotAssigned = 6
    }

    /// <summary>
    /// Every entity of one IFC file, numbered in the order they were made, with the writer and
    /// reader of the ISO 10303-21 text form.
    /// </summary>
    public class DatabaseIfc
    {
        public class FactoryIfc
        {
            public class FactoryOptions
            {
                /// <summary>
                /// Defaults to true for a new factory.
                /// </summary>
                public bool GenerateOwnerHistory = true;
            }

            public FactoryOptions Options { get; } = new FactoryOptions();
        }

        /// <summary>
        /// Creation or read order; ToString writes entities in this order, so known records read
        /// from a file are written back in file order.
        /// </summary>
        private readonly List<BaseClassIfc> mEntities = new List<BaseClassIfc>();
        /// <summary>
        /// Number lookup for the indexer and for Get; a later Add with the same number replaces the
        /// entry here, while both entities stay in mEntities.
        /// </summary>
        private readonly Dictionary<int, BaseClassIfc> mById = new Dictionary<int, BaseClassIfc>();
        /// <summary>
        /// Stays one past the highest number given or read, so an entity numbered by Add never
        /// reuses a number seen so far.
        /// </summary>
        private int mNextId = 1;

        public DatabaseIfc(ModelView view)
        {
            ModelView = view;
            // Tolerance is in the model's length units.
            Tolerance = 0.0001;
            // π/1800 rad is 0.1 degree, about 0.001745 rad.
            ToleranceAngleRadians = Math.PI / 1800;
        }

        /// <summary>
        /// Reads an IFC file. Entities of types this program does not know are skipped.
        /// </summary>
        public DatabaseIfc(string path) : this(ModelView.Ifc4NotAssigned)
        {
            // Starts as the IFC4 view; ReadFile switches to the IFC2x3 view when the header names
            // that schema.
            ReadFile(path);
        }

        public ModelView ModelView { get; private set; }
        /// <summary>
        /// Only Ifc4NotAssigned counts as IFC4; both other views give IFC2x3.
        /// </summary>
        public ReleaseVersion Release { get { return ModelView == ModelView.Ifc4NotAssigned ? ReleaseVersion.IFC4 : ReleaseVersion.IFC2x3; } }
        public FactoryIfc Factory { get; } = new FactoryIfc();
        public double Tolerance { get; set; }
        public double ToleranceAngleRadians { get; set; }
        public BaseClassIfc Context { get; internal set; }
        public IEnumerable<BaseClassIfc> Entities { get { return mEntities; } }
        /// <summary>
        /// An unknown number gives null rather than throwing.
        /// </summary>
        public BaseClassIfc this[int stepId] { get { BaseClassIfc e; return mById.TryGetValue(stepId, out e) ? e : null; } }

        /// <summary>
        /// A positive stepId (from a file) is kept; zero or less takes mNextId. Example: after
        /// reading #7 and then #3, mNextId is 8, so the next new entity becomes #8.
        /// </summary>
        internal void Add(BaseClassIfc entity, int stepId)
        {
            entity.mDatabase = this;
            entity.mStepId = stepId > 0 ? stepId : mNextId;
            mNextId = Math.Max(mNextId, entity.mStepId + 1);
            mEntities.Add(entity);
            mById[entity.mStepId] = entity;
        }

        public bool WriteFile(string path)
        {
            // Written as UTF-8 without a byte order mark; FILE_NAME gets only the file name, not
            // the folder. A write failure throws, so the result is true whenever the method
            // returns.
            File.WriteAllText(path, ToString(Path.GetFileName(path)), new UTF8Encoding(false));
            return true;
        }

        public string ToString(string fileName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ISO-10303-21;\r\nHEADER;\r\n");
            // Only the coordination view is named; both not-assigned views write notYetAssigned.
            sb.Append("FILE_DESCRIPTION(('ViewDefinition [" + (ModelView == ModelView.Ifc2x3Coordination ? "CoordinationView" : "notYetAssigned") + "]'),'2;1');\r\n");
            // The timestamp is local time in the sortable yyyy-MM-ddTHH:mm:ss form.
            sb.Append("FILE_NAME(" + ParserSTEP.StringToString(fileName) + "," + ParserSTEP.StringToString(DateTime.Now.ToString("s")) + ",(''),(''),'ZenviNia','ZenviNia','');\r\n");
            sb.Append("FILE_SCHEMA(('" + (Release == ReleaseVersion.IFC4 ? "IFC4" : "IFC2X3") + "'));\r\nENDSEC;\r\n\r\nDATA;\r\n");
            // Entities whose StepClassName is null are left out of the DATA section.
            foreach (BaseClassIfc e in mEntities.Where(x => x.StepClassName != null))
                sb.Append("#" + e.StepId + "=" + e.StepClassName + "(" + e.BuildStringSTEP() + ");\r\n");
            sb.Append("ENDSEC;\r\n\r\nEND-ISO-10303-21;\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Static cache, built on the first read and shared by every database, from upper-case STEP
        /// names to entity classes.
        /// </summary>
        private static Dictionary<string, Type> mTypes;

        private void ReadFile(string path)
        {
            // Comments go first, so a comment holding a semicolon or quote cannot break record
            // splitting.
            string text = StripComments(File.ReadAllText(path));
            if (!text.TrimStart().StartsWith("ISO-10303-21;"))
                throw new InvalidDataException(path + " is not an IFC (ISO 10303-21) file");
            int schema = text.IndexOf("FILE_SCHEMA", StringComparison.OrdinalIgnoreCase);
            int schemaEnd = schema < 0 ? -1 : text.IndexOf(';', schema);
            // Only the FILE_SCHEMA statement up to its semicolon is searched; with no such
            // statement the IFC4 view stays.
            if (schemaEnd > 0 && text.Substring(schema, schemaEnd - schema).IndexOf("IFC2X3", StringComparison.OrdinalIgnoreCase) >= 0)
                ModelView = ModelView.Ifc2x3NotAssigned;
            // Candidates are concrete BaseClassIfc subclasses with a parameterless constructor.
            // The key replaces the first three letters of the class name with IFC and upper-cases
            // it, so IfcFace maps to IFCFACE; two classes giving one key make ToDictionary throw.
            if (mTypes == null)
                mTypes = typeof(BaseClassIfc).Assembly.GetTypes().Where(t => typeof(BaseClassIfc).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    .ToDictionary(t => ("IFC" + t.Name.Substring(3)).ToUpperInvariant());
            int data = text.IndexOf("DATA;", StringComparison.Ordinal);
            List<KeyValuePair<BaseClassIfc, List<object>>> read = new List<KeyValuePair<BaseClassIfc, List<object>>>();
            // Without a DATA; marker, reading starts at the end of the text and no entity is read.
            foreach (string record in Records(text, data < 0 ? text.Length : data + 5))
            {
                int eq = record.IndexOf('='), open = record.IndexOf('(');
                // Skips any record that lacks a leading #, lacks = or has its first ( before the
                // =.
                if (!record.StartsWith("#") || eq < 0 || open < eq)
                    continue;
                string type = record.Substring(eq + 1, open - eq - 1).Trim().ToUpperInvariant();
                Type t;
                // Records of unknown types are skipped, so references to them resolve to null
                // later.
                if (!mTypes.TryGetValue(type, out t))
                    continue;
                BaseClassIfc entity = (BaseClassIfc)Activator.CreateInstance(t);
                // The file's own number is kept so references between records match; int.Parse
                // throws on a malformed number.
                Add(entity, int.Parse(record.Substring(1, eq - 1).Trim()));
                // Arguments run from the first ( to the last ) of the record.
                read.Add(new KeyValuePair<BaseClassIfc, List<object>>(entity, ParserSTEP.ParseArguments(record.Substring(open + 1, record.LastIndexOf(')') - open - 1))));
            }
            // Parsing waits until every record exists, so a reference to a later record still
            // resolves.
            foreach (KeyValuePair<BaseClassIfc, List<object>> r in read)
                r.Key.parseFields(r.Value);
            // Iterating a copy keeps Add, which appends to mEntities, from disturbing the loop if
            // a linked hook creates entities.
            foreach (BaseClassIfc e in mEntities.ToList())
                e.linked();
            // Null when the file has no IfcProject; otherwise the first one read.
            Context = mEntities.OfType<IfcProject>().FirstOrDefault();
        }

        // The text without its comments (/* to */, outside strings, across lines too).
        private static string StripComments(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                // A doubled quote inside a string toggles twice, so 'it''s' leaves the state
                // correct after its closing quote.
                if (text[i] == '\'')
                    quoted = !quoted;
                else if (!quoted && text[i] == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? text.Length : end + 1;
                    continue;
                }
                sb.Append(text[i]);
            }
            return sb.ToString();
        }

        // The records of the DATA section, each up to its closing semicolon outside strings.
        private static IEnumerable<string> Records(string text, int start)
        {
            StringBuilder cur = new StringBuilder();
            bool quoted = false;
            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                    quoted = !quoted;
                // Only a semicolon outside a string ends a record, so 'a;b' stays whole.
                if (c == ';' && !quoted)
                {
                    string r = cur.ToString().Trim();
                    cur.Clear();
                    // The DATA section ends at ENDSEC; anything after it is not read.
                    if (r == "ENDSEC")
                        yield break;
                    if (r.Length > 0)
                        yield return r;
                    continue;
                }
                // Line breaks outside strings are dropped, not turned into spaces, so a record
                // split across lines joins up; inside strings they are kept.
                if (quoted || (c != '\r' && c != '\n'))
                    cur.Append(c);
            }
        }

        internal T Get<T>(object value) where T : BaseClassIfc
        {
            // Anything that is not a StepRef gives null, as does a number with no entity or an
            // entity of another type.
            StepRef r = value as StepRef;
            return r == null ? null : this[r.Id] as T;
        }

        internal List<T> GetList<T>(object value) where T : BaseClassIfc
        {
            List<object> items = value as List<object>;
            // A non-list gives an empty list; unresolved items are dropped, so the result can be
            // shorter than the file's list.
            return items == null ? new List<T>() : items.Select(Get<T>).Where(x => x != null).ToList();
        }
    }

    /// <summary>
    /// Base of every IFC entity: made in a database, which numbers it.
    /// </summary>
    public abstract class BaseClassIfc : IBaseClassIfc
    {
        public class SetJsonOptions
        {
        }

        internal DatabaseIfc mDatabase;
        internal int mStepId;

        /// <summary>
        /// Used by ReadFile through Activator; the entity has no database or number until Add.
        /// </summary>
        protected BaseClassIfc()
        {
        }

        protected BaseClassIfc(DatabaseIfc db)
        {
            // Registers at once, so the entity's number is the next free one when construction
            // starts.
            db.Add(this, 0);
        }

        public DatabaseIfc Database { get { return mDatabase; } }
        public int StepId { get { return mStepId; } }
        /// <summary>
        /// The entity's name in the file's schema; null for an entity the schema has no form of.
        /// </summary>
        internal virtual string StepClassName { get { return ("IFC" + GetType().Name.Substring(3)).ToUpperInvariant(); } }

        /// <summary>
        /// The file is written in, or was read from, IFC2X3, whose entities often have fewer
        /// attributes than their IFC4 forms.
        /// </summary>
        protected bool Ifc2x3 { get { return mDatabase != null && mDatabase.Release == ReleaseVersion.IFC2x3; } }

        public JObject getJson(BaseClassIfc host, SetJsonOptions options)
        {
            // Holds only the type name and number.
            return new JObject { ["type"] = StepClassName, ["id"] = StepId };
        }

        /// <summary>
        /// The attributes in schema order.
        /// </summary>
        protected internal abstract string BuildStringSTEP();

        /// <summary>
        /// Takes the attributes read from a file; references resolve through the database.
        /// </summary>
        internal virtual void parseFields(List<object> fields)
        {
        }

        /// <summary>
        /// Runs once every entity of a file is read, to take up the relationships it sits in.
        /// </summary>
        internal virtual void linked()
        {
        }

        /// <summary>
        /// A missing reference is written as $, the STEP unset value.
        /// </summary>
        protected static string Ref(BaseClassIfc e) { return e == null ? "$" : "#" + e.StepId; }
        /// <summary>
        /// Null and empty strings are both written as $.
        /// </summary>
        protected static string Str(string s) { return string.IsNullOrEmpty(s) ? "$" : ParserSTEP.StringToString(s); }
        protected static string Real(double d) { return ParserSTEP.DoubleOptionalToString(d); }
        protected static string Refs<T>(IEnumerable<T> items) where T : BaseClassIfc { return ParserSTEP.ListToString(items.Select(i => Ref(i))); }
        /// <summary>
        /// Wraps the value in dots, so LENGTHUNIT becomes .LENGTHUNIT.
        /// </summary>
        protected static string Enum(object value) { return "." + value + "."; }
        /// <summary>
        /// Any value that is not a string gives null.
        /// </summary>
        protected static string Text(object o) { return o as string; }
        /// <summary>
        /// Any value not boxed as a double gives NaN.
        /// </summary>
        protected static double Number(object o) { return o is double ? (double)o : double.NaN; }

        protected static T EnumValue<T>(object o, T fallback) where T : struct
        {
            StepEnum e = o as StepEnum;
            T v;
            // The enumeration name matches T's names regardless of case; a non-enumeration or an
            // unknown name gives the fallback.
            return e != null && System.Enum.TryParse(e.Name, true, out v) ? v : fallback;
        }
    }

    public static class UtilityIFC
    {
        /// <summary>
        /// Asks where to save an IFC file; empty when cancelled or no dialog can open.
        /// </summary>
        public static string SeekSavePath()
        {
            // Any exception, including one raised when no dialog can be shown, yields an empty
            // string.
            try
            {
                using (SaveFileDialog dlg = new SaveFileDialog { Filter = "IFC files (*.ifc)|*.ifc" })
                    return dlg.ShowDialog() == DialogResult.OK ? dlg.FileName : "";
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
