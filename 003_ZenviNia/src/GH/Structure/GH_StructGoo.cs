/*
 * Wraps the structural model's objects so Grasshopper can pass them between components.
 * GH_StructGoo<T> carries a value with no geometry. GH_StructGeometricGoo<T> adds a Shape from
 * which the host gets bounding boxes, while Transform and Morph return null rather than moved
 * copies. The concrete classes fix T for each kind of model object, and a few give a default value
 * or a copy that duplicates the value itself. Duplicate copies only the wrapper, so copies share
 * one model object.
 */
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// A model object carried between components.
    /// </summary>
    public class GH_StructGoo<T> : GH_Goo<T> where T : class
    {
        public GH_StructGoo()
        {
        }

        public GH_StructGoo(T value) : base(value)
        {
        }

        /// <summary>
        /// Valid just means a value is present; the model object's own data is not checked.
        /// </summary>
        public override bool IsValid { get { return Value != null; } }
        public override string TypeName { get { return typeof(T).Name; } }
        /// <summary>
        /// Both names come from T, so a wrapper of StructNode reports StructNode and Structural
        /// StructNode.
        /// </summary>
        public override string TypeDescription { get { return "Structural " + typeof(T).Name; } }
        /// <summary>
        /// An empty wrapper still names its kind, e.g. Null StructMaterial.
        /// </summary>
        public override string ToString() { return Value == null ? "Null " + typeof(T).Name : Value.ToString(); }
        /// <summary>
        /// MemberwiseClone is a shallow copy: the new wrapper points at the same model object, so
        /// an edit through either shows in both.
        /// </summary>
        public override IGH_Goo Duplicate() { return (IGH_Goo)MemberwiseClone(); }
    }

    /// <summary>
    /// A model object that has a place in the document: shown, bounded, never moved by the host.
    /// </summary>
    public abstract class GH_StructGeometricGoo<T> : GH_GeometricGoo<T> where T : class
    {
        protected GH_StructGeometricGoo()
        {
        }

        protected GH_StructGeometricGoo(T value) : base(value)
        {
        }

        /// <summary>
        /// The object's shape in CAD units, or null.
        /// </summary>
        protected abstract GeometryBase Shape { get; }

        public override bool IsValid { get { return Value != null; } }
        public override string TypeName { get { return typeof(T).Name; } }
        public override string TypeDescription { get { return "Structural " + typeof(T).Name; } }
        public override string ToString() { return Value == null ? "Null " + typeof(T).Name : Value.ToString(); }
        public override IGH_Goo Duplicate() { return DuplicateGeometry(); }
        public override IGH_GeometricGoo DuplicateGeometry() { return (IGH_GeometricGoo)MemberwiseClone(); }
        /// <summary>
        /// Shape is read anew each time, so the box follows the current object; with no shape the
        /// box is empty.
        /// </summary>
        public override BoundingBox Boundingbox { get { GeometryBase g = Shape; return g == null ? BoundingBox.Empty : g.GetBoundingBox(true); } }
        /// <summary>
        /// Only the box is transformed; the object itself stays where it is.
        /// </summary>
        public override BoundingBox GetBoundingBox(Transform xform) { GeometryBase g = Shape; return g == null ? BoundingBox.Empty : g.GetBoundingBox(xform); }
        /// <summary>
        /// Null rather than a moved copy: the host gets no transformed object, and Value is
        /// untouched.
        /// </summary>
        public override IGH_GeometricGoo Transform(Transform xform) { return null; }
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) { return null; }
    }

    /// <summary>
    /// A node (or point) of the model.
    /// </summary>
    public class GH_StructPointRef : GH_StructGeometricGoo<StructNode>, IStructNode
    {
        public GH_StructPointRef() { }
        public GH_StructPointRef(StructNode node) : base(node) { }
        /// <summary>
        /// A new Point is built from the node's coordinates on each read, so an empty wrapper has
        /// no shape and an empty box.
        /// </summary>
        protected override GeometryBase Shape { get { return Value == null ? null : new Point(Value.Point); } }
        /// <summary>
        /// ID and Point read Value without a null test, so they need the wrapper to hold a node.
        /// </summary>
        public int ID { get { return Value.ID; } }
        public Point3d Point { get { return Value.Point; } }
    }

    public class GH_StructElement : GH_StructGoo<StructElem>
    {
        public GH_StructElement() { }
        public GH_StructElement(StructElem element) : base(element) { }
    }

    public class GH_StructFiniteElement : GH_StructGeometricGoo<IStructFiniteElement>
    {
        public GH_StructFiniteElement() { }
        public GH_StructFiniteElement(IStructFiniteElement element) : base(element) { }
        /// <summary>
        /// Only a value that is a StructElem has a shape, its curve; any other finite element gets
        /// an empty bounding box.
        /// </summary>
        protected override GeometryBase Shape { get { StructElem e = Value as StructElem; return e == null ? null : e.Curve; } }
    }

    public class GH_StructProp : GH_StructGoo<StructPropSec>
    {
        public GH_StructProp() { }
        public GH_StructProp(StructPropSec section) : base(section) { }
    }

    public class GH_Struct2dProp : GH_StructGoo<Struct2DProp>
    {
        public GH_Struct2dProp() { }
        public GH_Struct2dProp(Struct2DProp prop) : base(prop) { }
    }

    public class GH_StructMaterial : GH_StructGoo<StructMaterial>
    {
        public GH_StructMaterial() { }
        public GH_StructMaterial(StructMaterial material) : base(material) { }
    }

    public class GH_ElemRelease : GH_StructGoo<StructElementRelease>
    {
        /// <summary>
        /// The default holds a new release rather than null, so a fresh wrapper is already valid.
        /// </summary>
        public GH_ElemRelease() : base(new StructElementRelease()) { }
        public GH_ElemRelease(StructElementRelease release) : base(release) { }
        /// <summary>
        /// Unlike Duplicate, this copies the release itself, so edits to the copy leave the
        /// original alone; an empty wrapper gives an empty copy.
        /// </summary>
        public GH_ElemRelease DuplicateElemRelease() { return new GH_ElemRelease(Value == null ? null : Value.Duplicate()); }
    }

    public class GH_BeamAtts : GH_StructGoo<StructElem.StructCurveElemAtts>
    {
        /// <summary>
        /// As with the release, a fresh wrapper starts with default attributes instead of no value.
        /// </summary>
        public GH_BeamAtts() : base(new StructElem.StructCurveElemAtts()) { }
        public GH_BeamAtts(StructElem.StructCurveElemAtts atts) : base(atts) { }
    }

    /// <summary>
    /// A restraint, or a support (a restraint with springs).
    /// </summary>
    public class GH_NodeRestraint : GH_StructGoo<StructNodeRestraint>
    {
        public GH_NodeRestraint() : base(new StructNodeRestraint()) { }
        public GH_NodeRestraint(StructNodeRestraint restraint) : base(restraint) { }
        /// <summary>
        /// Copies the restraint itself, the same deep copy the release wrapper gives.
        /// </summary>
        public GH_NodeRestraint DuplicateNodeRestraint() { return new GH_NodeRestraint(Value == null ? null : Value.Duplicate()); }
    }

    public class GH_NodeSupport : GH_StructGoo<StructNodeSupport>
    {
        /// <summary>
        /// Unlike the restraint wrapper, a fresh support wrapper holds no value and is not valid.
        /// </summary>
        public GH_NodeSupport() { }
        public GH_NodeSupport(StructNodeSupport support) : base(support) { }
    }

    public class GH_NodeAtts : GH_StructGoo<StructNodeAttributes>
    {
        public GH_NodeAtts() { }
        public GH_NodeAtts(StructNodeAttributes atts) : base(atts) { }
    }

    public class GH_LoadCase : GH_StructGoo<StructLoadCase>
    {
        public GH_LoadCase() { }
        public GH_LoadCase(StructLoadCase loadCase) : base(loadCase) { }
    }

    public class GH_StructLoad : GH_StructGoo<StructLoad>
    {
        public GH_StructLoad() { }
        public GH_StructLoad(StructLoad load) : base(load) { }
    }

    public class GH_List : GH_StructGoo<StructList>
    {
        public GH_List() { }
        public GH_List(StructList list) : base(list) { }
    }

    public class GH_StructObj : GH_StructGoo<StructObj>
    {
        public GH_StructObj() { }
        public GH_StructObj(StructObj obj) : base(obj) { }
    }

    public class GH_StructStage : GH_StructGoo<StructStage>
    {
        public GH_StructStage() { }
        public GH_StructStage(StructStage stage) : base(stage) { }
    }

    /// <summary>
    /// The stage wrappers add nothing to the base class; each only fixes the type of stage data
    /// carried.
    /// </summary>
    public class GH_StructStageLoads : GH_StructGoo<ConstructionStageLoads>
    {
        public GH_StructStageLoads() { }
        public GH_StructStageLoads(ConstructionStageLoads loads) : base(loads) { }
    }

    public class GH_StructStageActivationElement : GH_StructGoo<ConstructionStageActivationElements>
    {
        public GH_StructStageActivationElement() { }
        public GH_StructStageActivationElement(ConstructionStageActivationElements value) : base(value) { }
    }

    public class GH_StructStageDeactivationElement : GH_StructGoo<ConstructionStageDeactivationElements>
    {
        public GH_StructStageDeactivationElement() { }
        public GH_StructStageDeactivationElement(ConstructionStageDeactivationElements value) : base(value) { }
    }

    public class GH_StructStageActivationBoundary : GH_StructGoo<ConstructionStageActivationBoundary>
    {
        public GH_StructStageActivationBoundary() { }
        public GH_StructStageActivationBoundary(ConstructionStageActivationBoundary value) : base(value) { }
    }

    /// <summary>
    /// How a mesh becomes finite elements; a negative tolerance takes the document's.
    /// </summary>
    public class GH_ConvertMeshFE
    {
        internal double mTolerance = -1;
        internal int mElementType, mElementOption;
        internal bool mMeshOption;
    }
}
