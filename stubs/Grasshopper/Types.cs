// Stand-in for the host CAD program's API (Grasshopper.Kernel.Types): the goo wrappers with the
// conversions the host makes. Only the members the plug-in calls.
using System;
using System.Drawing;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<T>(out T target);
        object ScriptVariable();
        string ToString();
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        BoundingBox GetBoundingBox(Transform xform);
        IGH_GeometricGoo DuplicateGeometry();
        IGH_GeometricGoo Transform(Transform xform);
        IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo()
        {
        }

        protected GH_Goo(T internal_data)
        {
            m_value = internal_data;
        }

        public virtual T Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public abstract IGH_Goo Duplicate();
        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract override string ToString();

        public virtual object ScriptVariable()
        {
            return Value;
        }

        /// <summary>
        /// Write stores nothing here and Read below restores nothing, and no goo in this stub
        /// overrides them, so values are lost on saving; the host's own number, text, point and
        /// other goo types write and read their values.
        /// </summary>
        public virtual bool Write(GH_IWriter writer)
        {
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            return true;
        }

        /// <summary>
        /// Takes the source when it holds (or is) a value of T.
        /// </summary>
        public virtual bool CastFrom(object source)
        {
            object v;
            if (!GH_Convert.Raw(source, typeof(T), out v))
                return false;
            Value = (T)v;
            return true;
        }

        /// <summary>
        /// Gives the value when it is a Q, or a Q the host converts it to.
        /// </summary>
        public virtual bool CastTo<Q>(ref Q target)
        {
            object v;
            if (Value == null || !GH_Convert.Raw(Value, typeof(Q), out v))
                return false;
            target = (Q)v;
            return true;
        }

        bool IGH_Goo.CastTo<Q>(out Q target)
        {
            target = default(Q);
            return CastTo(ref target);
        }
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo, IGH_Goo
    {
        protected GH_GeometricGoo()
        {
        }

        protected GH_GeometricGoo(T internal_data) : base(internal_data)
        {
        }

        public abstract BoundingBox Boundingbox { get; }
        public abstract BoundingBox GetBoundingBox(Transform xform);
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public abstract IGH_GeometricGoo Transform(Transform xform);
        public abstract IGH_GeometricGoo Morph(SpaceMorph xmorph);

        public virtual void ClearCaches()
        {
        }

        public virtual bool IsGeometryLoaded { get { return Value != null; } }
        public virtual bool IsReferencedGeometry { get { return ReferenceID != Guid.Empty; } }
        public virtual Guid ReferenceID { get; set; }

        public virtual bool LoadGeometry()
        {
            return LoadGeometry(RhinoDoc.ActiveDoc);
        }

        public virtual bool LoadGeometry(RhinoDoc doc)
        {
            return IsGeometryLoaded;
        }

        public override bool CastFrom(object source)
        {
            return base.CastFrom(source);
        }
    }

    // The host's own goo: a value with the conversions the host offers for it.
    public abstract class GH_SimpleGoo<T> : GH_Goo<T>
    {
        protected GH_SimpleGoo()
        {
        }

        protected GH_SimpleGoo(T value) : base(value)
        {
        }

        public override bool IsValid { get { return Value != null; } }
        /// <summary>
        /// TypeName is the CLR name of T here, so GH_Integer reports Int32 and GH_Number reports
        /// Double, whereas the host's own types report names such as Integer and Number.
        /// </summary>
        public override string TypeName { get { return typeof(T).Name; } }
        public override string TypeDescription { get { return "A " + typeof(T).Name + " value"; } }
        public override string ToString() { return Value == null ? "Null" : Value.ToString(); }

        public override IGH_Goo Duplicate()
        {
            GH_SimpleGoo<T> g = (GH_SimpleGoo<T>)MemberwiseClone();
            return g;
        }
    }

    public abstract class GH_SimpleGeometricGoo<T> : GH_GeometricGoo<T> where T : class
    {
        protected GH_SimpleGeometricGoo()
        {
        }

        protected GH_SimpleGeometricGoo(T value) : base(value)
        {
        }

        private GeometryBase Geometry { get { return Value as GeometryBase; } }
        public override bool IsValid { get { return Value != null; } }
        public override string TypeName { get { return typeof(T).Name; } }
        public override string TypeDescription { get { return "A " + typeof(T).Name; } }
        public override string ToString() { return Value == null ? "Null" : typeof(T).Name; }
        public override BoundingBox Boundingbox { get { return Geometry == null ? BoundingBox.Empty : Geometry.GetBoundingBox(true); } }
        public override BoundingBox GetBoundingBox(Transform xform) { return Geometry == null ? BoundingBox.Empty : Geometry.GetBoundingBox(xform); }
        public override IGH_Goo Duplicate() { return DuplicateGeometry(); }
        /// <summary>
        /// Morph returns null in this stub for curves, Breps, surfaces and meshes, where the host's
        /// geometric goo returns a morphed copy of its geometry.
        /// </summary>
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) { return null; }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            GH_SimpleGeometricGoo<T> g = (GH_SimpleGeometricGoo<T>)MemberwiseClone();
            if (Geometry != null)
                g.Value = (T)(object)Geometry.Duplicate();
            return g;
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            GH_SimpleGeometricGoo<T> g = (GH_SimpleGeometricGoo<T>)DuplicateGeometry();
            if (g.Geometry != null)
                g.Geometry.Transform(xform);
            return g;
        }
    }

    public class GH_Integer : GH_SimpleGoo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
    }

    public class GH_Number : GH_SimpleGoo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
    }

    public class GH_String : GH_SimpleGoo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
    }

    public class GH_Boolean : GH_SimpleGoo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
    }

    public class GH_Colour : GH_SimpleGoo<Color>
    {
        public GH_Colour() { }
        public GH_Colour(Color value) : base(value) { }
    }

    public class GH_Guid : GH_SimpleGoo<Guid>
    {
        public GH_Guid() { }
        public GH_Guid(Guid value) : base(value) { }
    }

    public class GH_Point : GH_SimpleGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
        public override bool IsValid { get { return Value.IsValid; } }
    }

    public class GH_Vector : GH_SimpleGoo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
        public override bool IsValid { get { return Value.IsValid; } }
    }

    public class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane() { }
        public GH_Plane(Plane value) : base(value) { }
        public override bool IsValid { get { return Value.IsValid; } }
        public override string TypeName { get { return "Plane"; } }
        public override string TypeDescription { get { return "A plane"; } }
        public override string ToString() { return Value.ToString(); }
        public override IGH_Goo Duplicate() { return new GH_Plane(Value); }
        public override BoundingBox Boundingbox { get { return new BoundingBox(Value.Origin, Value.Origin); } }
        public override BoundingBox GetBoundingBox(Transform xform) { return ((GH_Plane)Transform(xform)).Boundingbox; }
        public override IGH_GeometricGoo DuplicateGeometry() { return new GH_Plane(Value); }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) { return null; }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            Plane p = Value;
            p.Transform(xform);
            return new GH_Plane(p);
        }
    }

    public class GH_Curve : GH_SimpleGeometricGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }
    }

    public class GH_Brep : GH_SimpleGeometricGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep value) : base(value) { }
    }

    /// <summary>
    /// A surface kept, as the host keeps it, as a one-face Brep.
    /// </summary>
    public class GH_Surface : GH_SimpleGeometricGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep value) : base(value) { }
        public GH_Surface(Surface value) : base(value.ToBrep()) { }
    }

    public class GH_Mesh : GH_SimpleGeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }
    }

    /// <summary>
    /// Any value that has no goo type of its own, as generic inputs carry it.
    /// </summary>
    public class GH_ObjectWrapper : GH_SimpleGoo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
    }
}
