// Stand-in for the host CAD program's API (Grasshopper.Kernel): document objects, components
// with their parameters, data access and a document that solves its components in order.
// Only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Imitates the host's kernel with a single-branch data model. A component collects each input
    /// parameter from its sources, or from its persistent data when it has none. It then runs
    /// SolveInstance once per item of its longest item input and appends the outputs to flat lists.
    /// GH_Document expires objects downstream through their parameters' sources and solves the
    /// expired ones upstream first, running queued callbacks between repeated passes. Parameters
    /// reach their component through mOwner, set by the param managers, and reach the document
    /// through mDocument, set in AddObject, so a component solves only once it is added to a
    /// document.
    /// </summary>
    public enum GH_ParamAccess
    {
        item = 0,
        list = 1,
        tree = 2
    }

    [Flags]
    public enum GH_Exposure
    {
        hidden = -1,
        primary = 2,
        secondary = 4,
        tertiary = 8,
        quarternary = 16,
        quinary = 32,
        senary = 64,
        septenary = 128
    }

    public enum GH_RuntimeMessageLevel
    {
        Blank = 0,
        Remark = 1,
        Warning = 10,
        Error = 20
    }

    public enum GH_SolutionPhase
    {
        Blank = 0,
        Collecting = 1,
        Collected = 2,
        Computing = 3,
        Computed = 4,
        Failed = 5
    }

    public enum GH_GetterResult
    {
        success = 0,
        cancel = 1,
        accept = 2
    }

    public class GH_InstanceDescription
    {
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    public interface IGH_DocumentObject
    {
        Guid ComponentGuid { get; }
        Guid InstanceGuid { get; }
        string Name { get; }
        string NickName { get; }
        GH_Document OnPingDocument();
    }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject, GH_ISerializable
    {
        internal GH_Document mDocument;

        protected GH_DocumentObject(GH_InstanceDescription tag) : base(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory)
        {
            InstanceGuid = Guid.NewGuid();
        }

        public abstract Guid ComponentGuid { get; }
        public Guid InstanceGuid { get; private set; }
        protected virtual Bitmap Icon { get { return null; } }
        public Bitmap Icon_24x24 { get { return Icon; } }
        public virtual GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        public GH_Document OnPingDocument()
        {
            return mDocument;
        }

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            NickName = reader.GetString("NickName") ?? NickName;
            return true;
        }

        /// <summary>
        /// The object's context menu as the host builds it.
        /// </summary>
        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            return true;
        }

        /// <summary>
        /// Hosts a control in a menu; keydown hears the keys typed into it.
        /// </summary>
        public static GH_MenuCustomControl Menu_AppendCustomItem(ToolStripDropDown menu, Control control, GH_MenuCustomControl.KeyDownEventHandler keydown, bool enabled, int width, bool lockOnFocus)
        {
            GH_MenuCustomControl custom = new GH_MenuCustomControl(control);
            control.Enabled = enabled;
            if (width > 0)
                control.Width = width;
            if (keydown != null)
                control.KeyDown += (s, e) => keydown(custom, e);
            menu.Items.Add(new ToolStripControlHost(control));
            return custom;
        }
    }

    public abstract class GH_ActiveObject : GH_DocumentObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> mMessages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        internal bool mExpired = true;

        protected GH_ActiveObject(GH_InstanceDescription tag) : base(tag)
        {
        }

        public bool Locked { get; set; }
        public GH_SolutionPhase Phase { get; set; }

        public GH_RuntimeMessageLevel RuntimeMessageLevel
        {
            get { return mMessages.Count == 0 ? GH_RuntimeMessageLevel.Blank : mMessages.Max(m => m.Key); }
        }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            mMessages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            return mMessages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        }

        public void ClearRuntimeMessages()
        {
            mMessages.Clear();
        }

        public virtual void ClearData()
        {
            ClearRuntimeMessages();
            Phase = GH_SolutionPhase.Blank;
        }

        /// <summary>
        /// Marks this object and everything downstream as out of date; with recompute the
        /// document solves again.
        /// </summary>
        public void ExpireSolution(bool recompute)
        {
            if (mDocument != null)
                mDocument.Expire(this);
            else
                mExpired = true;
            if (recompute && mDocument != null)
                mDocument.NewSolution(false);
        }

        internal GH_ActiveObject mOwner;
        internal abstract void Compute();
        internal abstract IEnumerable<IGH_Param> Upstream { get; }
    }

    public interface IGH_Param : IGH_DocumentObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        IList<IGH_Param> Sources { get; }
        IGH_Structure VolatileData { get; }
        Type Type { get; }
        void AddSource(IGH_Param source);
        void RemoveAllSources();
        string Description { get; set; }
        GH_Document OwnerDocument { get; }
        GH_ActiveObject Owner { get; }
        bool AddVolatileData(object data);
        void ClearVolatileData();
        void Collect(List<string> errors);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        private readonly List<IGH_Param> mSources = new List<IGH_Param>();
        private readonly GH_Structure<T> mVolatile = new GH_Structure<T>();

        protected GH_Param(GH_InstanceDescription tag) : base(tag)
        {
        }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public IList<IGH_Param> Sources { get { return mSources; } }
        public IGH_Structure VolatileData { get { return mVolatile; } }
        public Type Type { get { return typeof(T); } }
        public GH_ActiveObject Owner { get { return mOwner ?? this; } }
        public GH_Document OwnerDocument { get { return Owner.OnPingDocument(); } }

        public void AddSource(IGH_Param source)
        {
            mSources.Add(source);
            if (OwnerDocument != null)
                OwnerDocument.Expire(Owner);
        }

        public void RemoveAllSources()
        {
            mSources.Clear();
        }

        internal override IEnumerable<IGH_Param> Upstream { get { return mSources; } }

        /// <summary>
        /// The item as this parameter's goo, converted as the host converts it; null when it
        /// cannot be.
        /// </summary>
        internal T ToGoo(object data)
        {
            if (data == null)
                return null;
            T goo = data as T;
            if (goo != null)
                return goo;
            object v;
            if (typeof(T) == typeof(IGH_Goo) || typeof(T) == typeof(IGH_GeometricGoo))
                return (data as IGH_Goo ?? Wrap(data)) as T;
            if (GH_Convert.Convert(data, typeof(T), GH_Conversion.Both, out v))
                return (T)v;
            return null;
        }

        // The host's goo for a plain value.
        internal static IGH_Goo Wrap(object data)
        {
            if (data is int) return new GH_Integer((int)data);
            if (data is double) return new GH_Number((double)data);
            if (data is string) return new GH_String((string)data);
            if (data is bool) return new GH_Boolean((bool)data);
            if (data is Point3d) return new GH_Point((Point3d)data);
            if (data is Vector3d) return new GH_Vector((Vector3d)data);
            if (data is Plane) return new GH_Plane((Plane)data);
            if (data is Color) return new GH_Colour((Color)data);
            if (data is Guid) return new GH_Guid((Guid)data);
            if (data is Curve) return new GH_Curve((Curve)data);
            if (data is Brep) return new GH_Brep((Brep)data);
            if (data is Mesh) return new GH_Mesh((Mesh)data);
            return new GH_ObjectWrapper(data);
        }

        public bool AddVolatileData(object data)
        {
            T goo = ToGoo(data);
            mVolatile.Append(goo);
            return goo != null || data == null;
        }

        public void ClearVolatileData()
        {
            mVolatile.Clear();
        }

        public override void ClearData()
        {
            base.ClearData();
            ClearVolatileData();
        }

        /// <summary>
        /// Fills the volatile data from the sources, or from the persistent data when there are
        /// none. Items that do not convert are left out and reported.
        /// </summary>
        public virtual void Collect(List<string> errors)
        {
            ClearVolatileData();
            IEnumerable<object> items = mSources.Count > 0
                ? mSources.SelectMany(s => s.VolatileData.AllData(false)).Cast<object>()
                : LocalData();
            foreach (object o in items)
            {
                T goo = ToGoo(o);
                if (goo == null && o != null)
                    errors.Add("Data conversion failed from " + ((o as IGH_Goo) != null ? ((IGH_Goo)o).TypeName : o.GetType().Name) + " to " + typeof(T).Name);
                else
                    mVolatile.Append(goo);
            }
            Phase = GH_SolutionPhase.Collected;
        }

        internal virtual IEnumerable<object> LocalData()
        {
            return Enumerable.Empty<object>();
        }

        internal override void Compute()
        {
            Collect(new List<string>());
        }
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        private readonly GH_Structure<T> mPersistent = new GH_Structure<T>();

        protected GH_PersistentParam(GH_InstanceDescription tag) : base(tag)
        {
        }

        public GH_Structure<T> PersistentData { get { return mPersistent; } }

        public void SetPersistentData(T item)
        {
            mPersistent.Clear();
            mPersistent.Append(item);
        }

        internal override IEnumerable<object> LocalData()
        {
            return mPersistent.Cast<object>();
        }

        protected abstract GH_GetterResult Prompt_Plural(ref List<T> values);
        protected abstract GH_GetterResult Prompt_Singular(ref T value);

        protected virtual ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            return null;
        }

        /// <summary>
        /// The "set one" and "set many" items: each asks the prompt and keeps what it gives.
        /// </summary>
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem custom = Menu_CustomSingleValueItem();
            if (custom != null)
                menu.Items.Add(custom);
            menu.Items.Add(new ToolStripMenuItem("Set one " + typeof(T).Name, null, (s, e) => PromptSingular()));
            menu.Items.Add(new ToolStripMenuItem("Set multiple " + typeof(T).Name, null, (s, e) => PromptPlural()));
            return true;
        }

        public GH_GetterResult PromptSingular()
        {
            T value = PersistentData.get_FirstItem(true);
            GH_GetterResult r = Prompt_Singular(ref value);
            if (r == GH_GetterResult.success && value != null)
            {
                SetPersistentData(value);
                ExpireSolution(true);
            }
            return r;
        }

        public GH_GetterResult PromptPlural()
        {
            List<T> values = PersistentData.ToList();
            GH_GetterResult r = Prompt_Plural(ref values);
            if (r == GH_GetterResult.success && values != null)
            {
                PersistentData.Clear();
                PersistentData.AppendRange(values);
                ExpireSolution(true);
            }
            return r;
        }
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }

    public interface IGH_DataAccess
    {
        int Iteration { get; }
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    public abstract class GH_Component : GH_ActiveObject
    {
        private readonly GH_ComponentParamServer mParams = new GH_ComponentParamServer();

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(new GH_InstanceDescription(name, nickname, description, category, subCategory))
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get { return mParams; } }
        public bool Hidden { get; set; }
        public string Message { get; set; }
        public virtual bool IsBakeCapable { get { return false; } }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        internal override IEnumerable<IGH_Param> Upstream { get { return mParams.Input.SelectMany(p => p.Sources); } }

        public override void ClearData()
        {
            base.ClearData();
            foreach (IGH_Param p in mParams.Output)
                p.ClearVolatileData();
        }

        /// <summary>
        /// Collects the inputs, then runs SolveInstance once per item of the longest item input
        /// (shorter ones repeat their last item). A required input without data stops the solve
        /// with a warning; an exception becomes an error message.
        /// </summary>
        internal override void Compute()
        {
            ClearData();
            Phase = GH_SolutionPhase.Collecting;
            List<string> errors = new List<string>();
            foreach (IGH_Param p in mParams.Input)
                p.Collect(errors);
            foreach (string e in errors)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e);
            Phase = GH_SolutionPhase.Collected;
            foreach (IGH_Param p in mParams.Input)
                if (!p.Optional && p.VolatileData.DataCount == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + p.NickName + " failed to collect data");
                    Phase = GH_SolutionPhase.Failed;
                    return;
                }
            // Only item-access inputs set the iteration count, and each contributes the length of
            // its one list; there are no branches to match. The host instead matches data trees
            // branch by branch.
            int count = 1;
            foreach (IGH_Param p in mParams.Input.Where(p => p.Access == GH_ParamAccess.item))
                count = Math.Max(count, p.VolatileData.DataCount);
            Phase = GH_SolutionPhase.Computing;
            for (int i = 0; i < count; i++)
            {
                try
                {
                    SolveInstance(new GH_DataAccess(this, i));
                }
                catch (Exception ex)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + ex.Message);
                }
            }
            Phase = RuntimeMessageLevel == GH_RuntimeMessageLevel.Error ? GH_SolutionPhase.Failed : GH_SolutionPhase.Computed;
        }

        public class GH_InputParamManager
        {
            private readonly GH_Component mOwner;

            internal GH_InputParamManager(GH_Component owner)
            {
                mOwner = owner;
            }

            public IGH_Param this[int index] { get { return mOwner.mParams.Input[index]; } }
            public int ParamCount { get { return mOwner.mParams.Input.Count; } }

            public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                GH_ActiveObject p = (GH_ActiveObject)parameter;
                p.Name = name;
                p.NickName = nickname;
                p.Description = description;
                parameter.Access = access;
                ((GH_ActiveObject)parameter).mOwner = mOwner;
                mOwner.mParams.Input.Add(parameter);
                return mOwner.mParams.Input.Count - 1;
            }

            private int Add<P, G>(string name, string nickname, string description, GH_ParamAccess access, G defaultValue, bool hasDefault)
                where P : GH_PersistentParam<G>, new() where G : class, IGH_Goo
            {
                P p = new P();
                if (hasDefault)
                    p.SetPersistentData(defaultValue);
                return AddParameter(p, name, nickname, description, access);
            }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParameter(new Param_GenericObject(), name, nickname, description, access);
            }

            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return AddParameter(new Param_Geometry(), name, nickname, description, access);
            }

            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_String, GH_String>(name, nickname, description, access, null, false); }
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string defaultValue) { return Add<Param_String, GH_String>(name, nickname, description, access, new GH_String(defaultValue), true); }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_Boolean, GH_Boolean>(name, nickname, description, access, null, false); }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool defaultValue) { return Add<Param_Boolean, GH_Boolean>(name, nickname, description, access, new GH_Boolean(defaultValue), true); }
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_Integer, GH_Integer>(name, nickname, description, access, null, false); }
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int defaultValue) { return Add<Param_Integer, GH_Integer>(name, nickname, description, access, new GH_Integer(defaultValue), true); }
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_Number, GH_Number>(name, nickname, description, access, null, false); }
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double defaultValue) { return Add<Param_Number, GH_Number>(name, nickname, description, access, new GH_Number(defaultValue), true); }
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_Vector, GH_Vector>(name, nickname, description, access, null, false); }
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_Plane, GH_Plane>(name, nickname, description, access, null, false); }
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane defaultValue) { return Add<Param_Plane, GH_Plane>(name, nickname, description, access, new GH_Plane(defaultValue), true); }
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_Colour, GH_Colour>(name, nickname, description, access, null, false); }
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_Mesh, GH_Mesh>(name, nickname, description, access, null, false); }
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) { return Add<Param_Curve, GH_Curve>(name, nickname, description, access, null, false); }
        }

        public class GH_OutputParamManager
        {
            private readonly GH_Component mOwner;

            internal GH_OutputParamManager(GH_Component owner)
            {
                mOwner = owner;
            }

            public IGH_Param this[int index] { get { return mOwner.mParams.Output[index]; } }
            public int ParamCount { get { return mOwner.mParams.Output.Count; } }

            public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                GH_ActiveObject p = (GH_ActiveObject)parameter;
                p.Name = name;
                p.NickName = nickname;
                p.Description = description;
                parameter.Access = access;
                ((GH_ActiveObject)parameter).mOwner = mOwner;
                mOwner.mParams.Output.Add(parameter);
                return mOwner.mParams.Output.Count - 1;
            }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) { return AddParameter(new Param_GenericObject(), name, nickname, description, access); }
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) { return AddParameter(new Param_Geometry(), name, nickname, description, access); }
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) { return AddParameter(new Param_Integer(), name, nickname, description, access); }
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) { return AddParameter(new Param_Number(), name, nickname, description, access); }
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) { return AddParameter(new Param_String(), name, nickname, description, access); }
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) { return AddParameter(new Param_Curve(), name, nickname, description, access); }
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) { return AddParameter(new Param_Plane(), name, nickname, description, access); }
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) { return AddParameter(new Param_Mesh(), name, nickname, description, access); }
        }

        private class GH_DataAccess : IGH_DataAccess
        {
            private readonly GH_Component mComponent;

            internal GH_DataAccess(GH_Component component, int iteration)
            {
                mComponent = component;
                Iteration = iteration;
            }

            public int Iteration { get; private set; }

            private static bool As<T>(object goo, ref T destination)
            {
                if (goo == null)
                    return false;
                if (goo is T)
                {
                    destination = (T)goo;
                    return true;
                }
                object v;
                if (!GH_Convert.Convert(goo, typeof(T), GH_Conversion.Both, out v))
                    return false;
                destination = (T)v;
                return true;
            }

            /// <summary>
            /// False leaves destination as it was: no data, or data that does not convert to T.
            /// </summary>
            public bool GetData<T>(int index, ref T destination)
            {
                List<IGH_Goo> items = mComponent.mParams.Input[index].VolatileData.AllData(false).ToList();
                if (items.Count == 0)
                    return false;
                object goo = items[Math.Min(Iteration, items.Count - 1)];
                if (As(goo, ref destination))
                    return true;
                if (goo != null)
                    mComponent.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid cast: " + ((IGH_Goo)goo).TypeName + " » " + typeof(T).Name);
                return false;
            }

            public bool GetDataList<T>(int index, List<T> list)
            {
                List<IGH_Goo> items = mComponent.mParams.Input[index].VolatileData.AllData(true).ToList();
                if (items.Count == 0)
                    return false;
                foreach (IGH_Goo goo in items)
                {
                    T v = default(T);
                    if (As(goo, ref v))
                        list.Add(v);
                    else
                        mComponent.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid cast: " + goo.TypeName + " » " + typeof(T).Name);
                }
                return true;
            }

            public bool SetData(int index, object data)
            {
                return mComponent.mParams.Output[index].AddVolatileData(data);
            }

            public bool SetDataList(int index, IEnumerable data)
            {
                if (data == null)
                    return false;
                bool ok = true;
                foreach (object o in data)
                    ok &= SetData(index, o);
                return ok;
            }
        }
    }

    public class GH_SolutionEventArgs : EventArgs
    {
        internal GH_SolutionEventArgs(GH_Document doc)
        {
            Document = doc;
        }

        public GH_Document Document { get; private set; }
    }

    /// <summary>
    /// Holds components and floating parameters, wired through their parameters' sources, and
    /// solves the expired ones upstream first.
    /// </summary>
    public class GH_Document
    {
        private static ulong mNextId = 1;
        private readonly List<IGH_DocumentObject> mObjects = new List<IGH_DocumentObject>();
        private readonly Queue<GH_ScheduleDelegate> mScheduled = new Queue<GH_ScheduleDelegate>();
        private bool mSolving;

        public delegate void GH_ScheduleDelegate(GH_Document doc);
        public delegate void SolutionStartEventHandler(object sender, GH_SolutionEventArgs e);
        public delegate void SolutionEndEventHandler(object sender, GH_SolutionEventArgs e);

        public event SolutionStartEventHandler SolutionStart;
        public event SolutionEndEventHandler SolutionEnd;

        public GH_Document()
        {
            RuntimeID = mNextId++;
        }

        public ulong RuntimeID { get; private set; }
        public IEnumerable<IGH_DocumentObject> Objects { get { return mObjects; } }
        public int SolutionCount { get; private set; }

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            GH_ActiveObject a = obj as GH_ActiveObject;
            // Objects that are not GH_ActiveObject are refused here with false, whereas the host
            // also accepts passive document objects such as groups.
            if (a == null || mObjects.Contains(obj))
                return false;
            a.mDocument = this;
            GH_Component c = obj as GH_Component;
            if (c != null)
                foreach (IGH_Param p in c.Params.Input.Concat(c.Params.Output))
                    ((GH_ActiveObject)p).mDocument = this;
            mObjects.Add(obj);
            Expire(a);
            if (update)
                NewSolution(false);
            return true;
        }

        private IEnumerable<GH_ActiveObject> Active { get { return mObjects.OfType<GH_ActiveObject>(); } }

        private IEnumerable<GH_ActiveObject> Downstream(GH_ActiveObject obj)
        {
            return Active.Where(o => o != obj && o.Upstream.Any(s => s.Owner == obj));
        }

        internal void Expire(GH_ActiveObject obj)
        {
            if (obj.mExpired && obj.Phase == GH_SolutionPhase.Blank)
                return;
            obj.mExpired = true;
            obj.Phase = GH_SolutionPhase.Blank;
            foreach (GH_ActiveObject o in Downstream(obj).ToList())
                Expire(o);
        }

        /// <summary>
        /// Raises SolutionStart, solves every expired object that is not locked, raises
        /// SolutionEnd, then runs what was scheduled and solves again.
        /// </summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (mSolving)
                return;
            if (expireAllObjects)
                foreach (GH_ActiveObject o in Active)
                    o.mExpired = true;
            for (int pass = 0; pass < 100; pass++)
            {
                mSolving = true;
                try
                {
                    SolutionCount++;
                    SolutionStartEventHandler start = SolutionStart;
                    if (start != null)
                        start(this, new GH_SolutionEventArgs(this));
                    HashSet<GH_ActiveObject> done = new HashSet<GH_ActiveObject>();
                    foreach (GH_ActiveObject o in Active)
                        Solve(o, done);
                    SolutionEndEventHandler end = SolutionEnd;
                    if (end != null)
                        end(this, new GH_SolutionEventArgs(this));
                }
                finally
                {
                    mSolving = false;
                }
                if (mScheduled.Count == 0)
                    break;
                while (mScheduled.Count > 0)
                {
                    GH_ScheduleDelegate cb = mScheduled.Dequeue();
                    if (cb != null)
                        cb(this);
                }
            }
        }

        private void Solve(GH_ActiveObject o, HashSet<GH_ActiveObject> done)
        {
            if (!done.Add(o))
                return;
            foreach (IGH_Param s in o.Upstream)
                Solve(s.Owner, done);
            if (!o.mExpired)
                return;
            if (o.Locked)
            {
                o.ClearData();
                return;
            }
            o.Compute();
            o.mExpired = false;
        }

        /// <summary>
        /// The callback runs once the current solution is over; a new solution follows it.
        /// </summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            // The delay argument is ignored. The callback is queued and, when no solution is
            // running, runs right after the next solution pass, whereas the host waits that many
            // milliseconds before starting the scheduled solution.
            mScheduled.Enqueue(callback);
            if (!mSolving)
                NewSolution(false);
        }
    }

    public class GH_DocumentServer
    {
        private readonly List<GH_Document> mDocuments = new List<GH_Document>();

        public delegate void DocumentAddedEventHandler(GH_DocumentServer sender, GH_Document doc);
        public delegate void DocumentRemovedEventHandler(GH_DocumentServer sender, GH_Document doc);

        public event DocumentAddedEventHandler DocumentAdded;
        public event DocumentRemovedEventHandler DocumentRemoved;

        /// <summary>
        /// Opens the document and shows it on the canvas.
        /// </summary>
        public void AddDocument(GH_Document doc)
        {
            mDocuments.Add(doc);
            DocumentAddedEventHandler h = DocumentAdded;
            if (h != null)
                h(this, doc);
            Instances.ActiveCanvas.Document = doc;
        }

        public void RemoveDocument(GH_Document doc)
        {
            if (!mDocuments.Remove(doc))
                return;
            DocumentRemovedEventHandler h = DocumentRemoved;
            if (h != null)
                h(this, doc);
            if (Instances.ActiveCanvas.Document == doc)
                Instances.ActiveCanvas.Document = mDocuments.LastOrDefault();
        }
    }

    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
    }

    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
        void DrawViewportWires(GH_PreviewWireArgs args);
    }

    public class GH_PreviewWireArgs
    {
        public GH_PreviewWireArgs(DisplayPipeline pipeline, Color color, int thickness)
        {
            Pipeline = pipeline;
            Color = color;
            Thickness = thickness;
        }

        public DisplayPipeline Pipeline { get; private set; }
        public Color Color { get; private set; }
        public int Thickness { get; private set; }
    }

    public class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(DisplayPipeline pipeline, DisplayMaterial material)
        {
            Pipeline = pipeline;
            Material = material;
        }

        public DisplayPipeline Pipeline { get; private set; }
        public DisplayMaterial Material { get; private set; }
    }
}

