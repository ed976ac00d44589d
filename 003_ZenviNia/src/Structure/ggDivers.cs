/*
 * Holds the data objects of a structural model and moves them between comma-separated text, Rhino
 * geometry and IFC. Vehicles, axles and moving-load records describe loads that travel along a
 * path. Tie connections and uplift conditions are read from keyword-led field lists. Constraints
 * and elastic links write themselves back as comma-separated lines. Lines and nodes redraw
 * themselves as Rhino curves and points: a line finds its end nodes through the model database,
 * and a node moves its own Rhino point whenever its location changes, so the nodes must exist
 * before a line's curve can be built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

using ZenviNia;
using ZenviNia.Ifc;
using ZenviNia.Structure;
namespace ZenviNia.Structure
{
    public class UserVehicle : StructObj
    {
        /// <summary>
        /// Width of the vehicle, kept beside the axle list that carries its loads.
        /// </summary>
        internal double mWidth;
        internal List<VehicleAxle> mAxles = new List<VehicleAxle>();

        public UserVehicle() { }
        /// <summary>
        /// The axles are added to this object's own list, so later changes to the caller's list do
        /// not reach it, though the axle objects themselves are shared. A null axle list makes
        /// AddRange throw.
        /// </summary>
        internal UserVehicle(int id, string name, double width, List<VehicleAxle> axles) : base(id, name)
        {
            mWidth = width;
            mAxles.AddRange(axles);
        }
    }
    public class VehicleAxle
    {
        /// <summary>
        /// Forces and moments start Unset, so an axle built with the four-number constructor keeps
        /// Unset moments.
        /// </summary>
        public Vector3d LeftForce = Vector3d.Unset, RightForce = Vector3d.Unset, LeftMoment = Vector3d.Unset, RightMoment = Vector3d.Unset;
        public double Location = 0, Offset = 0;
        public VehicleAxle() { }
        public VehicleAxle(double location, double offset, Vector3d leftForce, Vector3d rightForce, Vector3d leftMoment, Vector3d rightMoment)
        {
            Location = location;
            Offset = offset;
            LeftForce = leftForce;
            RightForce = rightForce;
            LeftMoment = leftMoment;
            RightMoment = rightMoment;
        }
        /// <summary>
        /// Each wheel load is stored as a pure Z component, so 60 on the left becomes the vector
        /// (0, 0, 60).
        /// </summary>
        public VehicleAxle(double location, double offset, double left, double right)
        {
            Location = location;
            Offset = offset;
            LeftForce = new Vector3d(0, 0, left);
            RightForce = new Vector3d(0, 0, right);
        }
        /// <summary>
        /// Writes only location, offset and the Z parts of the two forces, giving the shape
        /// {location,offset,leftZ,rightZ}. X and Y force parts and both moments are not included.
        /// </summary>
        public override string ToString() { return "{" + Location.ToString(ggBasic.ni) + "," + Offset.ToString(ggBasic.ni) + "," + LeftForce.Z.ToString(ggBasic.ni) + "," + RightForce.Z.ToString(ggBasic.ni)+ "}"; }
    
    }
    public class MovingLoadBridge : StructObj
    {

        internal int mVehicleID;
        internal string mDirection = "";
        /// <summary>
        /// Path 1 and both scale factors of 1 are the values a record has until a constructor sets
        /// them.
        /// </summary>
        internal int mPathID = 1;
        internal double mStart, mEnd, mScaleV = 1, mScaleF = 1;
        public MovingLoadBridge() { }
        internal MovingLoadBridge(int id, string name) : base(id, name) { }
        /// <summary>
        /// Only the vehicle's ID is kept, so a null vehicle throws before the other constructor
        /// runs.
        /// </summary>
        internal MovingLoadBridge(int id, string name, int pathID, PathVehicle v, string direction, double start, double end, double scaleV, double scaleF) : this(id, name, pathID, v.ID, direction, start, end, scaleV, scaleF){ }
        internal MovingLoadBridge(int id, string name, int pathID, int vehicleID, string direction, double start, double end, double scaleV, double scaleF) : base(id, name) { mPathID = pathID; mVehicleID = vehicleID; mDirection = direction; mStart = start; mEnd = end; mScaleV = scaleV; mScaleF = scaleF; }
    }
}

internal class TiedTieConnection : StructObj
{
    internal enum TiedIntefaceType { NODE, ELEMENT }
    internal TiedIntefaceType mInterfaceType;
    internal string mChild, mParent;
    internal int mSideChild;
    /// <summary>
    /// A tolerance of 0.01 applies only to objects made with the parameterless constructor; the
    /// parser always supplies its own.
    /// </summary>
    internal double mTolerance = 0.01;

    public TiedTieConnection()
    {
    }

    internal TiedTieConnection(TiedIntefaceType type, string parent, string child, double tol, int sideChild)
    {
        mInterfaceType = type;
        mParent = parent;
        mChild = child;
        mTolerance = tol;
        mSideChild = sideChild;
    }

    /// <summary>
    /// Splits the text with getFields and hands the fields to parse.
    /// </summary>
    internal static TiedTieConnection Parse(string str)
    {
        return parse(getFields(str));
    }
    internal static TiedTieConnection parse( List<string> fields)
    {
        if (fields == null)
            return null;
        // A record is taken only when its keyword matches TIEC, compared without regard to case;
        // any other keyword gives null.
        if (string.Compare(FieldParser.Keyword(fields[0]), "TIEC", true) == 0)
        {
            // Field 1 names the interface type and Enum.Parse, called without its ignore-case
            // flag, matches it with case, so "NODE" works and "node" throws. Fields 2 to 5 are
            // parent, child, tolerance and child side; bad numbers throw instead of returning
            // null.
            return new TiedTieConnection((TiedIntefaceType)Enum.Parse(typeof(TiedIntefaceType), fields[1]), fields[2], fields[3], double.Parse(fields[4], ggBasic.ni), int.Parse(fields[5]));
        }
        return null;
    }
}
namespace ZenviNia.Structure
{
    public class StructConstraint : StructObj
    {
        /// <summary>
        /// -1 marks a master or slave node that has not been set.
        /// </summary>
        internal int mMasterID = -1, mSlaveID = -1;
        internal string mType = "MPC";
        internal double mAngle = 0;
        internal bool mShear = true;
        /// <summary>
        /// A ratio of 0.5 is set both here and again by each constructor.
        /// </summary>
        internal double mRatioY = 0.5, mRatioZ = 0.5;
        internal string mUpliftType = "";
        public StructConstraint() { }
        /// <summary>
        /// mType and the uplift type are set once more after the field initialisers, so this
        /// constructor starts with type "Undefined" rather than "MPC".
        /// </summary>
        protected StructConstraint(string name) : base(0, name)
        {
            mType = "Undefined";
            mRatioY = 0.5;
            mRatioZ = 0.5;
            mUpliftType = "";
        }
        /// <summary>
        /// mType is first set to "Undefined" and then replaced by the type argument, so the
        /// argument always wins.
        /// </summary>
        internal StructConstraint(int mn, int sn, string type, string upliftType)
        {
            mType = "Undefined";
            mRatioY = 0.5;
            mRatioZ = 0.5;
            mUpliftType = "";
            mMasterID = mn;
            mSlaveID = sn;
            mType = type;
            mUpliftType = upliftType;
        }
        /// <summary>
        /// Opens every link line with id, master, slave, type and angle, each followed by a comma,
        /// so subclasses append their own values directly.
        /// </summary>
        protected string stringPrefix()
        {
            return ID.ToString() + "," + mMasterID.ToString() + "," + mSlaveID.ToString() + "," + mType + "," + mAngle.ToString(ggBasic.niDOT) + ",";
        }
        protected string stringSuffix()
        {
            // Ends the line with YES or NO for shear, the two ratios and the uplift type, and
            // leaves a trailing comma. With the defaults and no uplift type the suffix is YES,
            // then both ratios, then two commas.
            return (mShear ? "YES," : "NO,") + mRatioY.ToString(ggBasic.niDOT) + "," + mRatioZ.ToString(ggBasic.niDOT) + "," + mUpliftType + ",";
        }
    }

    public class ElasticLinkGeneral : StructConstraint
    {
        /// <summary>
        /// The default fixes the three translations and frees the three rotations.
        /// </summary>
        internal StructNodeRestraint mRestraint = new StructNodeRestraint(true, true, true, false, false, false);
        internal StructNodeSupport mSupport = new StructNodeSupport();
        /// <summary>
        /// The link type written out is always "General_Link".
        /// </summary>
        internal ElasticLinkGeneral(int masterID, int slaveID, bool axialOnly, string upliftType) : base(masterID, slaveID, "General_Link", upliftType) { }
        public override string ToString()
        {
            // The six FIXED/FREE words and the six stiffness values each end in a comma.
            return stringPrefix() + (mRestraint.X ? "FIXED," : "FREE,") + (mRestraint.Y ? "FIXED," : "FREE,") + (mRestraint.Z ? "FIXED," : "FREE,") + (mRestraint.XX ? "FIXED," : "FREE,") + (mRestraint.YY ? "FIXED," : "FREE,") + (mRestraint.ZZ ? "FIXED," : "FREE,") + mSupport.X.ToString(ggBasic.niDOT) + "," + mSupport.Y.ToString(ggBasic.niDOT) + "," + mSupport.Z.ToString(ggBasic.niDOT) + "," + mSupport.XX.ToString(ggBasic.niDOT) + "," + mSupport.YY.ToString(ggBasic.niDOT) + "," + mSupport.ZZ.ToString(ggBasic.niDOT) + "," + stringSuffix();
        }
    }

    public class ElasticLinkAxial : StructConstraint
    {
        internal double mStiffness;
        /// <summary>
        /// tensionOnly only chooses the type word: true gives "Tension_Only_Link", false gives
        /// "Axial_Link".
        /// </summary>
        internal ElasticLinkAxial(int masterID, int slaveID, bool tensionOnly, double stiffness, string upliftType) : base(masterID, slaveID, tensionOnly ? "Tension_Only_Link" : "Axial_Link", upliftType) { mStiffness = stiffness; }

        public override string ToString()
        {
            // The stiffness is the only value between prefix and suffix. ID 3 joining nodes 10 and
            // 11 with stiffness 5000 and angle 0 starts "3,10,11,Axial_Link,0,5000," before the
            // suffix.
            return stringPrefix() + mStiffness.ToString(ggBasic.niDOT) + "," + stringSuffix();
        }

    }
}
internal class UpliftCondition : StructObj
{
    /// <summary>
    /// mID is set by this class's constructor and is kept apart from the base-class id.
    /// </summary>
    internal int mID, mNode, mMaterial;
    internal bool mX, mY, mZ, mXX, mYY, mZZ;

    public UpliftCondition()
    {
    }
    internal UpliftCondition(int id, bool x, bool y, bool z, bool xx, bool yy, bool zz, int node, int material)
    {
        mID = id;
        mX = x;
        mY = y;
        mZ = z;
        mXX = xx;
        mYY = yy;
        mZZ = zz;
        mNode = node;
        mMaterial = material;
    }

    internal static UpliftCondition Parse(string str)
    {
        return parse(getFields(str));
    }
    internal static UpliftCondition parse(List<string> fields)
    {
        if (fields == null)
            return null;
        // Anything but an UPLD keyword, compared without case, gives null.
        if (string.Compare(FieldParser.Keyword(fields[0]), "UPLD", true) != 0)
            return null;
        int material = 0;
        // Two layouts are accepted. With exactly 11 fields the name comes first and the material
        // sits in field 10. Any other count uses the shorter layout.
        if (fields.Count == 11)
        {
            // An empty field or NOMATERIAL leaves material 0, and so does text that TryParse
            // cannot read.
            if (!string.IsNullOrEmpty(fields[10]) && string.Compare(fields[10], "NOMATERIAL", true) != 0)
                int.TryParse(fields[10], out material);
            bool x = false, y = false, z = false, xx = false, yy = false, zz = false;
            // A flag is set only by the integer 1; any other integer leaves it false, and a field
            // that is not an integer makes int.Parse throw.
            if (int.Parse(fields[3]) == 1)
                x = true;
            if (int.Parse(fields[4]) == 1)
                y = true;
            if (int.Parse(fields[5]) == 1)
                z = true;
            if (int.Parse(fields[6]) == 1)
                xx = true;
            if (int.Parse(fields[7]) == 1)
                yy = true;
            if (int.Parse(fields[8]) == 1)
                zz = true;
            // In the 11-field layout the id is taken from fields[2] and the name from fields[1].
            // The flags and the node sit one field later than in the shorter layout.
            return new UpliftCondition(int.Parse(fields[2]), x, y, z, xx, yy, zz, int.Parse(fields[9]), material) { Name = fields[1] };
        }
        // The material field is optional in the shorter layout and is read only when a tenth field
        // exists.
        if (fields.Count > 9 && !string.IsNullOrEmpty(fields[9]) && string.Compare(fields[9], "NOMATERIAL", true) != 0)
            int.TryParse(fields[9], out material);
        bool px = false, py = false, pz = false, pxx = false, pyy = false, pzz = false;
        if (int.Parse(fields[2]) == 1)
            px = true;
        if (int.Parse(fields[3]) == 1)
            py = true;
        if (int.Parse(fields[4]) == 1)
            pz = true;
        if (int.Parse(fields[5]) == 1)
            pxx = true;
        if (int.Parse(fields[6]) == 1)
            pyy = true;
        if (int.Parse(fields[7]) == 1)
            pzz = true;
        // For "UPLD,5,1,1,1,0,0,0,12" this gives id 5, the three translations set, the rotations
        // clear, node 12 and material 0. No name is set on this path.
        return new UpliftCondition(int.Parse(fields[1]), px, py, pz, pxx, pyy, pzz, int.Parse(fields[8]), material);
    }
}
namespace ZenviNia.Structure
{
    public class StructLine : StructMergeableGeometry, IStructLine
    {
        /// <summary>
        /// Returns a new curve each time, built in model space by referenceCurve and then moved
        /// into CAD space, so callers can change it without touching the line.
        /// </summary>
        public Curve CentLine
        {
            get
            {
                Curve rc = referenceCurve();
                if (rc == null)
                    return null;
                rc.Transform(GGRhino.GGRhino.mXformToCAD);
                return rc;
            }
        }

        internal LINETYPE mLineType = LINETYPE.LINE;
        /// <summary>
        /// The first two entries are the end nodes and an optional third is the arc's third point;
        /// an entry of 0 or less means the stored point is used instead.
        /// </summary>
        internal int[] mNodeIDs;
        internal double mRadius;
        internal int mOption;
        internal Vector3d mVectorStart, mVectorEnd;
        internal Elements.LineAttributes mAttributes = new Elements.LineAttributes();
        internal Vector3d mOrientation = Vector3d.Unset;
        internal double mRotation;
        internal Vector3d mNormal = Vector3d.Unset;
        internal Point3d mCentre = Point3d.Unset;
        internal Vector3d[] mEndVectors = new Vector3d[2];
        internal string[] mEndLabels = new string[2];
        internal Point3d mStart = Point3d.Unset, mEnd = Point3d.Unset, mThirdPoint = Point3d.Unset;
        public StructLine(int id) : base(id) { }
        public StructLine(IStructLine line) : base((IStructObj)(StructObj)line) { }
        public StructLine()
        {
        }
        internal StructLine(int id, string name) : base(id){ Name = name; }
        /// <summary>
        /// Returns null for every input, so lines are not built from text here.
        /// </summary>
        internal static StructLine Parse(string strDef){
            return null;
        }
        /// <summary>
        /// Copies geometry and settings into a new node-ID array and a new end-vector array. The
        /// source must have node IDs, since AddRange throws on null. mAttributes and mEndLabels
        /// keep this object's own fresh defaults.
        /// </summary>
        internal StructLine(StructLine line)
        {
            mLineType = line.mLineType;
            List<int> pts = new List<int>();
            pts.AddRange(line.mNodeIDs);
            mNodeIDs = pts.ToArray();

            mRadius = line.mRadius;
            mOption = line.mOption;
            mVectorStart = line.mVectorStart;
            mVectorEnd = line.mVectorEnd;
            mOrientation = line.mOrientation;
            mRotation = line.mRotation;
            mEndVectors = new Vector3d[] { line.mEndVectors[0], line.mEndVectors[1] };
            mStart = line.mStart;
            mEnd = line.mEnd;
            mThirdPoint = line.mThirdPoint;
            mNormal = line.mNormal;
            mCentre = line.mCentre;
        }
        /// <summary>
        /// The summary text is taken before the old Rhino object is deleted. If no curve can be
        /// built, the old object is already gone and false is returned with nothing added.
        /// </summary>
        internal bool modify(RhinoDoc doc)
        {
            string summary = ToString();
            deleteObj(doc);
            Curve c = referenceCurve();
            if (c == null)
                return false;
            c.Transform(GGRhino.GGRhino.mXformToCAD);
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            // The Rhino name joins the model prefix and the ID, and the user string keeps the
            // line's text for reading back later.
            attr.Name = StructureAnalysisModel.prefix + " " + ID.ToString();
            attr.SetUserString(StructureAnalysisModel.ObjectUserKey, summary);
            attr.LayerIndex = StructureModel.RhinoContext.mCentreLineLayer.LayerIndex;
            Guid = doc.Objects.AddCurve(c, attr);
            return true;
        }
        /// <summary>
        /// Works in model space. Unset stored points fall back to the origin, and node IDs above
        /// zero replace them with node locations. If a referenced node is not found, no curve is
        /// built.
        /// </summary>
        internal virtual Curve referenceCurve()
        {
            Point3d p1 = mStart, p2 = mEnd, p3 = mThirdPoint;
            if (!p1.IsValid)
                p1 = new Point3d();
            if (!p2.IsValid)
                p2 = new Point3d();
            if (!p3.IsValid)
                p3 = new Point3d();
            if (mNodeIDs != null)
            {
                if (mNodeIDs[0] > 0)
                {
                    StructNode n = mModel.Database.Nodes[mNodeIDs[0]];
                    if (n == null)
                        return null;
                    p1 = n.LocalPoint;
                }
                if (mNodeIDs[1] > 0)
                {
                    StructNode n = mModel.Database.Nodes[mNodeIDs[1]];
                    if (n == null)
                        return null;
                    p2 = n.LocalPoint;
                }
                // A third node is read only when the array has at least three entries; like the
                // two end nodes, a missing one gives no curve.
                if (mNodeIDs.GetUpperBound(0) > 1 && mNodeIDs[2] > 0)
                {
                    StructNode startPt = mModel.Database.Nodes[mNodeIDs[2]];
                    if (startPt == null)
                        return null;
                    p3 = startPt.LocalPoint;
                }
            }
            // The line type picks the shape. The three-point case hands p1, p2 and p3 in that
            // order to Rhino's Arc(Point3d, Point3d, Point3d) constructor, which passes through
            // all three points.
            if (mLineType == LINETYPE.LINE)
                return new LineCurve(p1, p2);
            if (mLineType == LINETYPE.ARC_THIRD_PT)
                return new ArcCurve(new Arc(p1, p2, p3));
            // Any other type with a positive radius gives a full circle on the plane through
            // mCentre normal to mNormal, not an arc between the two ends.
            if (mRadius > 0)
                return new ArcCurve(new Circle(new Plane(mCentre, mNormal), mRadius));
            ggBasic.printMessage("INCONSISTENT LINE STRING - CANNOT CREATE IN RHINO - STRUCTLINE :" + ID.ToString() + ":");
            return null;
        }
        /// <summary>
        /// Only the two end entries are checked; a third node ID never matches.
        /// </summary>
        internal bool contains(int n)
        {
            if (mNodeIDs == null)
                return false;
            if (mNodeIDs[0] == n)
                return true;
            return mNodeIDs[1] == n;
        }
        /// <summary>
        /// Gives the other end of the line. With node IDs {4, 9}, opp(4) is 9, opp(9) is 4 and
        /// opp(7) is -1.
        /// </summary>
        internal int opp(int n)
        {
            if (mNodeIDs == null)
                return -1;
            if (n == mNodeIDs[0])
                return mNodeIDs[1];
            else if (n == mNodeIDs[1])
                return mNodeIDs[0];
            return -1;
        }
        public enum LINETYPE
        {
            LINE,
            ARC_RADIUS,
            ARC_THIRD_PT,
        }
    }
    public class StructNode : StructMergeableGeometry, IStructNode
    {

        internal StructNodeRestraint mRestraint = null;
        /// <summary>
        /// Returns the first attached line whose end nodes include nodeID, which is the line
        /// between this node and that one. Null entries are skipped.
        /// </summary>
        internal StructLine findLine(int nodeID)
        {
            foreach (StructLine l in mLines)
            {
                if (l == null)
                    continue;
                if (l.contains(nodeID))
                    return l;
            }
            return null;
        }
        /// <summary>
        /// The set refuses duplicates, so adding a line that is already attached returns false.
        /// </summary>
        internal bool addLine(StructLine line) { return mLines.Add(line); }
        internal bool removeLine(StructLine line) { return mLines.Remove(line); }
        internal  HashSet<StructLine> mLines = new HashSet<StructLine>();
        internal int mConstraintAxis, mConstraintIndex;
        /// <summary>
        /// mElements holds element keys into the model database, which findElement looks up.
        /// </summary>
        internal List<int> mElements = new List<int>(), mConnectedIDs = new List<int>();
        internal bool mDrawn = false;
        /// <summary>
        /// How many users hold the node; the release paths drop it at none.
        /// </summary>
        internal int Count;
        internal HashSet<int> Faces = new HashSet<int>();
        /// <summary>
        /// True when the node was found within tolerance rather than made anew.
        /// </summary>
        internal bool LinkedStatus;
        internal StructNode(IStructNode n) : base(n) { Point = n.Point; }
        protected Point3d mPt;
        internal IfcStructuralPointConnection mIfcConnection;

        /// <summary>
        /// Point is in CAD units and LocalPoint in model units. Reading scales by mScaleToCAD and
        /// writing scales by mScaleFromCAD.
        /// </summary>
        public Point3d Point
        {
            get {  return LocalPoint * GGRhino.GGRhino.mScaleToCAD; }
            set { LocalPoint = value * GGRhino.GGRhino.mScaleFromCAD; }
        }
        internal virtual Point3d LocalPoint { get { return mPt; }
            // Stores the new location, then moves the matching Rhino point if one exists. The
            // point's current place is taken back into model space and the difference from the new
            // local point is scaled to CAD, so with scale s a move of 1 local unit moves the Rhino
            // point by s. The setter uses RhinoDoc.ActiveDoc, and the constructors that take an id
            // also go through it.
            set {
                mPt = value;
                RhinoObject o = RhinoDoc.ActiveDoc.Objects.Find(Guid);
                if(o is PointObject)
                {
                    Point3d currPt = ((PointObject)o).PointGeometry.Location;
                    currPt.Transform(GGRhino.GGRhino.mXformFromCAD);
                    Transform mMove = Transform.Translation((LocalPoint - currPt) * GGRhino.GGRhino.mScaleToCAD);
                    RhinoDoc.ActiveDoc.Objects.Transform(Guid, mMove, true);
                }
            } }
        public StructNodeRestraint Restraint { get { return mRestraint; } set { mRestraint = value; } }
        /// <summary>
        /// The restraint is duplicated, so changes to the copy's restraint do not reach the source
        /// node.
        /// </summary>
        internal StructNode(StructNode n) : base(n)
        {
            mPt = n.mPt;
            if (n.mRestraint != null)
                mRestraint = n.mRestraint.Duplicate();
        }
        public StructNode()
        {
        }
        internal StructNode( int id, Point3d p) : base(id) { LocalPoint = new Point3d(p.X, p.Y, p.Z); }
        internal StructNode(int id, string name, Point3d p) : this(id, p) { Name = name; }
        internal StructNode(int id) : this(id, new Point3d()) { }

        /// <summary>
        /// A null attribute set changes nothing. The name and restraint are replaced only when
        /// given, and the restraint is held by reference rather than duplicated. Colour and
        /// constraint axis are always overwritten.
        /// </summary>
        internal void applyAttributes(StructNodeAttributes att)
        {
            if (att == null)
                return;
            if (!string.IsNullOrEmpty(att.Name))
            {
                // Newlines stay newlines, and a literal "@n" in the name also comes out as a line
                // break.
                Name = att.Name.Replace("\n", "@n");
                Name = Name.Replace("@n", "\n");
            }
            if (att.Restraint != null)
                mRestraint = att.Restraint;
            mColour = att.Color;
            mConstraintAxis = att.ConstraintAxis;
        }

        internal static StructNode Parse(StructureAnalysisModel m, string str) { return parse(m, getFields(str)); }
        internal static StructNode parse(StructureAnalysisModel m, List<string> fields)
        {
            return parse(m, fields, 1, 1);
        }
        /// <summary>
        /// Unlike the other parsers here, the keyword is compared directly to fields[0] without
        /// FieldParser. "NODE,7,1,2,3" with factor 2 gives node 7 at (2, 4, 6). Bad numbers throw
        /// and do not return null.
        /// </summary>
        internal static StructNode parse(StructureAnalysisModel m, List<string> fields, double factor, double scale)
        {
            if (fields == null)
                return null;
            if (string.Compare(fields[0], "NODE", true) == 0)
            {
                // Only the coordinates are multiplied by factor; the scale argument is accepted
                // but not applied here. The X, Y and Z fields are read with the invariant number
                // format, as ToString writes them.
                return new StructNode(int.Parse(fields[1])) { LocalPoint = new Point3d(double.Parse(fields[2], ggBasic.niDOT) * factor, double.Parse(fields[3], ggBasic.niDOT) * factor, double.Parse(fields[4], ggBasic.niDOT) * factor) };
            }
            return null;
        }
        /// <summary>
        /// The coordinates are written with the invariant format, as parse reads them.
        /// </summary>
        public override string ToString() { return "NODE," + ID.ToString() + "," + LocalPoint.X.ToString(ggBasic.niDOT) + "," + LocalPoint.Y.ToString(ggBasic.niDOT) + "," + LocalPoint.Z.ToString(ggBasic.niDOT); }
        /// <summary>
        /// Writes six TRUE or FALSE words in X, Y, Z, XX, YY, ZZ order, or an empty string when the
        /// node has no restraint.
        /// </summary>
        protected string restraintToString()
        {
            if (mRestraint != null)
                return (mRestraint.X ? "TRUE" : "FALSE") + "," + (mRestraint.Y ? "TRUE" : "FALSE") + "," + (mRestraint.Z ? "TRUE" : "FALSE") + "," + (mRestraint.XX ? "TRUE" : "FALSE") + "," + (mRestraint.YY ? "TRUE" : "FALSE") + "," + (mRestraint.ZZ ? "TRUE" : "FALSE");
            return "";
        }
        /// <summary>
        /// Without a name, node 12 becomes the model prefix followed by "Node_12".
        /// </summary>
        public override string genName()
        {
            if (!string.IsNullOrEmpty(Name))
                return Name;
            return StructureAnalysisModel.prefix + "Node_" + ID.ToString();
        }
        public override string genNamePref() { return StructureAnalysisModel.prefix + "Node"; }

        /// <summary>
        /// Same order as restraintToString but with FIXED and FREE, and no comma after the last
        /// word. The restraint must not be null.
        /// </summary>
        private string restraintString(StructNodeRestraint r) { return (r.X ? "FIXED," : "FREE,") + (r.Y ? "FIXED," : "FREE,") + (r.Z ? "FIXED," : "FREE,") + (r.XX ? "FIXED," : "FREE,") + (r.YY ? "FIXED," : "FREE,") + (r.ZZ ? "FIXED" : "FREE"); }

        /// <summary>
        /// Only the translations count: a node fixed in rotation alone is not restrained here.
        /// </summary>
        internal bool isRestrained()
        {
            if (mRestraint != null)
            {
                if (mRestraint.X || mRestraint.Y || mRestraint.Z)
                    return true;
                return mRestraint.Z;
            }
            return false;
        }

        /// <summary>
        /// Keeps each element key once; adding a key that is already present returns false.
        /// </summary>
        internal bool addElement(int loc)
        {
            if (mElements.Contains(loc))
                return false;
            mElements.Add(loc);
            return true;
        }
        internal bool removeElement(int loc) { return mElements.Remove(loc); }
        /// <summary>
        /// A boundary condition is made only when at least one restraint flag is set, and only
        /// fixed directions get a stiffness value. The new connection is stored in mIfcConnection
        /// as well as returned, with the node ID as its description text.
        /// </summary>
        internal IfcStructuralPointConnection convertToIfc(IfcStructuralAnalysisModel m, StructureAnalysisModel.ConvertToIfcOptions options, List<int> stages)
        {
            DatabaseIfc db = m.Database;
            IfcBoundaryNodeCondition bnc = null;
            if (mRestraint != null && (mRestraint.X || mRestraint.Y || mRestraint.Z || mRestraint.XX || mRestraint.YY || mRestraint.ZZ))
            {
                bnc = new IfcBoundaryNodeCondition(db) { Name = Name };
                if (mRestraint.X)
                    bnc.TranslationalStiffnessX = new IfcTranslationalStiffnessSelect(mRestraint.X);
                if (mRestraint.Y)
                    bnc.TranslationalStiffnessY = new IfcTranslationalStiffnessSelect(mRestraint.Y);
                if (mRestraint.Z)
                    bnc.TranslationalStiffnessZ = new IfcTranslationalStiffnessSelect(mRestraint.Z);
                if (mRestraint.XX)
                    bnc.RotationalStiffnessX = new IfcRotationalStiffnessSelect(mRestraint.XX);
                if (mRestraint.YY)
                    bnc.RotationalStiffnessY = new IfcRotationalStiffnessSelect(mRestraint.YY);
                if (mRestraint.ZZ)
                    bnc.RotationalStiffnessZ = new IfcRotationalStiffnessSelect(mRestraint.ZZ);
            }
            IfcStructuralPointConnection psc = mIfcConnection = new IfcStructuralPointConnection(m, new IfcVertexPoint(db, LocalPoint, stages), ID, stages){ Guid = Guid, Name = Name, Description = ID.ToString(), AppliedCondition = bnc };
            return psc;
        }
        /// <summary>
        /// Returns the first attached element that also uses node id, which is the element joining
        /// the two nodes. Keys with no element in the database are skipped.
        /// </summary>
        internal Elements.StructElem findElement(int id)
        {
            foreach (int p in mElements)
            {
                Elements.StructElem e = mModel.Database.Elements[p];
                if (e == null)
                    continue;
                if (e.usesNode(id))
                    return e;
            }
            return null;
        }

        /// <summary>
        /// Tells the database the node is no longer drawn before the Rhino object goes; with no
        /// model this step is skipped.
        /// </summary>
        public override bool deleteObj(RhinoDoc doc)
        {
            if (mModel != null)
                mModel.Database.nodeNotDrawn(ID, false);
            return base.deleteObj(doc);
        }
        public override bool deleteObj(RhinoDoc doc, bool removeHigher)
        {
            if (mModel != null)
                mModel.Database.nodeNotDrawn(ID, false);
            return base.deleteObj(doc, removeHigher);
        }

        /// <summary>
        /// Replaces any existing Rhino point with a new one at the CAD-space location on the node
        /// layer. The object's own colour is used only when mColour is set. The element-kind user
        /// string is set after addAttributes. The method always returns true and marks the node
        /// drawn.
        /// </summary>
        internal virtual bool modify(RhinoDoc doc)
        {
            RhinoObject o = doc.Objects.Find(Guid);
            if (o != null)
                doc.Objects.Delete(o.Id, true);
            Point3d p = LocalPoint;
            p.Transform(GGRhino.GGRhino.mXformToCAD);
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            attr.LayerIndex = StructureModel.RhinoContext.mNodeLayer.LayerIndex;
            if (mColour != Color.Empty)
            {
                attr.ColorSource = ObjectColorSource.ColorFromObject;
                attr.ObjectColor = mColour;
            }
            addAttributes(attr);
            attr.SetUserString(StructObj.KEYELEMID, "STRUCT-NODE");
            Guid = doc.Objects.AddPoint(p, attr);
            mDrawn = true;
            return true;
        }
    }
}
