/*
 * Defines the IFC entities this program writes and reads: rooted objects with a GUID and names,
 * spatial containers and their relationships, units, points and placements, representations,
 * extruded solids and face-based topology. Each class pairs a constructor taking a database
 * (directly or through an entity it references), which registers and numbers it at once, with
 * BuildStringSTEP, which writes its attributes as STEP text through the base helpers. Many classes
 * override parseFields to rebuild fields from parsed arguments by position, resolving references
 * through the database. Faces turn into Rhino Breps, and degenerate faces can be dropped from a
 * connected face set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public abstract class IfcRoot : BaseClassIfc
    {
        /// <summary>
        /// Each instance gets a new GUID, including one made for reading; parseFields then
        /// overwrites it with the file's value.
        /// </summary>
        private System.Guid mGuid = System.Guid.NewGuid();

        protected IfcRoot()
        {
        }

        protected IfcRoot(DatabaseIfc db) : base(db)
        {
        }

        /// <summary>
        /// The GlobalId; an empty Guid keeps the one made for the entity.
        /// </summary>
        public System.Guid Guid { get { return mGuid; } set { if (value != System.Guid.Empty) mGuid = value; } }
        public string Name { get; set; }
        public string Description { get; set; }

        protected string RootString()
        {
            // Writes the four rooted attributes; the second, owner history, is always written as
            // $.
            return ParserSTEP.StringToString(ParserSTEP.EncodeGuid(mGuid)) + ",$," + Str(Name) + "," + Str(Description);
        }

        /// <summary>
        /// Reads positions 0, 2 and 3; position 1, owner history, is not read.
        /// </summary>
        internal override void parseFields(List<object> f)
        {
            mGuid = ParserSTEP.DecodeGuid(Text(f[0]));
            Name = Text(f[2]);
            Description = Text(f[3]);
        }
    }

    public abstract class IfcObjectDefinition : IfcRoot
    {
        protected IfcObjectDefinition()
        {
        }

        protected IfcObjectDefinition(DatabaseIfc db) : base(db)
        {
        }
    }

    public abstract class IfcObjectPlacement : BaseClassIfc
    {
        protected IfcObjectPlacement()
        {
        }

        protected IfcObjectPlacement(DatabaseIfc db) : base(db)
        {
        }
    }

    public abstract class IfcProduct : IfcObjectDefinition
    {
        protected IfcProduct()
        {
        }

        protected IfcProduct(DatabaseIfc db) : base(db)
        {
        }

        public IfcObjectPlacement ObjectPlacement { get; set; }
        public IfcProductDefinitionShape Representation { get; set; }

        protected string ProductString()
        {
            // Adds ObjectType as $ and then placement and representation, so they sit at positions
            // 5 and 6, matching parseFields.
            return RootString() + ",$," + Ref(ObjectPlacement) + "," + Ref(Representation);
        }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // A missing or unknown reference leaves the property null.
            ObjectPlacement = Database.Get<IfcObjectPlacement>(f[5]);
            Representation = Database.Get<IfcProductDefinitionShape>(f[6]);
        }
    }

    public abstract class IfcSpatialElement : IfcProduct
    {
        /// <summary>
        /// Both relationships are made on first use; one of each serves the element.
        /// </summary>
        internal IfcRelAggregates mDecomposedBy;
        internal IfcRelContainedInSpatialStructure mContains;

        protected IfcSpatialElement()
        {
        }

        protected IfcSpatialElement(DatabaseIfc db) : base(db)
        {
        }

        /// <summary>
        /// The first child creates the relationship, which is numbered then; later children join
        /// the same relationship.
        /// </summary>
        internal void AddAggregated(IfcObjectDefinition child)
        {
            if (mDecomposedBy == null)
                mDecomposedBy = new IfcRelAggregates(this);
            mDecomposedBy.RelatedObjects.Add(child);
        }

        /// <summary>
        /// The height of the element's placement above the building's.
        /// </summary>
        internal virtual double Level { get { return 0; } }

        internal void AddElement(IfcProduct element)
        {
            if (mContains == null)
                mContains = new IfcRelContainedInSpatialStructure(this);
            // Same lazy pattern as AddAggregated, for contained elements.
            mContains.RelatedElements.Add(element);
        }
    }

    public class IfcRelAggregates : IfcRoot
    {
        internal IfcObjectDefinition RelatingObject;
        internal List<IfcObjectDefinition> RelatedObjects = new List<IfcObjectDefinition>();

        public IfcRelAggregates()
        {
        }

        /// <summary>
        /// The relating object must already have a database; the relationship is registered in it.
        /// </summary>
        internal IfcRelAggregates(IfcObjectDefinition relating) : base(relating.Database)
        {
            RelatingObject = relating;
        }

        /// <summary>
        /// Four rooted attributes, then the relating object and the related list.
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + "," + Ref(RelatingObject) + "," + Refs(RelatedObjects); }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            RelatingObject = Database.Get<IfcObjectDefinition>(f[4]);
            // Replaces the list; unresolved children are dropped.
            RelatedObjects = Database.GetList<IfcObjectDefinition>(f[5]);
        }
    }

    public class IfcRelContainedInSpatialStructure : IfcRoot
    {
        internal List<IfcProduct> RelatedElements = new List<IfcProduct>();
        internal IfcSpatialElement RelatingStructure;

        public IfcRelContainedInSpatialStructure()
        {
        }

        internal IfcRelContainedInSpatialStructure(IfcSpatialElement host) : base(host.Database)
        {
            RelatingStructure = host;
        }

        /// <summary>
        /// Here the related list comes before the relating structure, the reverse of
        /// IfcRelAggregates.
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + "," + Refs(RelatedElements) + "," + Ref(RelatingStructure); }
    }

    public class IfcGeometricRepresentationContext : BaseClassIfc
    {
        internal IfcAxis2Placement3D mWorld;
        internal double mPrecision;

        public IfcGeometricRepresentationContext()
        {
        }

        internal IfcGeometricRepresentationContext(DatabaseIfc db) : base(db)
        {
            // Copies the database tolerance at construction; a later change to Tolerance is not
            // seen.
            mPrecision = db.Tolerance;
            // The origin point is numbered before the placement that holds it.
            mWorld = new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0, 0, 0));
        }

        /// <summary>
        /// Context identifier $, type Model, dimension 3, precision, world placement and true north
        /// $.
        /// </summary>
        protected internal override string BuildStringSTEP() { return "$,'Model',3," + Real(mPrecision) + "," + Ref(mWorld) + ",$"; }
    }

    public class IfcSIUnit : BaseClassIfc
    {
        /// <summary>
        /// A null prefix means the bare unit, written as $.
        /// </summary>
        internal string mType = "", mPrefix, mName = "";

        public IfcSIUnit()
        {
        }

        internal IfcSIUnit(DatabaseIfc db, string type, string prefix, string name) : base(db)
        {
            mType = type;
            mPrefix = prefix;
            mName = name;
        }

        /// <summary>
        /// Base units (metres, newtons) per unit.
        /// </summary>
        internal double Scale { get { return mPrefix == "MILLI" ? 0.001 : mPrefix == "CENTI" ? 0.01 : mPrefix == "KILO" ? 1000 : 1; } }

        /// <summary>
        /// The leading * marks the derived dimensions attribute; for example
        /// *,.LENGTHUNIT.,.MILLI.,.METRE. is a millimetre length unit.
        /// </summary>
        protected internal override string BuildStringSTEP() { return "*," + Enum(mType) + "," + (mPrefix == null ? "$" : Enum(mPrefix)) + "," + Enum(mName); }

        internal override void parseFields(List<object> f)
        {
            mType = f[1] is StepEnum ? ((StepEnum)f[1]).Name : "";
            // A value that is not an enumeration gives no prefix, so Scale is 1.
            mPrefix = f[2] is StepEnum ? ((StepEnum)f[2]).Name : null;
            mName = f[3] is StepEnum ? ((StepEnum)f[3]).Name : "";
        }
    }

    public class IfcUnitAssignment : BaseClassIfc
    {
        public enum Length
        {
            Millimetre,
            Centimetre,
            Metre
        }

        internal List<IfcSIUnit> Units = new List<IfcSIUnit>();

        public IfcUnitAssignment()
        {
        }

        internal IfcUnitAssignment(DatabaseIfc db, Length length) : base(db)
        {
            // Millimetre gives MILLI, centimetre CENTI and metre no prefix. The assignment is
            // numbered before its two units.
            Units.Add(new IfcSIUnit(db, "LENGTHUNIT", length == Length.Millimetre ? "MILLI" : length == Length.Centimetre ? "CENTI" : null, "METRE"));
            Units.Add(new IfcSIUnit(db, "FORCEUNIT", null, "NEWTON"));
        }

        /// <summary>
        /// The units made with the assignment are all it needs; nothing is added.
        /// </summary>
        public void ira()
        {
        }

        /// <summary>
        /// Metres per length unit, or NaN when the file gives no length unit.
        /// </summary>
        internal double LengthScale
        {
            get
            {
                // Only the first length unit named METRE counts; its Scale maps the prefix, so
                // MILLI gives 0.001 and 2500 units become 2.5 metres.
                IfcSIUnit u = Units.FirstOrDefault(x => x.mType == "LENGTHUNIT" && x.mName == "METRE");
                return u == null ? double.NaN : u.Scale;
            }
        }

        /// <summary>
        /// Newtons per force unit; 1 when the file gives none.
        /// </summary>
        internal double ForceScale
        {
            get
            {
                IfcSIUnit u = Units.FirstOrDefault(x => x.mType == "FORCEUNIT" && x.mName == "NEWTON");
                // Like LengthScale, but KILO gives 1000, so 3 units are 3000 newtons.
                return u == null ? 1 : u.Scale;
            }
        }

        protected internal override string BuildStringSTEP() { return Refs(Units); }
        /// <summary>
        /// Replaces the units made in the constructor; references that do not resolve to an
        /// IfcSIUnit are dropped.
        /// </summary>
        internal override void parseFields(List<object> f) { Units = Database.GetList<IfcSIUnit>(f[0]); }
    }

    public class IfcCartesianPoint : BaseClassIfc
    {
        internal Point3d mPoint;
        /// <summary>
        /// When set, only x and y are written.
        /// </summary>
        internal bool mFlat;

        public IfcCartesianPoint()
        {
        }

        public IfcCartesianPoint(DatabaseIfc db, double x, double y, double z) : base(db)
        {
            mPoint = new Point3d(x, y, z);
        }

        public IfcCartesianPoint(DatabaseIfc db, Point3d pt) : this(db, pt.X, pt.Y, pt.Z)
        {
        }

        /// <summary>
        /// A point of a profile's plane: x and y only.
        /// </summary>
        internal static IfcCartesianPoint Flat(DatabaseIfc db, double x, double y)
        {
            // z is held as 0 but never written.
            return new IfcCartesianPoint(db, x, y, 0) { mFlat = true };
        }

        public Point3d Location { get { return mPoint; } }

        /// <summary>
        /// A flat point writes two coordinates, any other three.
        /// </summary>
        protected internal override string BuildStringSTEP() { return "(" + Real(mPoint.X) + "," + Real(mPoint.Y) + (mFlat ? "" : "," + Real(mPoint.Z)) + ")"; }

        internal override void parseFields(List<object> f)
        {
            List<double> c = ((List<object>)f[0]).Select(Number).ToList();
            // Missing y or z become 0 and non-numeric coordinates NaN; an empty coordinate list
            // throws.
            mPoint = new Point3d(c[0], c.Count > 1 ? c[1] : 0, c.Count > 2 ? c[2] : 0);
        }
    }

    public class IfcDirection : BaseClassIfc
    {
        internal Vector3d mVector;

        public IfcDirection()
        {
        }

        internal IfcDirection(DatabaseIfc db, Vector3d v) : base(db)
        {
            mVector = v;
        }

        /// <summary>
        /// Always writes three components.
        /// </summary>
        protected internal override string BuildStringSTEP() { return "(" + Real(mVector.X) + "," + Real(mVector.Y) + "," + Real(mVector.Z) + ")"; }

        internal override void parseFields(List<object> f)
        {
            List<double> c = ((List<object>)f[0]).Select(Number).ToList();
            // Read like IfcCartesianPoint: missing components become 0.
            mVector = new Vector3d(c[0], c.Count > 1 ? c[1] : 0, c.Count > 2 ? c[2] : 0);
        }
    }

    public class IfcAxis2Placement3D : BaseClassIfc
    {
        internal IfcCartesianPoint mLocation;
        internal IfcDirection mAxis, mRefDirection;

        public IfcAxis2Placement3D()
        {
        }

        /// <summary>
        /// The location must already have a database; the placement is numbered after it.
        /// </summary>
        public IfcAxis2Placement3D(IfcCartesianPoint location) : base(location.Database)
        {
            mLocation = location;
        }

        /// <summary>
        /// The plane's origin, its normal as the local z axis and its x axis.
        /// </summary>
        internal IfcAxis2Placement3D(DatabaseIfc db, Plane plane) : this(new IfcCartesianPoint(db, plane.Origin))
        {
            // The plane's Z axis becomes Axis and its X axis RefDirection, each as its own new
            // direction.
            mAxis = new IfcDirection(db, plane.ZAxis);
            mRefDirection = new IfcDirection(db, plane.XAxis);
        }

        /// <summary>
        /// Axis and RefDirection stay $ when this was built from a point alone.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Ref(mLocation) + "," + Ref(mAxis) + "," + Ref(mRefDirection); }
    }

    public class IfcAxis2Placement2D : BaseClassIfc
    {
        internal IfcCartesianPoint mLocation;

        public IfcAxis2Placement2D()
        {
        }

        internal IfcAxis2Placement2D(DatabaseIfc db) : base(db)
        {
            // The origin is a two-coordinate point, as the 2D placement needs.
            mLocation = IfcCartesianPoint.Flat(db, 0, 0);
        }

        /// <summary>
        /// RefDirection is always written as $.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Ref(mLocation) + ",$"; }
    }

    public class IfcLocalPlacement : IfcObjectPlacement
    {
        internal IfcObjectPlacement mRelativeTo;
        internal IfcAxis2Placement3D mPlacement;

        public IfcLocalPlacement()
        {
        }

        public IfcLocalPlacement(IfcObjectPlacement relativeTo, IfcAxis2Placement3D placement) : base(placement.Database)
        {
            mRelativeTo = relativeTo;
            mPlacement = placement;
        }

        /// <summary>
        /// A null relativeTo is written as $, making the placement absolute.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Ref(mRelativeTo) + "," + Ref(mPlacement); }
    }

    public class IfcPolyline : BaseClassIfc
    {
        internal List<IfcCartesianPoint> mPoints = new List<IfcCartesianPoint>();

        public IfcPolyline()
        {
        }

        internal IfcPolyline(DatabaseIfc db, IEnumerable<Point3d> points) : base(db)
        {
            // Each point becomes its own new IfcCartesianPoint, so equal points in two polylines
            // are not shared.
            foreach (Point3d p in points)
                mPoints.Add(new IfcCartesianPoint(db, p));
        }

        internal IfcPolyline(DatabaseIfc db, List<IfcCartesianPoint> points) : base(db)
        {
            // Keeps the caller's list object, so later changes to it appear in the output.
            mPoints = points;
        }

        protected internal override string BuildStringSTEP() { return Refs(mPoints); }
    }

    public class IfcProductDefinitionShape : BaseClassIfc
    {
        internal List<IfcTopologyRepresentation> mRepresentations = new List<IfcTopologyRepresentation>();

        public IfcProductDefinitionShape()
        {
        }

        internal IfcProductDefinitionShape(IfcTopologyRepresentation rep) : base(rep.Database)
        {
            mRepresentations.Add(rep);
        }

        /// <summary>
        /// The topology the representations hold: vertices, edges or faces.
        /// </summary>
        internal IEnumerable<BaseClassIfc> Items { get { return mRepresentations.SelectMany(r => r.mItems); } }

        /// <summary>
        /// Name and Description are always $.
        /// </summary>
        protected internal override string BuildStringSTEP() { return "$,$," + Refs(mRepresentations); }
        /// <summary>
        /// Only the representation list is read; unresolved entries are dropped.
        /// </summary>
        internal override void parseFields(List<object> f) { mRepresentations = Database.GetList<IfcTopologyRepresentation>(f[2]); }
    }

    public class IfcTopologyRepresentation : BaseClassIfc
    {
        /// <summary>
        /// A new representation is a Reference with an empty type, which Str writes as $.
        /// </summary>
        internal string mIdentifier = "Reference", mType = "";
        internal List<BaseClassIfc> mItems = new List<BaseClassIfc>();

        public IfcTopologyRepresentation()
        {
        }

        internal IfcTopologyRepresentation(BaseClassIfc item, string type) : base(item.Database)
        {
            mType = type;
            mItems.Add(item);
        }

        protected internal override string BuildStringSTEP()
        {
            // The context comes from the database at write time: the project's mContext when
            // Context is an IfcProject, else $.
            IfcProject p = Database.Context as IfcProject;
            return Ref(p == null ? null : p.mContext) + "," + Str(mIdentifier) + "," + Str(mType) + "," + Refs(mItems);
        }

        /// <summary>
        /// Only the items are read; identifier and type keep their defaults.
        /// </summary>
        internal override void parseFields(List<object> f) { mItems = Database.GetList<BaseClassIfc>(f[3]); }
    }

    /// <summary>
    /// A product's body: a solid swept from a profile.
    /// </summary>
    public class IfcShapeRepresentation : IfcTopologyRepresentation
    {
        public IfcShapeRepresentation()
        {
        }

        internal IfcShapeRepresentation(IfcExtrudedAreaSolid body) : base(body, "SweptSolid")
        {
            // Identifier Body with type SweptSolid, in place of the base defaults.
            mIdentifier = "Body";
        }
    }

    /// <summary>
    /// A profile swept along the z axis of its position by the depth.
    /// </summary>
    public class IfcExtrudedAreaSolid : BaseClassIfc
    {
        internal IfcProfileDef mSweptArea;
        internal IfcAxis2Placement3D mPosition;
        internal IfcDirection mDirection;
        internal double mDepth;

        public IfcExtrudedAreaSolid()
        {
        }

        internal IfcExtrudedAreaSolid(IfcProfileDef profile, Plane position, double depth) : base(profile.Database)
        {
            mSweptArea = profile;
            // The solid is numbered before its position and direction, which are made here.
            mPosition = new IfcAxis2Placement3D(Database, position);
            // Extrusion always runs along the position's local z axis.
            mDirection = new IfcDirection(Database, Vector3d.ZAxis);
            mDepth = depth;
        }

        /// <summary>
        /// Profile, position, direction and depth, in that order.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Ref(mSweptArea) + "," + Ref(mPosition) + "," + Ref(mDirection) + "," + Real(mDepth); }
    }

    public class IfcVertexPoint : BaseClassIfc
    {
        internal IfcCartesianPoint mPoint;

        public IfcVertexPoint()
        {
        }

        public IfcVertexPoint(IfcCartesianPoint point) : base(point.Database)
        {
            mPoint = point;
        }

        /// <summary>
        /// A new point is made for each vertex, so vertices are never shared with other points
        /// here.
        /// </summary>
        public IfcVertexPoint(DatabaseIfc db, Point3d pt, List<int> stages) : this(new IfcCartesianPoint(db, pt))
        {
        }

        protected internal override string BuildStringSTEP() { return Ref(mPoint); }
        internal override void parseFields(List<object> f) { mPoint = Database.Get<IfcCartesianPoint>(f[0]); }
    }

    public class IfcEdge : BaseClassIfc
    {
        internal IfcVertexPoint mStart, mEnd;

        public IfcEdge()
        {
        }

        internal IfcEdge(IfcVertexPoint start, IfcVertexPoint end) : base(start.Database)
        {
            mStart = start;
            mEnd = end;
        }

        /// <summary>
        /// Start and end vertex references; a missing one is written as $.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Ref(mStart) + "," + Ref(mEnd); }

        internal override void parseFields(List<object> f)
        {
            mStart = Database.Get<IfcVertexPoint>(f[0]);
            mEnd = Database.Get<IfcVertexPoint>(f[1]);
        }
    }

    public class IfcPolyLoop : BaseClassIfc
    {
        internal List<IfcCartesianPoint> mPolygon = new List<IfcCartesianPoint>();

        public IfcPolyLoop()
        {
        }

        internal IfcPolyLoop(DatabaseIfc db, IEnumerable<IfcCartesianPoint> points) : base(db)
        {
            // Adds the caller's point objects themselves, so a point can be shared among loops.
            mPolygon.AddRange(points);
        }

        protected internal override string BuildStringSTEP() { return Refs(mPolygon); }
        internal override void parseFields(List<object> f) { mPolygon = Database.GetList<IfcCartesianPoint>(f[0]); }
    }

    public class IfcFaceOuterBound : BaseClassIfc
    {
        internal IfcPolyLoop mBound;

        public IfcFaceOuterBound()
        {
        }

        internal IfcFaceOuterBound(IfcPolyLoop loop) : base(loop.Database)
        {
            mBound = loop;
        }

        /// <summary>
        /// The orientation flag is always written as true.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Ref(mBound) + ",.T."; }
        internal override void parseFields(List<object> f) { mBound = Database.Get<IfcPolyLoop>(f[0]); }
    }

    public class IfcFace : BaseClassIfc
    {
        internal List<IfcFaceOuterBound> mBounds = new List<IfcFaceOuterBound>();

        public IfcFace()
        {
        }

        internal IfcFace(IfcPolyLoop loop) : base(loop.Database)
        {
            // Each face built here has exactly one outer bound.
            mBounds.Add(new IfcFaceOuterBound(loop));
        }

        /// <summary>
        /// Only the first bound's corners count; no bound or no loop gives an empty list.
        /// </summary>
        internal List<Point3d> Points { get { return mBounds.Count == 0 || mBounds[0].mBound == null ? new List<Point3d>() : mBounds[0].mBound.mPolygon.Select(p => p.mPoint).ToList(); } }

        /// <summary>
        /// The face as a planar (or four-corner) Brep, null when it has too few corners.
        /// </summary>
        public Brep GetBrep(IfcRepresentationItem.GeometryGenerateOptions options)
        {
            // Three corners give a triangle and four a four-corner surface; fewer than three give
            // null.
            List<Point3d> p = Points;
            if (p.Count == 3)
                return Brep.CreateFromCornerPoints(p[0], p[1], p[2], options.mTolerance);
            if (p.Count == 4)
                return Brep.CreateFromCornerPoints(p[0], p[1], p[2], p[3], options.mTolerance);
            if (p.Count < 3)
                return null;
            // The polyline is closed by repeating the first corner, so five corners give six
            // points. Null when the outline is not planar within the tolerance; otherwise the
            // first Brep.
            Brep[] b = Brep.CreatePlanarBreps(new PolylineCurve(p.Concat(new[] { p[0] })), options.mTolerance);
            return b == null ? null : b[0];
        }

        protected internal override string BuildStringSTEP() { return Refs(mBounds); }
        internal override void parseFields(List<object> f) { mBounds = Database.GetList<IfcFaceOuterBound>(f[0]); }
    }

    public class IfcConnectedFaceSet : BaseClassIfc
    {
        internal List<IfcFace> CfsFaces = new List<IfcFace>();

        public IfcConnectedFaceSet()
        {
        }

        internal IfcConnectedFaceSet(DatabaseIfc db) : base(db)
        {
        }

        public BoundingBox GetBoundingBox(bool accurate)
        {
            // Spans the corners of every face.
            return new BoundingBox(CfsFaces.SelectMany(f => f.Points));
        }

        /// <summary>
        /// Drops faces that have fewer than three distinct corners within the tolerance.
        /// </summary>
        internal void removeDegenerateFaces(IfcRepresentationItem.GeometryOptimizeOptions options, Geometry.NodeOctree octree)
        {
            // A corner counts only when it lies farther than the tolerance from every earlier
            // corner. Example: corners a, b, b' and c with b' within the tolerance of b count 3,
            // so the face stays; a triangle with two coincident corners counts 2 and is removed.
            CfsFaces.RemoveAll(f => f.Points.Where((p, i) => f.Points.Take(i).All(q => q.DistanceTo(p) > options.mTolerance)).Count() < 3);
        }

        protected internal override string BuildStringSTEP() { return Refs(CfsFaces); }
    }

    public abstract class IfcRepresentationItem : BaseClassIfc
    {
        public class GeometryOptimizeOptions
        {
            internal double mTolerance, mAngleTolerance;

            public GeometryOptimizeOptions(double lengthTol, double tolerance, double angleTolerance)
            {
                // Uses the larger of the two length tolerances.
                mTolerance = Math.Max(lengthTol, tolerance);
                mAngleTolerance = angleTolerance;
            }
        }

        public class GeometryGenerateOptions : GeometryOptimizeOptions
        {
            public bool Precise;

            public GeometryGenerateOptions(double lengthTol, double tolerance, double angleTolerance) : base(lengthTol, tolerance, angleTolerance)
            {
            }
        }

        public class ConvertCurveOptions
        {
            internal DatabaseIfc mDatabase;

            public ConvertCurveOptions(DatabaseIfc db)
            {
                mDatabase = db;
            }
        }
    }
}
