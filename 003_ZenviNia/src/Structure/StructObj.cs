/*
 * Defines the objects of a structural analysis model and the small value types they carry.
 * StructObj holds what every object shares: its number, name, description, drawn-object id,
 * colour, status and owning model. Grid lines and polylines draw themselves the same way. They
 * delete any earlier drawn object, build a curve in CAD units, stamp it through addAttributes and
 * keep the new document id in mGuid, which deleteObj later clears. Restraints and supports
 * describe node fixity and springs and copy themselves through Set and Duplicate. The remaining
 * classes and enums only hold values for other code to fill and read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Carries no members; the StructMergeableGeometry constructor that takes an IStructObj copies
    /// from it only when it is a StructObj.
    /// </summary>
    public interface IStructObj
    {
    }

    public interface IStructNode : IStructObj
    {
        int ID { get; }
        /// <summary>
        /// The location in CAD units.
        /// </summary>
        Point3d Point { get; }
    }

    public interface IStructLine : IStructObj
    {
        int ID { get; }
    }

    public interface IStructArea : IStructObj
    {
    }

    /// <summary>
    /// Base of every model object: its number, the key into the model's collections, its name,
    /// the id of the object drawn for it (also its IFC GlobalId) and the model that holds it.
    /// </summary>
    public class StructObj : IStructObj
    {
        public enum STATUS
        {
            ACTIVE,
            EXTERNAL
        }

        internal static string KEYELEMID = "StructElemID";
        /// <summary>
        /// StructCollection files the object under this number when it is added, so changing ID
        /// afterwards leaves the collection key as it was.
        /// </summary>
        internal int mID;
        internal string m_sName = "";
        internal string mDescription = "";
        /// <summary>
        /// Guid.Empty means nothing is drawn; deleteObj and the database's forgetDrawn test for it
        /// before touching the document.
        /// </summary>
        internal System.Guid mGuid = System.Guid.Empty;
        internal Color mColour = Color.Empty;
        /// <summary>
        /// Set by StructCollection.Add; AddShared leaves it pointing at the model that first added
        /// the object.
        /// </summary>
        internal StructureAnalysisModel mModel;
        /// <summary>
        /// Every new object starts ACTIVE; only the copy constructor or the Status setter changes
        /// it.
        /// </summary>
        internal STATUS mStatus = STATUS.ACTIVE;

        public StructObj()
        {
        }

        internal StructObj(int id)
        {
            mID = id;
        }

        internal StructObj(int id, string name) : this(id)
        {
            m_sName = name ?? "";
        }

        /// <summary>
        /// Copies every field, the drawn-object id and owning model included, so the copy refers to
        /// the same drawn object. A null source keeps the defaults.
        /// </summary>
        internal StructObj(StructObj src)
        {
            if (src == null)
                return;
            mID = src.mID;
            m_sName = src.m_sName;
            mDescription = src.mDescription;
            mGuid = src.mGuid;
            mColour = src.mColour;
            mModel = src.mModel;
            mStatus = src.mStatus;
        }

        public int ID { get { return mID; } set { mID = value; } }
        /// <summary>
        /// The setters turn null into an empty string, so genName and ToString never meet a null
        /// name.
        /// </summary>
        public string Name { get { return m_sName; } set { m_sName = value ?? ""; } }
        public string Description { get { return mDescription; } set { mDescription = value ?? ""; } }
        public System.Guid Guid { get { return mGuid; } set { mGuid = value; } }
        public STATUS Status { get { return mStatus; } set { mStatus = value; } }

        /// <summary>
        /// Splits one record into its fields, at tabs and commas, each field trimmed. Null for an
        /// empty line or a comment (starting with ! or ;).
        /// </summary>
        internal static List<string> getFields(string record)
        {
            if (string.IsNullOrEmpty(record) || TextFile.isComment(record))
                return null;
            // Consecutive separators give empty fields: "B1, 12\t3" gives ["B1","12","3"] and
            // "a,,b" gives ["a","","b"].
            return record.Split('\t', ',').Select(f => f.Trim()).ToList();
        }

        public virtual string genName()
        {
            // An unnamed grid line numbered 7, with the prefix "Midas", gets
            // "MidasStructGridLine_7"; an object with a name keeps it.
            return string.IsNullOrEmpty(m_sName) ? genNamePref() + "_" + mID.ToString() : m_sName;
        }

        public virtual string genNamePref()
        {
            return StructureAnalysisModel.prefix + GetType().Name;
        }

        /// <summary>
        /// Stamps the object's name and its record text on the attributes of its drawn object.
        /// </summary>
        internal void addAttributes(ObjectAttributes attr)
        {
            // genName is used so unnamed objects still get a name; the user string holds the
            // tab-separated record from ToString.
            attr.Name = genName();
            attr.SetUserString(StructureAnalysisModel.ObjectUserKey, ToString());
        }

        public virtual bool deleteObj(RhinoDoc doc)
        {
            return deleteObj(doc, false);
        }

        public virtual bool deleteObj(RhinoDoc doc, bool removeHigher)
        {
            // With no document or nothing drawn there is nothing to delete, and false is returned.
            if (doc == null || mGuid == System.Guid.Empty)
                return false;
            // The second argument asks Rhino to delete quietly. mGuid is cleared even when the
            // delete fails, so the old id is not tried again.
            bool deleted = doc.Objects.Delete(mGuid, true);
            mGuid = System.Guid.Empty;
            return deleted;
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Only the number, name and drawn-object id are written; description, colour, status
            // and model are not.
            info.AddValue("ID", mID);
            info.AddValue("Name", m_sName);
            info.AddValue("Guid", mGuid);
        }

        public override string ToString()
        {
            // For example "StructGridLine\t3\tA": type name, number and name, separated by tabs.
            return GetType().Name + "\t" + mID.ToString() + "\t" + m_sName;
        }
    }

    /// <summary>
    /// Geometry that coincident copies can be merged into: nodes, lines and areas.
    /// </summary>
    public abstract class StructMergeableGeometry : StructObj
    {
        protected StructMergeableGeometry()
        {
        }

        protected StructMergeableGeometry(int id) : base(id)
        {
        }

        /// <summary>
        /// Anything that is not a StructObj casts to null, and the base copy constructor then keeps
        /// the defaults.
        /// </summary>
        protected StructMergeableGeometry(IStructObj src) : base(src as StructObj)
        {
        }

        protected StructMergeableGeometry(StructMergeableGeometry src) : base(src)
        {
        }
    }

    /// <summary>
    /// Attributes shared by element and area definitions.
    /// </summary>
    public class StructAtts
    {
        internal int mLowID = 1;
        internal string mName = "";
        internal int mGroup;
        internal Color mColour = Color.Empty;
        internal bool mDummy;

        public StructAtts()
        {
        }

        public StructAtts(int lowID, string name, int group, Color col, bool dummy)
        {
            mLowID = lowID;
            mName = name ?? "";
            mGroup = group;
            mColour = col;
            mDummy = dummy;
        }
    }

    public enum DIRECTION
    {
        X,
        Y,
        Z,
        XX,
        YY,
        ZZ
    }

    public enum AxisReference
    {
        GLOBAL,
        LOCAL,
        ELEMENT,
        AXIS
    }

    public enum STRUCTAXISTYPE
    {
        CART,
        CYL,
        SPH
    }

    public class StructAxis : StructObj
    {
        internal STRUCTAXISTYPE mType;
        internal Plane mPlane;

        public StructAxis(int id, string name, STRUCTAXISTYPE type, Plane plane) : base(id, name)
        {
            mType = type;
            mPlane = plane;
        }
    }

    /// <summary>
    /// Fixity of a node in its six directions; true is fixed.
    /// </summary>
    public class StructNodeRestraint
    {
        public bool X, Y, Z, XX, YY, ZZ;
        internal string mName = "";

        public StructNodeRestraint()
        {
        }

        public StructNodeRestraint(bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            X = x;
            Y = y;
            Z = z;
            XX = xx;
            YY = yy;
            ZZ = zz;
        }

        public string Name { get { return mName; } set { mName = value ?? ""; } }

        /// <summary>
        /// Copies the six flags and the name but no stiffness; StructNodeSupport adds those in its
        /// own Set.
        /// </summary>
        internal void Set(StructNodeRestraint r)
        {
            X = r.X;
            Y = r.Y;
            Z = r.Z;
            XX = r.XX;
            YY = r.YY;
            ZZ = r.ZZ;
            mName = r.mName;
        }

        /// <summary>
        /// Virtual so that duplicating a StructNodeSupport, even through a StructNodeRestraint
        /// reference, keeps its springs.
        /// </summary>
        public virtual StructNodeRestraint Duplicate()
        {
            StructNodeRestraint r = new StructNodeRestraint();
            r.Set(this);
            return r;
        }

        public override string ToString()
        {
            // A restraint named "Pin" fixed in X, Y and Z gives "Pin:XYZ"; an unnamed one fixed
            // nowhere gives "".
            return (string.IsNullOrEmpty(mName) ? "" : mName + ":") + (X ? "X" : "") + (Y ? "Y" : "") + (Z ? "Z" : "") + (XX ? "XX" : "") + (YY ? "YY" : "") + (ZZ ? "ZZ" : "");
        }
    }

    /// <summary>
    /// A restraint with a spring stiffness in each of the six directions.
    /// </summary>
    public class StructNodeSupport : StructNodeRestraint
    {
        internal double mKX, mKY, mKZ, mKXX, mKYY, mKZZ;

        public StructNodeSupport()
        {
        }

        public double kX { get { return mKX; } set { mKX = value; } }
        public double kY { get { return mKY; } set { mKY = value; } }
        public double kZ { get { return mKZ; } set { mKZ = value; } }
        public double kXX { get { return mKXX; } set { mKXX = value; } }
        public double kYY { get { return mKYY; } set { mKYY = value; } }
        public double kZZ { get { return mKZZ; } set { mKZZ = value; } }

        /// <summary>
        /// Calls with a StructNodeSupport-typed argument pick this overload. Through a
        /// StructNodeRestraint-typed variable the base Set runs instead and copies no springs.
        /// </summary>
        internal void Set(StructNodeSupport s)
        {
            base.Set(s);
            mKX = s.mKX;
            mKY = s.mKY;
            mKZ = s.mKZ;
            mKXX = s.mKXX;
            mKYY = s.mKYY;
            mKZZ = s.mKZZ;
        }

        public override StructNodeRestraint Duplicate()
        {
            StructNodeSupport s = new StructNodeSupport();
            s.Set(this);
            return s;
        }

        public override string ToString()
        {
            // Appends the six stiffnesses in X, Y, Z, XX, YY, ZZ order, comma-separated, each
            // formatted with ggBasic.niDOT.
            return base.ToString() + " k:" + string.Join(",", new[] { mKX, mKY, mKZ, mKXX, mKYY, mKZZ }.Select(k => k.ToString(ggBasic.niDOT)));
        }
    }

    public class StructNodeAttributes
    {
        public string Name = "";
        internal StructNodeRestraint mRestraint;
        public Color Color = Color.Empty;
        public int ConstraintAxis;
        internal int mLowID = 1;
        internal bool mLinked;

        public StructNodeAttributes()
        {
        }

        internal StructNodeAttributes(bool linked, int loNodeId)
        {
            mLinked = linked;
            mLowID = loNodeId;
        }

        public StructNodeRestraint Restraint { get { return mRestraint; } set { mRestraint = value; } }
    }

    public class StructGridLine : StructObj
    {
        internal Point3d mStart, mEnd;

        public StructGridLine()
        {
        }

        internal StructGridLine(int id, string name, Point3d start, Point3d end) : base(id, name)
        {
            mStart = start;
            mEnd = end;
        }

        /// <summary>
        /// The grid line's curve, in CAD units when toCAD is set; null when it has no length.
        /// </summary>
        internal Curve getCurve(bool toCAD)
        {
            // A zero-length line gives null, which makes draw return false and toIfc return null.
            if (mStart.DistanceTo(mEnd) <= 0)
                return null;
            Curve c = new LineCurve(mStart, mEnd);
            // The stored ends stay in model units; draw asks for CAD units, while the IFC export
            // uses the model units.
            if (toCAD)
                c.Transform(GGRhino.GGRhino.mXformToCAD);
            return c;
        }

        internal bool draw(RhinoDoc doc)
        {
            // Deleting first makes a redraw replace the old object rather than add a second one. A
            // zero-length line therefore ends up with nothing drawn.
            deleteObj(doc);
            Curve c = getCurve(true);
            if (c == null)
                return false;
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            addAttributes(attr);
            mGuid = doc.Objects.AddCurve(c, attr);
            return true;
        }

        internal Ifc.IfcGridAxis toIfc(Ifc.DatabaseIfc db)
        {
            Curve c = getCurve(false);
            // The axis takes Name as it stands, which may be empty, not the generated name.
            return c == null ? null : new Ifc.IfcGridAxis(db, Name, c.PointAtStart, c.PointAtEnd);
        }
    }

    public class StructGridPlane : StructObj
    {
        internal double mElevation;
        internal bool mIsStorey;

        public StructGridPlane()
        {
        }

        internal StructGridPlane(int id, string name, double elevation, bool isStorey) : base(id, name)
        {
            mElevation = elevation;
            mIsStorey = isStorey;
        }
    }

    public class BuildingStory : StructObj
    {
        internal double mElevation;

        public BuildingStory()
        {
        }

        internal BuildingStory(int id, string name, double elevation) : base(id, name)
        {
            mElevation = elevation;
        }
    }

    public class StructPolyLine : StructObj
    {
        internal List<Point3d> mPoints = new List<Point3d>();

        public StructPolyLine()
        {
        }

        internal bool draw(RhinoDoc doc, int layerIndex)
        {
            deleteObj(doc);
            // The old object has already been deleted, so a polyline with fewer than two points is
            // left undrawn.
            if (mPoints.Count < 2)
                return false;
            Curve c = new PolylineCurve(mPoints);
            c.Transform(GGRhino.GGRhino.mXformToCAD);
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            addAttributes(attr);
            attr.LayerIndex = layerIndex;
            mGuid = doc.Objects.AddCurve(c, attr);
            return true;
        }
    }

    /// <summary>
    /// Two node numbers that count as used when nodes are drawn.
    /// </summary>
    public class StructLink
    {
        /// <summary>
        /// Node numbers only; no node objects are referenced.
        /// </summary>
        internal int mNodeA, mNodeB;

        internal StructLink(int nodeA, int nodeB)
        {
            mNodeA = nodeA;
            mNodeB = nodeB;
        }
    }
}