namespace Grasshopper.Kernel.Data
{
    public interface IGH_Structure
    {
        int DataCount { get; }
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    /// <summary>
    /// The data of a parameter, in one branch.
    /// </summary>
    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        /// <summary>
        /// One flat list with no paths or branches, unlike the host's data tree, so every parameter
        /// here holds a single branch whatever its access.
        /// </summary>
        private readonly List<T> mItems = new List<T>();

        public int DataCount { get { return mItems.Count; } }

        public T get_FirstItem(bool filter_nulls)
        {
            foreach (T t in mItems)
                if (!filter_nulls || t != null)
                    return t;
            return default(T);
        }

        public void Clear() { mItems.Clear(); }
        public void Append(T data) { mItems.Add(data); }
        public void AppendRange(IEnumerable<T> data) { mItems.AddRange(data); }

        public IEnumerable<IGH_Goo> AllData(bool skipNulls)
        {
            return mItems.Where(t => !skipNulls || t != null).Cast<IGH_Goo>().ToList();
        }

        public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_Param<IGH_Goo>
    {
        public Param_GenericObject() : base(new GH_InstanceDescription("Generic Data", "Data", "Any data", "Params", "Primitive")) { }
        public override Guid ComponentGuid { get { return new Guid("{8EC86459-BF01-4409-BAEE-174D0D2B13D0}"); } }
    }

