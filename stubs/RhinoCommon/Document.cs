// Stand-in for the host CAD program's API (RhinoCommon: Rhino.RhinoDoc, Rhino.DocObjects and
// their tables, Rhino.Collections, Rhino.Display): an in-memory document. Only the members the
// plug-in calls.
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public enum UnitSystem
    {
        None = 0,
        Millimeters = 2,
        Centimeters = 3,
        Meters = 4,
        Kilometers = 5,
        Inches = 8,
        Feet = 9
    }

    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc doc)
        {
            Document = doc;
        }

        public RhinoDoc Document { get; private set; }
    }

    public class DocumentOpenEventArgs : DocumentEventArgs
    {
        internal DocumentOpenEventArgs(RhinoDoc doc, string fileName) : base(doc)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public class RhinoDoc
    {
        private static RhinoDoc mActive = new RhinoDoc();
        private UnitSystem mUnits = UnitSystem.Millimeters;

        public RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Views = new ViewTable();
            NamedConstructionPlanes = new NamedConstructionPlaneTable();
            Layers = new LayerTable();
            ModelAbsoluteTolerance = 0.001;
            ModelAngleToleranceRadians = Math.PI / 180;
        }

        public static RhinoDoc ActiveDoc { get { return mActive; } }

        public static event EventHandler<DocumentEventArgs> DocumentPropertiesChanged;
        public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;

        /// <summary>
        /// A new empty document, which becomes the active one.
        /// </summary>
        public static RhinoDoc CreateHeadless(string file3dmTemplatePath)
        {
            // The template path is ignored here, so the new document always starts empty, with
            // only the default layer and millimetre units; Rhino reads the given template file
            // when it creates a headless document.
            mActive = new RhinoDoc();
            return mActive;
        }

        internal static void Open(RhinoDoc doc, string path)
        {
            mActive = doc;
            doc.Path = path;
            EventHandler<DocumentOpenEventArgs> h = EndOpenDocument;
            if (h != null)
                h(null, new DocumentOpenEventArgs(doc, path));
        }

        public string Path { get; internal set; }
        public ObjectTable Objects { get; private set; }
        public ViewTable Views { get; private set; }
        public NamedConstructionPlaneTable NamedConstructionPlanes { get; private set; }
        public LayerTable Layers { get; private set; }
        public double ModelAbsoluteTolerance { get; set; }
        public double ModelAngleToleranceRadians { get; set; }

        public UnitSystem ModelUnitSystem
        {
            get { return mUnits; }
            set
            {
                mUnits = value;
                EventHandler<DocumentEventArgs> h = DocumentPropertiesChanged;
                if (h != null)
                    h(null, new DocumentEventArgs(this));
            }
        }

        /// <summary>
        /// Here the attributes come back blank: LayerIndex 0, no name, and colour taken from the
        /// layer. Rhino's version fills them in from the document's current settings, such as the
        /// current layer.
        /// </summary>
        public ObjectAttributes CreateDefaultAttributes()
        {
            return new ObjectAttributes();
        }
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectColorSource
    {
        ColorFromLayer = 0,
        ColorFromObject = 1
    }

    public class ObjectAttributes
    {
        private readonly Dictionary<string, string> mUserStrings = new Dictionary<string, string>();

        public string Name { get; set; }
        public int LayerIndex { get; set; }
        public ObjectColorSource ColorSource { get; set; }
        public Color ObjectColor { get; set; }

        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            if (value == null)
                mUserStrings.Remove(key);
            else
                mUserStrings[key] = value;
            return true;
        }

        /// <summary>
        /// Null when the key is absent.
        /// </summary>
        public string GetUserString(string key)
        {
            string v;
            return key != null && mUserStrings.TryGetValue(key, out v) ? v : null;
        }

        public ObjectAttributes Duplicate()
        {
            ObjectAttributes a = new ObjectAttributes();
            a.Name = Name;
            a.LayerIndex = LayerIndex;
            a.ColorSource = ColorSource;
            a.ObjectColor = ObjectColor;
            foreach (KeyValuePair<string, string> kv in mUserStrings)
                a.mUserStrings[kv.Key] = kv.Value;
            return a;
        }
    }

    public class RhinoObject
    {
        internal RhinoObject(Guid id, GeometryBase geometry, ObjectAttributes attributes)
        {
            Id = id;
            Geometry = geometry;
            Attributes = attributes ?? new ObjectAttributes();
            Visible = true;
        }

        public Guid Id { get; private set; }
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; private set; }
        public bool Visible { get; internal set; }
        internal bool Selected { get; set; }

        internal static RhinoObject Create(Guid id, GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry is Point)
                return new PointObject(id, (Point)geometry, attributes);
            return new RhinoObject(id, geometry, attributes);
        }
    }

    public class PointObject : RhinoObject
    {
        internal PointObject(Guid id, Point point, ObjectAttributes attributes) : base(id, point, attributes)
        {
        }

        public Point PointGeometry { get { return (Point)Geometry; } }
    }

    public class ObjectEnumeratorSettings
    {
        public bool IncludeLights { get; set; }
        public bool IncludeGrips { get; set; }
    }

    public class ConstructionPlane
    {
        public string Name { get; set; }
        public Plane Plane { get; set; }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        private readonly List<RhinoObject> mObjects = new List<RhinoObject>();

        internal ObjectTable(RhinoDoc doc)
        {
            Document = doc;
        }

        public RhinoDoc Document { get; private set; }
        public int Count { get { return mObjects.Count; } }

        private Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null)
                return Guid.Empty;
            RhinoObject o = RhinoObject.Create(Guid.NewGuid(), geometry.Duplicate(), attributes == null ? null : attributes.Duplicate());
            mObjects.Add(o);
            return o.Id;
        }

        public Guid AddPoint(Point3d point, ObjectAttributes attributes)
        {
            return point.IsValid ? Add(new Point(point), attributes) : Guid.Empty;
        }

        public Guid AddCurve(Curve curve, ObjectAttributes attributes) { return Add(curve, attributes); }
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) { return Add(brep, attributes); }

        /// <summary>
        /// Null when no object has the id (Guid.Empty included).
        /// </summary>
        public RhinoObject Find(Guid id)
        {
            return id == Guid.Empty ? null : mObjects.FirstOrDefault(o => o.Id == id);
        }

        public bool Delete(Guid id, bool quiet)
        {
            // The object is removed from the list outright and quiet is ignored, so a later Find
            // gives null and nothing can bring it back. Rhino marks the object as deleted instead,
            // so undo or Undelete can restore it.
            return mObjects.RemoveAll(o => o.Id == id) > 0;
        }

        /// <summary>
        /// Moves the object; with deleteOriginal false a transformed copy is added instead.
        /// </summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            RhinoObject o = Find(objectId);
            if (o == null)
                return Guid.Empty;
            if (deleteOriginal)
            {
                o.Geometry.Transform(xform);
                return o.Id;
            }
            GeometryBase g = o.Geometry.Duplicate();
            g.Transform(xform);
            return Add(g, o.Attributes);
        }

        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings)
        {
            // The settings are ignored, and a snapshot copy of every object in the table is
            // returned. Rhino's version yields only the objects that the settings select.
            return mObjects.ToList();
        }

        public bool Show(RhinoObject obj, bool ignoreLayerMode)
        {
            return obj != null && Show(obj.Id, ignoreLayerMode);
        }

        public bool Show(Guid objectId, bool ignoreLayerMode)
        {
            RhinoObject o = Find(objectId);
            if (o == null)
                return false;
            o.Visible = true;
            return true;
        }

        public bool Select(Guid objectId)
        {
            RhinoObject o = Find(objectId);
            if (o == null)
                return false;
            o.Selected = true;
            return true;
        }

        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips)
        {
            return mObjects.Where(o => o.Selected).ToList();
        }

        public IEnumerator<RhinoObject> GetEnumerator() { return mObjects.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ViewTable
    {
        public int RedrawCount { get; private set; }

        /// <summary>
        /// There is no view to draw; the count tells that a redraw was asked for.
        /// </summary>
        public void Redraw()
        {
            RedrawCount++;
        }
    }

    public class NamedConstructionPlaneTable
    {
        private readonly List<ConstructionPlane> mPlanes = new List<ConstructionPlane>();

        public int Count { get { return mPlanes.Count; } }
        public ConstructionPlane this[int index] { get { return mPlanes[index]; } }

        public int Find(string name)
        {
            return mPlanes.FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public int Add(string name, Plane plane)
        {
            mPlanes.Add(new ConstructionPlane { Name = name, Plane = plane });
            return mPlanes.Count - 1;
        }
    }
}

namespace Rhino.Collections
{
    public class CurveList : List<Curve>
    {
        public CurveList()
        {
        }

        public CurveList(IEnumerable<Curve> collection) : base(collection)
        {
        }
    }
}

namespace Rhino.Display
{
    public class DisplayMaterial
    {
        public Color Diffuse { get; set; }
    }

    /// <summary>
    /// There is no viewport; the pipeline keeps what it was asked to draw.
    /// </summary>
    public class DisplayPipeline
    {
        public List<GeometryBase> Drawn { get; private set; } = new List<GeometryBase>();

        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) { Drawn.Add(mesh); }
        public void DrawMeshWires(Mesh mesh, Color color, int thickness) { Drawn.Add(mesh); }
        public void DrawCurve(Curve curve, Color color, int thickness) { Drawn.Add(curve); }
    }
}

