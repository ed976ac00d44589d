/*
 * Models an IFC structural analysis model as STEP entities. An analysis model groups point
 * connections and curve or surface members, and each member is linked to its end connections
 * through relationship entities. Load cases group actions, and each action applies a load object
 * to one of those items. Constructors do the wiring: building an item assigns it to the model and
 * gives it a topology representation, and building an action assigns it to its load case and
 * creates an activity relationship to the item. Each class writes its attributes in
 * BuildStringSTEP, switching fields on Ifc2x3. Some classes read fields back in parseFields, and
 * linked() then restores back-references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public enum IfcAnalysisModelTypeEnum
    {
        IN_PLANE_LOADING_2D,
        OUT_PLANE_LOADING_2D,
        LOADING_3D,
        USERDEFINED,
        NOTDEFINED
    }

    public enum IfcStructuralCurveActivityTypeEnum
    {
        CONST,
        LINEAR,
        POLYGONAL,
        EQUIDISTANT,
        SINUS,
        PARABOLA,
        DISCRETE,
        USERDEFINED,
        NOTDEFINED
    }

    /// <summary>
    /// A group of objects, filled through one assignment relationship.
    /// </summary>
    public class IfcGroup : IfcObjectDefinition
    {
        /// <summary>
        /// The single assignment relationship that holds this group's members. It is null until the
        /// first Assign, or until the relationship's linked() sets it after reading.
        /// </summary>
        internal IfcRelAssignsToGroup mIsGroupedBy;

        public IfcGroup()
        {
        }

        protected IfcGroup(DatabaseIfc db) : base(db)
        {
        }

        /// <summary>
        /// Takes its database from the first member, so the list must not be empty. Each member is
        /// assigned in list order through the one shared relationship.
        /// </summary>
        public IfcGroup(List<IfcStructuralMember> members) : base(members[0].Database)
        {
            foreach (IfcStructuralMember m in members)
                Assign(m);
        }

        /// <summary>
        /// Yields an empty sequence when nothing has been assigned, so callers such as a load
        /// group's Actions need no null check.
        /// </summary>
        internal IEnumerable<IfcObjectDefinition> Members { get { return mIsGroupedBy == null ? Enumerable.Empty<IfcObjectDefinition>() : mIsGroupedBy.RelatedObjects; } }

        /// <summary>
        /// Creates the relationship only on the first call; later calls append to the same
        /// RelatedObjects list. Adding the same item twice lists it twice.
        /// </summary>
        internal void Assign(IfcObjectDefinition item)
        {
            if (mIsGroupedBy == null)
                mIsGroupedBy = new IfcRelAssignsToGroup(this);
            mIsGroupedBy.RelatedObjects.Add(item);
        }

        /// <summary>
        /// Writes the root attributes followed by one unset attribute.
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + ",$"; }
    }

    public class IfcRelAssignsToGroup : IfcRoot
    {
        internal List<IfcObjectDefinition> RelatedObjects = new List<IfcObjectDefinition>();
        internal IfcGroup RelatingGroup;

        public IfcRelAssignsToGroup()
        {
        }

        internal IfcRelAssignsToGroup(IfcGroup group) : base(group.Database)
        {
            RelatingGroup = group;
        }

        /// <summary>
        /// Writes the related objects, an unset related-object type, then the group, in the same
        /// positions that parseFields reads (fields 4 and 6).
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + "," + Refs(RelatedObjects) + ",$," + Ref(RelatingGroup); }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            RelatedObjects = Database.GetList<IfcObjectDefinition>(f[4]);
            // Field 5, the related-object type, is skipped on reading.
            RelatingGroup = Database.Get<IfcGroup>(f[6]);
        }

        /// <summary>
        /// Runs after parsing so the group, which writes no reference to this relationship, can
        /// find it and report its Members from the file.
        /// </summary>
        internal override void linked()
        {
            if (RelatingGroup != null)
                RelatingGroup.mIsGroupedBy = this;
        }
    }

    public class IfcRelServicesBuildings : IfcRoot
    {
        internal IfcStructuralAnalysisModel mSystem;
        internal IfcBuilding mBuilding;

        public IfcRelServicesBuildings()
        {
        }

        internal IfcRelServicesBuildings(IfcStructuralAnalysisModel system, IfcBuilding building) : base(system.Database)
        {
            mSystem = system;
            mBuilding = building;
        }

        /// <summary>
        /// The building is written inside a set, because that attribute is an aggregate.
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + "," + Ref(mSystem) + ",(" + Ref(mBuilding) + ")"; }
    }

    /// <summary>
    /// The structural analysis model: its items (connections, members) grouped in it, and the
    /// load cases it is loaded by.
    /// </summary>
    public class IfcStructuralAnalysisModel : IfcGroup
    {
        public class ConvertFromIfcOptions
        {
        }

        /// <summary>
        /// A model that is read, or created without a type, keeps 3D loading.
        /// </summary>
        internal IfcAnalysisModelTypeEnum mType = IfcAnalysisModelTypeEnum.LOADING_3D;
        /// <summary>
        /// Filled by the IfcStructuralLoadCase constructor and written as the model's load-group
        /// set.
        /// </summary>
        internal List<IfcStructuralLoadGroup> LoadedBy = new List<IfcStructuralLoadGroup>();
        internal IfcObjectPlacement mSharedPlacement;

        public IfcStructuralAnalysisModel()
        {
        }

        /// <summary>
        /// Shares the building's placement and creates the relationship that links this model to
        /// the building. That relationship is not stored on the model.
        /// </summary>
        public IfcStructuralAnalysisModel(IfcBuilding building, string name, IfcAnalysisModelTypeEnum type) : base(building.Database)
        {
            Name = name;
            mType = type;
            mSharedPlacement = building.ObjectPlacement;
            new IfcRelServicesBuildings(this, building);
        }

        public void AddRelated(IfcObjectDefinition item)
        {
            Assign(item);
        }

        protected internal override string BuildStringSTEP()
        {
            // An empty LoadedBy list is written as $ rather than an empty set. For example, with
            // two load cases Refs writes both references in one set at this position. The
            // shared-placement attribute exists only after IFC2X3, so it is left out there.
            return RootString() + ",$," + Enum(mType) + ",$," + (LoadedBy.Count == 0 ? "$" : Refs(LoadedBy)) + ",$" + (Ifc2x3 ? "" : "," + Ref(mSharedPlacement));
        }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // Only the load groups at field 7 are read back; type and placement keep their
            // defaults.
            LoadedBy = Database.GetList<IfcStructuralLoadGroup>(f[7]);
        }
    }

    public class IfcTranslationalStiffnessSelect
    {
        internal bool mRigid;

        public IfcTranslationalStiffnessSelect(bool rigid)
        {
            mRigid = rigid;
        }

        /// <summary>
        /// Writes the boolean as a typed value.
        /// </summary>
        public override string ToString() { return "IFCBOOLEAN(" + ParserSTEP.BoolToString(mRigid) + ")"; }
    }

    public class IfcRotationalStiffnessSelect
    {
        internal bool mRigid;

        public IfcRotationalStiffnessSelect(bool rigid)
        {
            mRigid = rigid;
        }

        public override string ToString() { return "IFCBOOLEAN(" + ParserSTEP.BoolToString(mRigid) + ")"; }
    }

    public class IfcBoundaryNodeCondition : BaseClassIfc
    {
        public IfcBoundaryNodeCondition()
        {
        }

        public IfcBoundaryNodeCondition(DatabaseIfc db) : base(db)
        {
        }

        /// <summary>
        /// Each of the six stiffness selects is optional and is written as $ when null.
        /// </summary>
        public string Name { get; set; }
        public IfcTranslationalStiffnessSelect TranslationalStiffnessX { get; set; }
        public IfcTranslationalStiffnessSelect TranslationalStiffnessY { get; set; }
        public IfcTranslationalStiffnessSelect TranslationalStiffnessZ { get; set; }
        public IfcRotationalStiffnessSelect RotationalStiffnessX { get; set; }
        public IfcRotationalStiffnessSelect RotationalStiffnessY { get; set; }
        public IfcRotationalStiffnessSelect RotationalStiffnessZ { get; set; }

        // IFC2X3 gives a stiffness as a number only: a rigid direction is written as -1.
        private string S(object v) { return v == null ? "$" : Ifc2x3 ? "-1." : v.ToString(); }

        protected internal override string BuildStringSTEP()
        {
            return Str(Name) + "," + S(TranslationalStiffnessX) + "," + S(TranslationalStiffnessY) + "," + S(TranslationalStiffnessZ) + "," + S(RotationalStiffnessX) + "," + S(RotationalStiffnessY) + "," + S(RotationalStiffnessZ);
        }

        /// <summary>
        /// Treats a field as rigid when it is a typed value whose enum is T, or when Number gives a
        /// value below zero (the IFC2X3 marker written by S). Any other field, including $ or a
        /// positive stiffness, gives false.
        /// </summary>
        private static bool Rigid(object o)
        {
            StepTyped t = o as StepTyped;
            StepEnum e = t == null ? null : t.Value as StepEnum;
            return (e != null && e.Name == "T") || Number(o) < 0;
        }

        /// <summary>
        /// Only rigidity survives reading: every non-rigid direction becomes null, so writing the
        /// condition again gives $ there.
        /// </summary>
        internal override void parseFields(List<object> f)
        {
            Name = Text(f[0]);
            TranslationalStiffnessX = Rigid(f[1]) ? new IfcTranslationalStiffnessSelect(true) : null;
            TranslationalStiffnessY = Rigid(f[2]) ? new IfcTranslationalStiffnessSelect(true) : null;
            TranslationalStiffnessZ = Rigid(f[3]) ? new IfcTranslationalStiffnessSelect(true) : null;
            RotationalStiffnessX = Rigid(f[4]) ? new IfcRotationalStiffnessSelect(true) : null;
            RotationalStiffnessY = Rigid(f[5]) ? new IfcRotationalStiffnessSelect(true) : null;
            RotationalStiffnessZ = Rigid(f[6]) ? new IfcRotationalStiffnessSelect(true) : null;
        }
    }

    public abstract class IfcStructuralItem : IfcProduct
    {
        internal List<IfcStructuralAction> mAssignedActions = new List<IfcStructuralAction>();

        protected IfcStructuralItem()
        {
        }

        /// <summary>
        /// Wraps the topology in one topology representation of the given type, then adds the item
        /// to the model's group. An item built this way is therefore a member of that model.
        /// </summary>
        protected IfcStructuralItem(IfcStructuralAnalysisModel model, BaseClassIfc topology, string type) : base(model.Database)
        {
            Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(topology, type));
            model.Assign(this);
        }

        /// <summary>
        /// Returns the first representation item of type T. It returns null when there is no
        /// representation or no item of that type. Members use it to fetch a connection's vertex or
        /// a curve member's edge.
        /// </summary>
        internal T Topology<T>() where T : BaseClassIfc
        {
            return Representation == null ? null : Representation.Items.OfType<T>().FirstOrDefault();
        }
    }

    public class IfcStructuralPointConnection : IfcStructuralItem
    {
        public IfcStructuralPointConnection()
        {
        }

        public IfcStructuralPointConnection(IfcStructuralAnalysisModel model, IfcVertexPoint point) : base(model, point, "Vertex")
        {
        }

        public IfcStructuralPointConnection(IfcStructuralAnalysisModel model, IfcVertexPoint point, int id, List<int> stages) : this(model, point)
        {
        }

        public IfcBoundaryNodeCondition AppliedCondition { get; set; }

        /// <summary>
        /// The applied condition follows the product attributes; the trailing attribute is written
        /// only after IFC2X3.
        /// </summary>
        protected internal override string BuildStringSTEP() { return ProductString() + "," + Ref(AppliedCondition) + (Ifc2x3 ? "" : ",$"); }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // Field 7 is the position BuildStringSTEP writes the condition to.
            AppliedCondition = Database.Get<IfcBoundaryNodeCondition>(f[7]);
        }
    }

    public abstract class IfcStructuralMember : IfcStructuralItem
    {
        protected IfcStructuralMember()
        {
        }

        /// <summary>
        /// Creates one connecting relationship per connection, in the given order. The
        /// relationships live only in the database.
        /// </summary>
        protected IfcStructuralMember(IfcStructuralAnalysisModel model, BaseClassIfc topology, string type, IEnumerable<IfcStructuralPointConnection> connections) : base(model, topology, type)
        {
            foreach (IfcStructuralPointConnection c in connections)
                new IfcRelConnectsStructuralMember(this, c);
        }
    }

    public class IfcStructuralCurveMember : IfcStructuralMember
    {
        internal IfcDirection mAxis;

        public IfcStructuralCurveMember()
        {
        }

        /// <summary>
        /// The edge is built from the vertices the two connections hold, so both must have been
        /// created with a vertex point. The id becomes the Description and zAxis becomes the
        /// member's axis direction.
        /// </summary>
        internal IfcStructuralCurveMember(IfcStructuralAnalysisModel model, IfcStructuralPointConnection start, IfcStructuralPointConnection end, Vector3d zAxis, int id)
            : base(model, new IfcEdge(start.Topology<IfcVertexPoint>(), end.Topology<IfcVertexPoint>()), "Edge", new[] { start, end })
        {
            Description = id.ToString();
            mAxis = new IfcDirection(Database, zAxis);
        }

        /// <summary>
        /// Every curve member is written as a rigid joined member, and the axis reference is added
        /// only after IFC2X3.
        /// </summary>
        protected internal override string BuildStringSTEP() { return ProductString() + ",.RIGID_JOINED_MEMBER." + (Ifc2x3 ? "" : "," + Ref(mAxis)); }
    }

    public class IfcStructuralSurfaceMember : IfcStructuralMember
    {
        /// <summary>
        /// The faces of one storey, by 2D property, that become its slabs.
        /// </summary>
        public class StoreyFaces
        {
            internal IfcSpatialElement mStorey;
            internal Dictionary<int, IfcConnectedFaceSet> mFaces = new Dictionary<int, IfcConnectedFaceSet>();

            public StoreyFaces(IfcBuildingStorey storey)
            {
                mStorey = storey;
            }
        }

        /// <summary>
        /// Stays NaN until the constructor sets it.
        /// </summary>
        internal double mThickness = double.NaN;

        public IfcStructuralSurfaceMember()
        {
        }

        /// <summary>
        /// The poly loop takes each corner's vertex point in list order. Corners must therefore be
        /// ordered around the face, and each must hold a vertex topology.
        /// </summary>
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel model, List<IfcStructuralPointConnection> corners, double thickness, int id)
            : base(model, new IfcFace(new IfcPolyLoop(model.Database, corners.Select(c => c.Topology<IfcVertexPoint>().mPoint))), "Face", corners)
        {
            Description = id.ToString();
            mThickness = thickness;
        }

        /// <summary>
        /// Every surface member is written as a shell, with its thickness as the last attribute.
        /// </summary>
        protected internal override string BuildStringSTEP() { return ProductString() + ",.SHELL.," + Real(mThickness); }
    }

    public class IfcRelConnectsStructuralMember : IfcRoot
    {
        internal IfcStructuralMember mMember;
        internal IfcStructuralPointConnection mConnection;

        public IfcRelConnectsStructuralMember()
        {
        }

        internal IfcRelConnectsStructuralMember(IfcStructuralMember member, IfcStructuralPointConnection connection) : base(member.Database)
        {
            mMember = member;
            mConnection = connection;
        }

        /// <summary>
        /// Writes the member and the connection, followed by four unset attributes.
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + "," + Ref(mMember) + "," + Ref(mConnection) + ",$,$,$,$"; }
    }

    /// <summary>
    /// A group of loads; in IFC2X3 a load case is one of these of the type LOAD_CASE.
    /// </summary>
    public class IfcStructuralLoadGroup : IfcGroup
    {
        /// <summary>
        /// Empty unless the group is a load case; parseFields sets it from the enum name in field
        /// 5, or to empty when that field is not an enum.
        /// </summary>
        internal string mPredefinedType = "";

        public IfcStructuralLoadGroup()
        {
        }

        protected IfcStructuralLoadGroup(DatabaseIfc db) : base(db)
        {
        }

        public IfcActionTypeEnum ActionType { get; set; }
        public IfcActionSourceTypeEnum ActionSource { get; set; }
        /// <summary>
        /// Filters the group's members down to actions, so any other object assigned to the group
        /// is skipped.
        /// </summary>
        internal IEnumerable<IfcStructuralAction> Actions { get { return Members.OfType<IfcStructuralAction>(); } }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            mPredefinedType = f[5] is StepEnum ? ((StepEnum)f[5]).Name : "";
            // Absent or unreadable enum values fall back to NOTDEFINED.
            ActionType = EnumValue(f[6], IfcActionTypeEnum.NOTDEFINED);
            ActionSource = EnumValue(f[7], IfcActionSourceTypeEnum.NOTDEFINED);
        }
    }

    /// <summary>
    /// A load case of the analysis model, grouping its actions.
    /// </summary>
    public class IfcStructuralLoadCase : IfcStructuralLoadGroup
    {
        public IfcStructuralLoadCase()
        {
        }

        public IfcStructuralLoadCase(IfcStructuralAnalysisModel model, string name) : base(model.Database)
        {
            Name = name;
            // Registers the case in the model's LoadedBy, which is what makes the model write it.
            mPredefinedType = "LOAD_CASE";
            model.LoadedBy.Add(this);
        }

        /// <summary>
        /// IFC2X3 has no load-case entity, so the case is written under the load group name. The
        /// LOAD_CASE predefined type in its string marks it as a case.
        /// </summary>
        internal override string StepClassName { get { return Ifc2x3 ? "IFCSTRUCTURALLOADGROUP" : base.StepClassName; } }

        public void AddStructuralPointLoad(string name, List<IfcStructuralPointConnection> points, IfcStructuralLoadSingleForce load, bool global, List<int> stages)
        {
            // Null entries are skipped. Each remaining connection gets its own point action, and
            // all of them share the same load object and name.
            foreach (IfcStructuralPointConnection p in points.Where(x => x != null))
                new IfcStructuralPointAction(this, p, load, global) { Name = name };
        }

        public void AddStructuralCurveMemberLoad(string name, List<IfcStructuralCurveMember> members, IfcStructuralLoad load, bool global, bool projected, List<int> stages)
        {
            // Defaults the distribution to CONST.
            AddStructuralCurveMemberLoad(name, members, load, global, projected, IfcStructuralCurveActivityTypeEnum.CONST, stages);
        }

        public void AddStructuralCurveMemberLoad(string name, List<IfcStructuralCurveMember> members, IfcStructuralLoad load, bool global, bool projected, IfcStructuralCurveActivityTypeEnum type, List<int> stages)
        {
            // Null members are skipped, and one curve action is made per member. When the load is
            // a configuration, the IFC2X3 handling happens in the action's constructor.
            foreach (IfcStructuralCurveMember m in members.Where(x => x != null))
                new IfcStructuralCurveAction(this, m, load, global, projected, type) { Name = name };
        }

        /// <summary>
        /// A planar load on each surface member.
        /// </summary>
        public void AddStructuralSurfaceMemberLoad(string name, List<IfcStructuralSurfaceMember> members, IfcStructuralLoad load, bool global, bool projected, List<int> stages)
        {
            // Null members are skipped, and each remaining member gets its own planar action
            // sharing the load.
            foreach (IfcStructuralSurfaceMember m in members.Where(x => x != null))
                new IfcStructuralPlanarAction(this, m, load, global, projected) { Name = name };
        }

        protected internal override string BuildStringSTEP()
        {
            // Writes LOAD_CASE literally, whatever mPredefinedType holds. After IFC2X3 one more
            // unset attribute is appended.
            return RootString() + ",$,.LOAD_CASE.," + Enum(ActionType) + "," + Enum(ActionSource) + ",$,$" + (Ifc2x3 ? "" : ",$");
        }
    }

    public abstract class IfcStructuralLoad : BaseClassIfc
    {
        protected IfcStructuralLoad()
        {
        }

        protected IfcStructuralLoad(DatabaseIfc db) : base(db)
        {
        }

        public string Name { get; set; }
    }

    public class IfcStructuralLoadSingleForce : IfcStructuralLoad
    {
        public IfcStructuralLoadSingleForce()
        {
        }

        public IfcStructuralLoadSingleForce(DatabaseIfc db) : base(db)
        {
        }

        public Vector3d Force { get; set; }
        public Vector3d Moment { get; set; }
        /// <summary>
        /// Vector3d is a struct, so setting X replaces the whole Force with the old Y and Z kept.
        /// </summary>
        public double ForceX { get { return Force.X; } set { Force = new Vector3d(value, Force.Y, Force.Z); } }

        protected internal override string BuildStringSTEP()
        {
            // Writes the force and then the moment, each in X, Y, Z order; parseFields reads them
            // back in that same order.
            return Str(Name) + "," + Real(Force.X) + "," + Real(Force.Y) + "," + Real(Force.Z) + "," + Real(Moment.X) + "," + Real(Moment.Y) + "," + Real(Moment.Z);
        }

        internal override void parseFields(List<object> f)
        {
            Name = Text(f[0]);
            Force = new Vector3d(Value(f[1]), Value(f[2]), Value(f[3]));
            Moment = new Vector3d(Value(f[4]), Value(f[5]), Value(f[6]));
        }

        /// <summary>
        /// When Number gives NaN for a field, the component becomes 0.
        /// </summary>
        internal static double Value(object o)
        {
            double d = Number(o);
            return double.IsNaN(d) ? 0 : d;
        }
    }

    public class IfcStructuralLoadLinearForce : IfcStructuralLoad
    {
        public IfcStructuralLoadLinearForce()
        {
        }

        public IfcStructuralLoadLinearForce(DatabaseIfc db) : base(db)
        {
        }

        public Vector3d LinearForce { get; set; }
        public Vector3d LinearMoment { get; set; }

        protected internal override string BuildStringSTEP()
        {
            return Str(Name) + "," + Real(LinearForce.X) + "," + Real(LinearForce.Y) + "," + Real(LinearForce.Z) + "," + Real(LinearMoment.X) + "," + Real(LinearMoment.Y) + "," + Real(LinearMoment.Z);
        }

        internal override void parseFields(List<object> f)
        {
            Name = Text(f[0]);
            // Reads the components through the single-force helper, so NaN components become 0
            // here too.
            LinearForce = new Vector3d(IfcStructuralLoadSingleForce.Value(f[1]), IfcStructuralLoadSingleForce.Value(f[2]), IfcStructuralLoadSingleForce.Value(f[3]));
            LinearMoment = new Vector3d(IfcStructuralLoadSingleForce.Value(f[4]), IfcStructuralLoadSingleForce.Value(f[5]), IfcStructuralLoadSingleForce.Value(f[6]));
        }
    }

    public class IfcStructuralLoadPlanarForce : IfcStructuralLoad
    {
        public IfcStructuralLoadPlanarForce()
        {
        }

        public IfcStructuralLoadPlanarForce(DatabaseIfc db) : base(db)
        {
        }

        public Vector3d PlanarForce { get; set; }

        /// <summary>
        /// Only the three force components are written.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Str(Name) + "," + Real(PlanarForce.X) + "," + Real(PlanarForce.Y) + "," + Real(PlanarForce.Z); }
    }

    public class IfcStructuralLoadTemperature : IfcStructuralLoad
    {
        internal double mDeltaT, mDeltaTY, mDeltaTZ;

        public IfcStructuralLoadTemperature()
        {
        }

        public IfcStructuralLoadTemperature(DatabaseIfc db, double deltaT, double deltaTY, double deltaTZ) : base(db)
        {
            mDeltaT = deltaT;
            mDeltaTY = deltaTY;
            mDeltaTZ = deltaTZ;
        }

        /// <summary>
        /// The three temperature differences are written in constructor order.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Str(Name) + "," + Real(mDeltaT) + "," + Real(mDeltaTY) + "," + Real(mDeltaTZ); }
    }

    /// <summary>
    /// A load at a distance along its member.
    /// </summary>
    public class IfcStructuralLoadConfiguration : IfcStructuralLoad
    {
        internal IfcStructuralLoadSingleForce mLoad;
        internal double mDistance;

        public IfcStructuralLoadConfiguration()
        {
        }

        public IfcStructuralLoadConfiguration(IfcStructuralLoadSingleForce load, double distance) : base(load.Database)
        {
            mLoad = load;
            mDistance = distance;
        }

        // IFC2X3 has no load configuration: its action carries the force itself.
        internal override string StepClassName { get { return Ifc2x3 ? null : base.StepClassName; } }

        /// <summary>
        /// Writes the single force inside a set and the distance inside a nested list, giving one
        /// location for the one load.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Str(Name) + ",(" + Ref(mLoad) + "),((" + Real(mDistance) + "))"; }
    }

    /// <summary>
    /// A load of a load case acting on one structural item.
    /// </summary>
    public abstract class IfcStructuralAction : IfcProduct
    {
        internal IfcStructuralLoad mLoad;
        /// <summary>
        /// Global coordinates are used unless the constructor or parseFields says otherwise.
        /// </summary>
        internal bool mGlobal = true;
        internal IfcStructuralItem mItem;

        protected IfcStructuralAction()
        {
        }

        /// <summary>
        /// Assigns the action to the load case group and creates the activity relationship from the
        /// item. Both happen here, so an action built this way is always linked to both.
        /// </summary>
        protected IfcStructuralAction(IfcStructuralLoadCase loadCase, IfcStructuralItem item, IfcStructuralLoad load, bool global) : base(loadCase.Database)
        {
            mLoad = load;
            mGlobal = global;
            mItem = item;
            loadCase.Assign(this);
            new IfcRelConnectsStructuralActivity(item, this);
        }

        protected string ActionString()
        {
            IfcStructuralLoadConfiguration conf = mLoad as IfcStructuralLoadConfiguration;
            // Under IFC2X3 a configuration is replaced by its inner single force, since the
            // configuration itself is not written there. Next come the coordinate system and a
            // false flag, and in IFC2X3 one extra unset attribute.
            return ProductString() + "," + Ref(Ifc2x3 && conf != null ? conf.mLoad : mLoad) + "," + (mGlobal ? ".GLOBAL_COORDS." : ".LOCAL_COORDS.") + ",.F." + (Ifc2x3 ? ",$" : "");
        }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            mLoad = Database.Get<IfcStructuralLoad>(f[7]);
            // Any value other than LOCAL_COORDS, including $, reads as global.
            mGlobal = !(f[8] is StepEnum) || ((StepEnum)f[8]).Name != "LOCAL_COORDS";
        }
    }

    public class IfcStructuralPointAction : IfcStructuralAction
    {
        public IfcStructuralPointAction()
        {
        }

        internal IfcStructuralPointAction(IfcStructuralLoadCase loadCase, IfcStructuralPointConnection point, IfcStructuralLoad load, bool global) : base(loadCase, point, load, global)
        {
        }

        protected internal override string BuildStringSTEP() { return ActionString(); }
    }

    public class IfcStructuralCurveAction : IfcStructuralAction
    {
        internal bool mProjected;
        internal IfcStructuralCurveActivityTypeEnum mType;

        public IfcStructuralCurveAction()
        {
        }

        public IfcStructuralCurveAction(IfcStructuralLoadCase loadCase, IfcStructuralCurveMember member, IfcStructuralLoad load, bool global, bool projected, IfcStructuralCurveActivityTypeEnum type)
            : base(loadCase, member, load, global)
        {
            mProjected = projected;
            mType = type;
            // In IFC2X3 a load at a distance along the member is a point action at that point.
            IfcStructuralLoadConfiguration conf = load as IfcStructuralLoadConfiguration;
            IfcEdge edge = member.Topology<IfcEdge>();
            // Runs only for IFC2X3, a configuration load, and a member that has an edge topology.
            if (Ifc2x3 && conf != null && edge != null)
            {
                Point3d a = edge.mStart.mPoint.Location, b = edge.mEnd.mPoint.Location;
                // Moves from a toward b by the configured distance over the edge length. For
                // example, a = (0,0,0), b = (10,0,0) and distance 2.5 give (2.5,0,0). A
                // zero-length edge puts the point at a, and a distance beyond the length lands
                // past b.
                Point3d at = a + (b - a) * (a.DistanceTo(b) > 0 ? conf.mDistance / a.DistanceTo(b) : 0);
                // Gives the action its own vertex representation at that point.
                Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(new IfcVertexPoint(new IfcCartesianPoint(Database, at)), "Vertex"));
            }
        }

        internal override string StepClassName
        {
            // Under IFC2X3 the same object is written as a point action when it carries a
            // configuration, and as a linear action otherwise.
            get { return !Ifc2x3 ? base.StepClassName : mLoad is IfcStructuralLoadConfiguration ? "IFCSTRUCTURALPOINTACTION" : "IFCSTRUCTURALLINEARACTION"; }
        }

        protected internal override string BuildStringSTEP()
        {
            string projected = mProjected ? ".PROJECTED_LENGTH." : ".TRUE_LENGTH.";
            if (Ifc2x3)
                return ActionString() + (mLoad is IfcStructuralLoadConfiguration ? "" : "," + projected);
            // After IFC2X3 the projection is followed by the distribution type.
            return ActionString() + "," + projected + "," + Enum(mType);
        }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // Reads fields 10 and 11. Any other value reads as true length, and the type falls
            // back to CONST.
            mProjected = f[10] is StepEnum && ((StepEnum)f[10]).Name == "PROJECTED_LENGTH";
            mType = EnumValue(f[11], IfcStructuralCurveActivityTypeEnum.CONST);
        }
    }

    /// <summary>
    /// IFC2X3's constant load along a curve member.
    /// </summary>
    public class IfcStructuralLinearAction : IfcStructuralCurveAction
    {
        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // In IFC2X3 the extra attribute at field 10 shifts the projection to field 11. The
            // type is fixed to CONST.
            mProjected = f[11] is StepEnum && ((StepEnum)f[11]).Name == "PROJECTED_LENGTH";
            mType = IfcStructuralCurveActivityTypeEnum.CONST;
        }
    }

    public class IfcStructuralPlanarAction : IfcStructuralAction
    {
        internal bool mProjected;

        public IfcStructuralPlanarAction()
        {
        }

        internal IfcStructuralPlanarAction(IfcStructuralLoadCase loadCase, IfcStructuralSurfaceMember member, IfcStructuralLoad load, bool global, bool projected) : base(loadCase, member, load, global)
        {
            mProjected = projected;
        }

        /// <summary>
        /// After IFC2X3, CONST is always written as the distribution type.
        /// </summary>
        protected internal override string BuildStringSTEP() { return ActionString() + "," + (mProjected ? ".PROJECTED_LENGTH." : ".TRUE_LENGTH.") + (Ifc2x3 ? "" : ",.CONST."); }
    }

    public class IfcRelConnectsStructuralActivity : IfcRoot
    {
        internal IfcStructuralItem mElement;
        internal IfcStructuralAction mActivity;

        public IfcRelConnectsStructuralActivity()
        {
        }

        internal IfcRelConnectsStructuralActivity(IfcStructuralItem element, IfcStructuralAction activity) : base(element.Database)
        {
            mElement = element;
            mActivity = activity;
        }

        protected internal override string BuildStringSTEP() { return RootString() + "," + Ref(mElement) + "," + Ref(mActivity); }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // Fields 4 and 5 hold the item and the action, in the order BuildStringSTEP writes
            // them.
            mElement = Database.Get<IfcStructuralItem>(f[4]);
            mActivity = Database.Get<IfcStructuralAction>(f[5]);
        }

        /// <summary>
        /// Restores the action's item after reading, since the action writes no reference to its
        /// item.
        /// </summary>
        internal override void linked()
        {
            if (mActivity != null)
                mActivity.mItem = mElement;
        }
    }
}
