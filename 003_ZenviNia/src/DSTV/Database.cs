/*
 * Defines three DSTV record kinds: vertices; substructures, which build a local coordinate plane
 * from three vertices; and nodes, which place a vertex in a substructure. Each kind writes its
 * fields as a STEP argument list and reads them back in the same order through ParserSTEP. Records
 * refer to one another by StepId integers. These are turned into objects through refObjects only
 * when a property such as SUB or K is read. Node.Append brings them together: it maps the node's
 * local vertex coordinates through its substructure's plane into world space and records an IFC
 * structural point connection under the node's StepId.
 */
using System;
using ZenviNia.Ifc;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.DSTV
{
    public class Node : BaseClassDSTV
    {
        private string mUID;
        /// <summary>
        /// SUB and K store only the StepId of the record they point to. The getter looks that id up
        /// in refObjects, and the 'as' cast gives null if the entry is of another type.
        /// </summary>
        public SubStructure SUB
        { get { return refObjects[mSubStructure] as SubStructure; } set { mSubStructure = value.StepId; } }
         private int mSubStructure;
        public Vertex K
        { get { return refObjects[mNodeKoordinate] as Vertex; } set { mNodeKoordinate = value.StepId; } }
        private int mNodeKoordinate;
        /// <summary>
        /// int.MinValue means "no number". Append then uses the UID as the name, because the value
        /// is not positive.
        /// </summary>
        private int mNR = int.MinValue;
        private string mDate = "";
        public string UID
        { get { return mUID; } set { mUID = value; } }
        public int NR
        { get { return mNR; } set { mNR = value; } }
        public string Date
        { get { return mDate; } set { mDate = value; } }
        internal Node()
        { }
        /// <summary>
        /// The UID and NR both come from id: id 7 gives UID "Node_7" and NR 7. The date is the
        /// local time of creation, to the minute.
        /// </summary>
        internal Node(DatabaseDSTV d, int id, SubStructure s, Vertex t) : base(d)
        {
            mUID = "Node_" + id.ToString();
            mDate = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm");
            mNR = id;
            mSubStructure = s.StepId;
            mNodeKoordinate = t.StepId;
        }
        /// <summary>
        /// The field order here must match Parse: UID, NR, date, substructure link, vertex link.
        /// </summary>
        protected override string BuildStringSTEP()
        {
            string output = "'" + mUID + "'";
               output +=  ',' + ParserSTEP.IntOptionalToString(mNR);
               output +=  ',' + "'" + mDate + "'";
                output += ',' + ParserSTEP.LinkToString(mSubStructure);
                output += ',' + ParserSTEP.LinkToString(mNodeKoordinate);
            return output;
        }
        internal static Node Parse(string str)
        {
            Node n = new Node();
            int pos = 0;
            n.Parse(str, ref pos, str.Length);
            return n;
        }
        /// <summary>
        /// Each Strip call moves pos past one field, so the reads must follow the order in which
        /// the fields were written.
        /// </summary>
        protected void Parse(string str, ref int pos, int len)
        {
            mUID = ParserSTEP.StripString(str, ref pos, len);
            mNR = ParserSTEP.StripInt(str, ref pos, len);
            mDate = ParserSTEP.StripString(str, ref pos, len);
            mSubStructure = ParserSTEP.StripLink(str, ref pos, len);
            mNodeKoordinate = ParserSTEP.StripLink(str, ref pos, len);
        }
        /// <summary>
        /// The vertex coordinates count as local to the substructure plane. PointAt(x, y, z) gives
        /// origin + x·XAxis + y·YAxis + z·ZAxis. For example, (2, 0, 1) on a plane at (10, 0, 0)
        /// with world-aligned axes gives (12, 0, 1).
        /// </summary>
        internal override void Append(IfcStructuralAnalysisModel m, DatabaseDSTV.element kvp)
        {
            Vertex v = K;
            Plane pl = SUB.drawingPlane;
            Point3d pt = pl.PointAt(v.X, v.Y, v.Z);
            IfcStructuralPointConnection psc = new IfcStructuralPointConnection(m, new IfcVertexPoint(new IfcCartesianPoint(m.model, pt)));
            // A positive number becomes the IFC name and the UID is kept as the description. A
            // number that is zero, negative or unset (int.MinValue) falls back to the UID as the
            // name.
            if (mNR > 0)
            {
                psc.Name = mNR.ToString();
                psc.Description = mUID;
            }
            else
                psc.Name = mUID;
            kvp.ifcObjects.Add(StepId, psc);
        }
    }
    public class SubStructure : BaseClassDSTV
    {
        private int mNR = int.MinValue;
        private string mBEZ;
        public int NR
        { get { return mNR; } set { mNR = value; } }
        public string BEZ
        { get { return mBEZ; } set { mBEZ = value; } }
        private SubStructureTypeEnum mSubType = SubStructureTypeEnum.THREE_DIM;
        public Vertex KI
        { get { return refObjects[mOrigin] as Vertex; } set { mOrigin = value.StepId; } }
        private int mOrigin;
        public Vertex KJ
        { get { return refObjects[mXAxis] as Vertex; } set { mXAxis = value.StepId; } }
        private int mXAxis;
        public Vertex KR
        { get { return refObjects[mYAxis] as Vertex; } set { mYAxis = value.StepId; } }
        private int mYAxis;
        internal SubStructure()
        { }
        internal SubStructure(DatabaseDSTV d, int n, SubStructureTypeEnum e, string b, Vertex o, Vertex x, Vertex y) : base(d)
        {
            mNR = n; mBEZ = b; mSubType = e; mOrigin = o.StepId; mXAxis = x.StepId; mYAxis = y.StepId;
        }
        protected override string BuildStringSTEP()
        {
            // The enum is written between dots as a STEP enumeration, for example .THREE_DIM., and
            // Parse removes those dots before it matches the name without regard to case.
            string output = ParserSTEP.IntOptionalToString(mNR) + ",." + mSubType.ToString() + ".,'" + mBEZ.ToString() + "'," + ParserSTEP.LinkToString(mOrigin) + ',' + ParserSTEP.LinkToString(mXAxis) + ',' + ParserSTEP.LinkToString(mYAxis);
            return output;
        }
        internal static SubStructure Parse(string str)
        {
            SubStructure o = new SubStructure();
            int pos = 0;
            o.Parse(str, ref pos, str.Length);
            return o;
        }
        protected void Parse(string str, ref int pos, int len)
        {
            mNR = ParserSTEP.StripInt(str, ref pos, len);
            // If the token names no member, Enum.TryParse sets mSubType to
            // default(SubStructureTypeEnum), not to the THREE_DIM field default.
            Enum.TryParse<SubStructureTypeEnum>(ParserSTEP.StripField(str, ref pos, len).Replace(".", ""), true, out mSubType);
            mBEZ = ParserSTEP.StripString(str, ref pos, len);
            mOrigin = ParserSTEP.StripLink(str, ref pos, len);
            mXAxis = ParserSTEP.StripLink(str, ref pos, len);
            mYAxis = ParserSTEP.StripLink(str, ref pos, len);
        }
        /// <summary>
        /// Built from the three vertices on the first read and then cached in workingPlane.
        /// Changing KI, KJ or KR later does not rebuild it unless workingPlane is set back to an
        /// invalid plane.
        /// </summary>
        internal Plane drawingPlane
        {
            get
            {
                if (workingPlane.IsValid == false)
                {
                    // KJ gives the X direction; the KR offset, squared to X by the plane, gives its
                    // Y direction, so KR only needs to lie off the X line.
                    Vector3d axisX = KJ.point - KI.point, pt = KR.point - KI.point;
                    workingPlane = new Plane(KI.point, axisX, pt);
                }
                return workingPlane;
            }
        }

        /// <summary>
        /// Plane.Unset is not a valid plane, and that is what starts the first build in
        /// drawingPlane.
        /// </summary>
        internal Plane workingPlane = Plane.Unset;
    }
    public class Vertex : BaseClassDSTV
    {
        private int mNO;
        public int NO
        { get { return mNO; } set { mNO = value; } }
        private double mX;
        public double X
        { get { return mX; } set { mX = value; } }
        /// <summary>
        /// X defaults to 0, but Y, Z and mZr start as NaN. A vertex made with the parameterless
        /// constructor and never parsed therefore has a point with NaN coordinates.
        /// </summary>
        private double mY = double.NaN;
        public double Y
        { get { return mY; } set { mY = value; } }
        private double mZ = double.NaN;
        public double Z
        { get { return mZ; } set { mZ = value; } }
        /// <summary>
        /// mZr has no property and no constructor parameter. Only Parse sets it and BuildStringSTEP
        /// writes it out, so it passes through unchanged.
        /// </summary>
        private double mZr = double.NaN;

        public Vertex() : base()
        {    }
        internal Vertex(DatabaseDSTV d, int n, double x, double y, double z): base(d)
        {
            NO = n; X = x; Y = y; Z = z; }
        /// <summary>
        /// A vertex without a number stores int.MinValue, the same marker NR uses in Node and
        /// SubStructure.
        /// </summary>
        internal Vertex(DatabaseDSTV d, double x, double y, double z) : base(d)
        {
            NO = int.MinValue; X = x; Y = y; Z = z;
        }
        protected override string BuildStringSTEP()
        {
            // Fields are joined with ',' as Parse reads them back through ParserSTEP, so both
            // sides must use the same separator.
            string output = ParserSTEP.IntOptionalToString(mNO) +
                                ',' + ParserSTEP.DoubleOptionalToString(X) +
                                ',' + ParserSTEP.DoubleOptionalToString(Y) +
                                ',' + ParserSTEP.DoubleOptionalToString(Z) +
                                ',' + ParserSTEP.DoubleOptionalToString(mZr);
            return output;
        }
        internal static Vertex Parse(string str)
        {
            Vertex v = new Vertex();
            int pos = 0;
            v.Parse(str, ref pos, str.Length);
            return v;
        }
        /// <summary>
        /// Reads NO, X, Y, Z and Zr in the order BuildStringSTEP writes them. Because the method is
        /// virtual, an override can replace this sequence.
        /// </summary>
        protected virtual void Parse(string str, ref int pos, int len)
        {
            mNO = ParserSTEP.StripInt(str, ref pos, len);
            mX = ParserSTEP.StripDouble(str, ref pos, len);
            mY = ParserSTEP.StripDouble(str, ref pos, len);
            mZ = ParserSTEP.StripDouble(str, ref pos, len);
            mZr = ParserSTEP.StripDouble(str, ref pos, len);
        }
        /// <summary>
        /// Builds a new Point3d from X, Y and Z on each read. drawingPlane subtracts these points
        /// to get its axes, and Append does not use it.
        /// </summary>
        internal Point3d point
        { get { return new Point3d(X, Y, Z); } }
    }

}