namespace Rhino.DocObjects
{
    public class Layer
    {
        public Layer()
        {
            Id = Guid.NewGuid();
            Name = "Default";
            Color = Color.Black;
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public Color Color { get; set; }
        public Guid ParentLayerId { get; set; }
        public int Index { get; internal set; }
        public int LayerIndex { get { return Index; } }
        public string FullPath { get; internal set; }
    }
}

namespace Rhino.DocObjects.Tables
{
    /// <summary>
    /// The document's layers; layer 0 is the default one.
    /// </summary>
    public class LayerTable : IEnumerable<Layer>
    {
        private readonly List<Layer> mLayers = new List<Layer>();

        internal LayerTable()
        {
            Add(new Layer());
        }

        public int Count { get { return mLayers.Count; } }
        public Layer this[int index] { get { return mLayers[index]; } }

        /// <summary>
        /// Adds the layer under its parent; -1 when a sibling already has its name.
        /// </summary>
        public int Add(Layer layer)
        {
            Layer parent = mLayers.FirstOrDefault(l => l.Id == layer.ParentLayerId);
            layer.FullPath = parent == null ? layer.Name : parent.FullPath + "::" + layer.Name;
            if (FindByFullPath(layer.FullPath, -1) >= 0)
                return -1;
            layer.Index = mLayers.Count;
            mLayers.Add(layer);
            return layer.Index;
        }

        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            Layer l = mLayers.FirstOrDefault(x => string.Equals(x.FullPath, layerPath, StringComparison.OrdinalIgnoreCase));
            return l == null ? notFoundReturnValue : l.Index;
        }

        public IEnumerator<Layer> GetEnumerator() { return mLayers.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
