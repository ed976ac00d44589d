/*
 * Grasshopper goo wrappers for structural data. Two plain wrappers carry section and 2D property
 * parameter objects. A section property goo exposes the property's ID through IConvertible, and
 * its cable and tendon subclasses give it distinct types. GH_Beam wraps a structural beam as
 * geometric goo. It copies the beam's mesh and centreline on first use and serves bounding boxes,
 * viewport previews and casts from those copies until ClearCaches drops them. Baking goes through
 * ggGHUtil.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Stores StructPropSec.Parameters as goo
    /// </summary>
    internal class GH_StructPropSecParams : Grasshopper.Kernel.Types.GH_Goo<ZenviNia.Structure.Props.StructPropSec.Parameters>
    {
        public GH_StructPropSecParams(ZenviNia.Structure.Props.StructPropSec.Parameters val) : base(val) { }

        public override Grasshopper.Kernel.Types.IGH_Goo Duplicate()
        {
            // The new wrapper receives the same Value reference; no copy is made here.
            return new GH_StructPropSecParams(Value);
        }
        public override bool IsValid
        {
            // Every value is reported valid, including a null one.
            get { return true; }
        }
        public override string ToString()
        {
            // Returns the fixed type label, not anything drawn from Value.
            return "StructPropSecParams";
        }
        public override string TypeDescription
        {
            get { return "StructPropSecParams"; }
        }
        public override string TypeName
        {
            get { return "StructPropSecParams"; }
        }
    }

    /// <summary>
    /// Wraps a section property through the GH_StructProp base. Its numeric IConvertible
    /// conversions return the property's ID, so conversion to a number yields that ID.
    /// </summary>
    internal class GH_StructPropSec : GH_StructProp, IConvertible
    {
        internal GH_StructPropSec(ZenviNia.Structure.Props.StructPropSec p) : base(p) { }
        /// <summary>
        /// Starts with no section property attached.
        /// </summary>
        public GH_StructPropSec() { Value = null; }
        /// <summary>
        /// Assigns the source's property reference, so both goo objects point at the same property.
        /// </summary>
        internal GH_StructPropSec(GH_StructPropSec r) { Value = r.Value; }

        public override Grasshopper.Kernel.Types.IGH_Goo Duplicate()
        {
            return new GH_StructPropSec(this);
        }

        public override string TypeDescription
        {
            get { return "Structural Section Property"; }
        }
        public override string TypeName
        {
            get { return "StructPropSec"; }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Stores only the ToString text, under the SectionProp key in a ReferenceData chunk,
            // and reports success unconditionally.
            writer.CreateChunk("ReferenceData").SetString("SectionProp", ToString());
            return true;
        }

        /// <summary>
        /// Resets target first. It returns this same instance only when T is exactly
        /// GH_StructPropSec. Because the test is type equality, a request for a subclass such as
        /// GH_StructPropSecCable falls through to the base cast.
        /// </summary>
        public override bool CastTo<T>(ref T target)
        {
            target = default(T);
            if (typeof(T) == typeof(GH_StructPropSec))
            {
                // Boxing through object is needed because C# will not cast a concrete class
                // directly to an unconstrained generic T.
                object o = this;
                target = (T)o;
                return true;
            }
            return base.CastTo(ref target);
        }

        System.TypeCode IConvertible.GetTypeCode()
        {
            // Int32 matches ToInt32, which returns the section property's ID.
            return TypeCode.Int32;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            return false;
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            return 0;
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            return 'a';
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            return DateTime.Now;
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            // The Double, Int16, Int32 and Int64 conversions all read Value.ID, so each needs a
            // non-null Value.
            return Value.ID;
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            // In an unchecked context the short cast keeps the low 16 bits, so ID 70000 becomes
            // 4464.
            return (short)Value.ID;
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            return Value.ID;
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            return Value.ID;
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Adds no behaviour and only gives cable sections a distinct goo type. The inherited Duplicate
    /// builds a plain GH_StructPropSec.
    /// </summary>
    internal class GH_StructPropSecCable : GH_StructPropSec
    {
        internal GH_StructPropSecCable(ZenviNia.Structure.Props.StructPropSec sp) : base(sp) { }
    }
    /// <summary>
    /// Same as the cable subclass: only a distinct goo type for tendon sections, duplicated as a
    /// plain GH_StructPropSec.
    /// </summary>
    internal class GH_StructPropSecTendon : GH_StructPropSec
    {
        internal GH_StructPropSecTendon(ZenviNia.Structure.Props.StructPropSec sp) : base(sp) { }
    }

    /// <summary>
    /// Geometric goo around an IStructBeam. Bounding boxes, previews and curve casts use cached
    /// copies of the beam's mesh and centreline rather than the beam's own objects.
    /// </summary>
    internal class GH_Beam : Grasshopper.Kernel.Types.GH_GeometricGoo<IStructBeam>, Grasshopper.Kernel.IGH_BakeAwareData, Grasshopper.Kernel.IGH_PreviewData
    {
        /// <summary>
        /// Becomes true once getGeom has run, even if both copies came back null, so a beam without
        /// geometry is not read again on every call.
        /// </summary>
        internal bool mInit;
        internal Mesh mMeshRep;
        internal Curve mCentLineRep, mProfile;

        internal GH_Beam(IStructBeam b) : base(b) { }
        public GH_Beam() { }
        internal GH_Beam(GH_Beam beam)
        {
            // An invalid source leaves the new goo with a null Value. A valid one gets whatever
            // ggGHUtil.duplicateBeam returns.
            if (beam.IsValid)
                Value = ggGHUtil.duplicateBeam(beam.Value);
        }
        /// <summary>
        /// Duplicates the beam's mesh and curve so the cached copies are not changed by later edits
        /// to the beam's own geometry objects. Fields stay null when the beam has no mesh or curve.
        /// </summary>
        private void getGeom()
        {
            mInit = true;
            if (Value != null)
            {
                Mesh me = Value.MeshRep;
                if (me != null)
                    mMeshRep = me.DuplicateMesh();
                Curve cur = Value.Curve;
                if (cur != null)
                    mCentLineRep = cur.DuplicateCurve();
            }
        }
        private Mesh getMesh()
        {
            // The first call to either accessor fills both caches.
            if (!mInit)
                getGeom();
            return mMeshRep;
        }
        private Curve getCentLine()
        {
            if (!mInit)
                getGeom();
            return mCentLineRep;
        }
        public override BoundingBox GetBoundingBox(Transform xform)
        {
            // Prefers the mesh and falls back to the centreline, then to BoundingBox.Empty.
            // Transform changes geometry in place, so a duplicate is transformed to leave the
            // cached copy untouched.
            Mesh me = getMesh();
            if (me != null)
            {
                me = me.DuplicateMesh();
                me.Transform(xform);
                return me.GetBoundingBox(false);
            }
            Curve cur = getCentLine();
            if (cur != null)
            {
                cur = cur.DuplicateCurve();
                cur.Transform(xform);
                return cur.GetBoundingBox(false);
            }
            return BoundingBox.Empty;
        }
        public override Grasshopper.Kernel.Types.IGH_GeometricGoo Morph(SpaceMorph xMorph)
        {
            return this;
        }
        public override Grasshopper.Kernel.Types.IGH_GeometricGoo DuplicateGeometry()
        {
            return new GH_Beam(this);
        }
        public BoundingBox CalculateBoundingBox()
        {
            // Same result as the Boundingbox property, so the centreline is checked first.
            return Boundingbox;
        }
        public override Grasshopper.Kernel.Types.IGH_GeometricGoo Transform(Transform xform)
        {
            return null;
        }
        public override bool LoadGeometry()
        {
            return false;
        }
        public override bool LoadGeometry(Rhino.RhinoDoc doc)
        {
            return false;
        }
        public override BoundingBox Boundingbox
        {
            get
            {
                // Unlike GetBoundingBox, this checks the centreline before the mesh, so a beam
                // that has both reports the curve's box, not the mesh's. Passing false asks
                // RhinoCommon for a fast rather than an accurate box.
                Rhino.Geometry.Curve c = null;
                c = getCentLine();
                if (c != null)
                    return c.GetBoundingBox(false);
                Mesh m = getMesh();
                if (m != null)
                    return m.GetBoundingBox(false);
                return BoundingBox.Empty;
            }
        }
        public override void ClearCaches()
        {
            // The cached mesh and centreline are taken from the beam again on the next request.
            mInit = false;
            mMeshRep = null;
            mCentLineRep = null;
        }
        public override bool IsGeometryLoaded
        {
            // Beams are never tied to a Rhino document object: geometry counts as loaded,
            // ReferenceID is always empty, and assignments to it are ignored.
            get { return true; }
        }
        public override bool IsReferencedGeometry
        {
            get { return false; }
        }
        public override Guid ReferenceID
        {
            get { return Guid.Empty; }
            set { }
        }
        public override bool CastFrom(object source)
        {
            Grasshopper.Kernel.Types.GH_Curve c = new Grasshopper.Kernel.Types.GH_Curve();
            Grasshopper.Kernel.GH_Convert.ToGHCurve(source, Grasshopper.Kernel.GH_Conversion.Both, ref c);
            return false;
        }
        public override bool CastTo<T>(ref T target)
        {
            // Tests targets in a fixed order and the first type T accepts wins: curve goo, Rhino
            // curve, Rhino brep, brep goo, Guid, integer goo, int, mesh goo, mesh, plane goo,
            // plane. IsAssignableFrom is used, so T = object matches the first test and returns a
            // GH_Curve. If there is no centreline, it falls on to the brep tests.
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_curve))
            {
                Rhino.Geometry.Curve c = getCentLine();
                if (c != null)
                {
                    object cnew = new Grasshopper.Kernel.Types.GH_Curve(c);
                    target = (T)cnew;
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_rc_curve))
            {
                Rhino.Geometry.Curve c = getCentLine();
                if (c != null)
                {
                    // Hands out the cached centreline instance itself, so changes made by the
                    // receiver also alter the preview and bounding box.
                    object cnew = c;
                    target = (T)cnew;
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_rc_brep))
            {
                // A null brep lets the search move on to the next target type.
                Rhino.Geometry.Brep obrep = Value.GetBrep(true);
                if (obrep != null)
                {
                    object brep = obrep;
                    target = (T)brep;
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_brep))
            {
                Rhino.Geometry.Brep obrep = Value.GetBrep(true);
                if (obrep != null)
                {
                    object brep = new Grasshopper.Kernel.Types.GH_Brep(obrep);
                    target = (T)brep;
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_guid))
            {
                // Only a beam that is also a StructObj can supply a Guid.
                ZenviNia.Structure.StructObj o = Value as ZenviNia.Structure.StructObj;
                if (o != null)
                {
                    object guid = o.Guid;
                    target = (T)guid;
                    return true;
                }
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_int))
            {
                // The integer casts return Value.ID without any further check.
                object res = new Grasshopper.Kernel.Types.GH_Integer(Value.ID);
                target = (T)res;
                return true;
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_int32))
            {
                object res = Value.ID;
                target = (T)res;
                return true;
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_mesh))
            {
                // The mesh casts take MeshRep straight from the beam rather than the cached copy.
                object res = new Grasshopper.Kernel.Types.GH_Mesh(Value.MeshRep);
                target = (T)res;
                return true;
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_rc_mesh))
            {
                object res = Value.MeshRep;
                target = (T)res;
                return true;
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_plane))
            {
                // Only the origin is multiplied by GGRhino.mScaleToCAD; the axes are kept. With a
                // scale of 1000, an origin at (1,2,0) becomes (1000,2000,0).
                Plane pl = Value.OrientationPlane();
                object res = new Grasshopper.Kernel.Types.GH_Plane(new Plane(pl.Origin * GGRhino.GGRhino.mScaleToCAD, pl.XAxis, pl.YAxis));
                target = (T)res;
                return true;
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_rc_plane))

            {
                Plane pl = Value.OrientationPlane();
                object res = new Plane(pl.Origin * GGRhino.GGRhino.mScaleToCAD, pl.XAxis, pl.YAxis);
                target = (T)res;
                return true;
            }
            target = default(T);
            return false;
        }
        public override Grasshopper.Kernel.Types.IGH_Goo Duplicate()
        {
            return new GH_Beam(this);
        }
        public override bool IsValid
        {
            get
            {
                return Value != null;
            }
        }
        public override string TypeDescription
        {
            get { return "Structural Beam"; }
        }
        public override string TypeName
        {
            get { return "Beam"; }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // An invalid beam writes nothing but still reports success.
            if (IsValid)
                writer.CreateChunk("ReferenceData").SetString("Beam", Value.ToString());
            return true;
        }
        public bool BakeGeometry(Rhino.RhinoDoc rhinoDoc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid)
        {
            // A valid beam is baked through ggGHUtil.bakeElement and its returned id is passed
            // out. An invalid one gives Guid.Empty and false.
            if (IsValid)
            {
                obj_guid = ggGHUtil.bakeElement(rhinoDoc, Value);
                return true;
            }
            obj_guid = Guid.Empty;
            return false;
        }
        public BoundingBox ClippingBox
        {
            // Same box as Boundingbox, so previews clip to the centreline's box when there is one.
            get { return Boundingbox; }
        }
        void Grasshopper.Kernel.IGH_PreviewData.DrawViewportMeshes(Grasshopper.Kernel.GH_PreviewMeshArgs args)
        {
            // Shaded preview appears only when the beam has a mesh; curve-only beams show in the
            // wire preview alone.
            Mesh me = getMesh();
            if (me != null)

                args.Pipeline.DrawMeshShaded(me, args.Material);
        }

        void Grasshopper.Kernel.IGH_PreviewData.DrawViewportWires(Grasshopper.Kernel.GH_PreviewWireArgs args)
        {
            // Mesh wires replace the curves: when a mesh exists, the early return skips both the
            // centreline and mProfile.
            Mesh me = getMesh();
            if (me != null)
            {
                args.Pipeline.DrawMeshWires(me, args.Color, args.Thickness);
                return;
            }
            Curve cur = getCentLine();
            if (cur != null)
                args.Pipeline.DrawCurve(cur, args.Color, args.Thickness);
            if (mProfile != null)
                args.Pipeline.DrawCurve(mProfile, args.Color, args.Thickness);
        }
        public override string ToString()
        {
            // A null Value shows as "Invalid Beam" instead of calling ToString on null.
            if (!IsValid)
                return "Invalid Beam";
            return Value.ToString();
        }
    }

    /// <summary>
    /// Stores Struct2DProp.Parameters as goo
    /// </summary>
    internal class GH_Struct2dPropParams : Grasshopper.Kernel.Types.GH_Goo<ZenviNia.Structure.Props.Struct2DProp.Parameters>
    {
        /// <summary>
        /// Works like GH_StructPropSecParams: Duplicate shares the same Value and every value is
        /// reported valid.
        /// </summary>
        public GH_Struct2dPropParams(ZenviNia.Structure.Props.Struct2DProp.Parameters val) : base(val) { }

        public override Grasshopper.Kernel.Types.IGH_Goo Duplicate()
        {
            return new GH_Struct2dPropParams(Value);
        }
        public override bool IsValid
        {
            get { return true; }
        }
        public override string ToString()
        {
            return "Struct2dPropParams";
        }
        public override string TypeDescription
        {
            get { return "Struct2dPropParams"; }
        }
        public override string TypeName
        {
            get { return "Struct2dPropParams"; }
        }
    }
}