    public class Param_Geometry : GH_Param<IGH_GeometricGoo>
    {
        public Param_Geometry() : base(new GH_InstanceDescription("Geometry", "Geo", "Any geometry", "Params", "Geometry")) { }
        public override Guid ComponentGuid { get { return new Guid("{AC2BC2CB-70FB-4DD5-9C78-7E1EA97FE278}"); } }
    }

    // The host's typed parameters, with persistent data and no prompts of their own.
    public abstract class Param_Simple<T> : GH_PersistentParam<T> where T : class, IGH_Goo
    {
        protected Param_Simple(string name) : base(new GH_InstanceDescription(name, name, name, "Params", "Primitive")) { }
        /// <summary>
        /// Both prompts return cancel without asking anything, whereas the host's typed parameters
        /// ask the user for values in Rhino; here the Set one and Set multiple menu items therefore
        /// leave the persistent data unchanged.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<T> values) { return GH_GetterResult.cancel; }
        protected override GH_GetterResult Prompt_Singular(ref T value) { return GH_GetterResult.cancel; }
    }

    public class Param_Integer : Param_Simple<GH_Integer>
    {
        private readonly List<KeyValuePair<string, int>> mNamedValues = new List<KeyValuePair<string, int>>();

        public Param_Integer() : base("Integer") { }
        public override Guid ComponentGuid { get { return new Guid("{2E3AB970-8545-46BB-836C-1C11E5610BCE}"); } }
        public IList<KeyValuePair<string, int>> NamedValues { get { return mNamedValues; } }

        public void AddNamedValue(string name, int value)
        {
            mNamedValues.Add(new KeyValuePair<string, int>(name, value));
        }
    }

    public class Param_Number : Param_Simple<GH_Number>
    {
        public Param_Number() : base("Number") { }
        public override Guid ComponentGuid { get { return new Guid("{3E8CA6BE-FDA8-4AAF-B5C0-3C54C8BB7312}"); } }
    }

    public class Param_String : Param_Simple<GH_String>
    {
        public Param_String() : base("Text") { }
        public override Guid ComponentGuid { get { return new Guid("{3EDE854E-C753-40EB-84CB-B48008F14FD4}"); } }
    }

    public class Param_Boolean : Param_Simple<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean") { }
        public override Guid ComponentGuid { get { return new Guid("{CB95DB89-6165-43B6-9C41-5702BC5BF137}"); } }
    }

    public class Param_Point : Param_Simple<GH_Point>
    {
        public Param_Point() : base("Point") { }
        public override Guid ComponentGuid { get { return new Guid("{FBAC3E32-F100-4292-8692-77240A42FD1A}"); } }
    }

    public class Param_Vector : Param_Simple<GH_Vector>
    {
        public Param_Vector() : base("Vector") { }
        public override Guid ComponentGuid { get { return new Guid("{16EF3E75-E315-4899-B531-D3166B42DAC9}"); } }
    }

    public class Param_Plane : Param_Simple<GH_Plane>
    {
        public Param_Plane() : base("Plane") { }
        public override Guid ComponentGuid { get { return new Guid("{4F8984C4-7C7A-4D69-B0A2-183CBB330D20}"); } }
    }

    public class Param_Colour : Param_Simple<GH_Colour>
    {
        public Param_Colour() : base("Colour") { }
        public override Guid ComponentGuid { get { return new Guid("{203A91C3-287A-43B6-A9C5-EBB96240A650}"); } }
    }

    public class Param_Mesh : Param_Simple<GH_Mesh>
    {
        public Param_Mesh() : base("Mesh") { }
        public override Guid ComponentGuid { get { return new Guid("{1E936DF3-BDA0-4F83-9B0A-11C07A7EBC58}"); } }
    }

    public class Param_Curve : Param_Simple<GH_Curve>
    {
        public Param_Curve() : base("Curve") { }
        public override Guid ComponentGuid { get { return new Guid("{D5967B9F-E8EE-436B-A8AD-29FDCECF32D5}"); } }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes
    {
        public GH_ComponentAttributes(IGH_DocumentObject owner)
        {
            Owner = owner;
        }

        public IGH_DocumentObject Owner { get; private set; }
    }
}
