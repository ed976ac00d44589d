using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.Props;

namespace ZenviNia.Structure.Elements
{
    public interface IStructElement
    {
        int ID { get; }
    }

    public interface IStructFiniteElement : IStructElement
    {
    }

    public interface IStructBeam : IStructElement
    {
        /// <summary>
        /// The axis in CAD units.
        /// </summary>
        Curve Curve { get; }
        Mesh MeshRep { get; }
        Brep GetBrep(bool toCAD);
        Plane OrientationPlane();
        string Name { get; }
        System.Guid Guid { get; }
        int NodeA { get; }
        int NodeB { get; }
        int PropID { get; }
    }

    /// <summary>
    /// Fixity released at one end of an element; true is released.
    /// </summary>
    public class StructElementRelease
    {
        internal bool x, y, z, xx, yy, zz;

        public StructElementRelease()
        {
        }

        /// <summary>
        /// The rotations come in the order ry, rz, rx, as the components give them.
        /// </summary>
        public StructElementRelease(bool x, bool y, bool z, bool ry, bool rz, bool rx)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            yy = ry;
            zz = rz;
            xx = rx;
        }

        internal StructElementRelease Duplicate()
        {
            return (StructElementRelease)MemberwiseClone();
        }

        public override string ToString()
        {
            return (x ? "R" : "F") + (y ? "R" : "F") + (z ? "R" : "F") + (xx ? "R" : "F") + (yy ? "R" : "F") + (zz ? "R" : "F");
        }
    }

    public class LineAttributes
    {
        internal int mLoID = 1;
        internal int mLoNodeID = 1;
    }

    /// <summary>
    /// A model element: a beam between two nodes, or a finite element on three or four nodes.
    /// </summary>
    public class StructElem : StructObj, IStructBeam, IStructFiniteElement
    {
        public class StructCurveElemAtts : StructAtts
        {
            internal double mNodeTol;
            internal System.Guid mGlobalID = System.Guid.Empty;
            internal bool mOffsetModify;
            internal int mPartNumber = 1;
            internal StructElementRelease mStart, mEnd;
            internal Vector3d mYAxis = Vector3d.Unset, mZAxis = Vector3d.Unset;
            internal double mEndOffset;

            public StructCurveElemAtts()
            {
            }

            public StructCurveElemAtts(int group, string name, Color colour, bool offsetModify, int partNumber, StructElementRelease start, StructElementRelease end, Vector3d yAxis, Vector3d zAxis, double endOffset)
                : base(1, name, group, colour, false)
            {
                mOffsetModify = offsetModify;
                mPartNumber = partNumber;
                mStart = start;
                mEnd = end;
                mYAxis = yAxis;
                mZAxis = zAxis;
                mEndOffset = endOffset;
            }
        }

        public class StructFiniteElemAtts : StructAtts
        {
            internal int mElementType, mElementOption;
            internal int mLowNodeID = 1;
            internal double mCoincTol = 0.0005;
            internal double mAngle;
            internal List<Vector3d> mOffsets;
            internal List<double> mEccentricities;

            public StructFiniteElemAtts()
            {
            }

            public StructFiniteElemAtts(int elementType, string name, int group, Color colour, bool dummy, int elementOption, List<Vector3d> offsets, List<double> eccentricities, double coincTol, int lowNodeID)
                : base(1, name, group, colour, dummy)
            {
                mElementType = elementType;
                mElementOption = elementOption;
                mOffsets = offsets;
                mEccentricities = eccentricities;
                mCoincTol = coincTol;
                mLowNodeID = Math.Max(1, lowNodeID);
            }
        }

        internal int[] Nodes;
        internal int m_prop;
        internal int dnc;
        internal int mMaterialID;
        internal int refPt;
        internal double Angle;
        internal int grNo;
        internal bool mDummy;
        internal Vector3d[] Offsets;
        internal StructElementRelease[] mReleases;
        internal Curve mAxisCurve;
        internal Vector3d mOrientation = Vector3d.Unset;
        internal Point3d mOrientPoint = Point3d.Unset;
        internal double mEndOffset;
        internal IfcStructuralMember IfcMember;
        internal IfcProduct mProduct;

        public StructElem()
        {
        }

        internal StructElem(int id) : base(id)
        {
            Nodes = new int[2];
        }

        internal StructElem(int id, int propId, int[] nodeIds) : base(id)
        {
            m_prop = propId;
            Nodes = nodeIds;
        }

        internal StructElem(int id, int propId, int nodeA, int nodeB) : this(id, propId, new int[] { nodeA, nodeB })
        {
        }

        internal StructElem(StructElem e) : base(e)
        {
            Nodes = e.Nodes == null ? null : (int[])e.Nodes.Clone();
            m_prop = e.m_prop;
            dnc = e.dnc;
            mMaterialID = e.mMaterialID;
            refPt = e.refPt;
            Angle = e.Angle;
            grNo = e.grNo;
            mDummy = e.mDummy;
            Offsets = e.Offsets == null ? null : (Vector3d[])e.Offsets.Clone();
            mReleases = e.mReleases == null ? null : e.mReleases.Select(r => r == null ? null : r.Duplicate()).ToArray();
            mAxisCurve = e.mAxisCurve == null ? null : e.mAxisCurve.DuplicateCurve();
            mOrientation = e.mOrientation;
            mOrientPoint = e.mOrientPoint;
            mEndOffset = e.mEndOffset;
        }

        internal StructElem(IStructElement e) : this(e as StructElem ?? new StructElem(e.ID))
        {
        }

        internal StructElem(IStructBeam e) : this((IStructElement)e)
        {
        }

        internal StructElem(IStructFiniteElement e) : this((IStructElement)e)
        {
        }

        /// <summary>
        /// A new two-node element whose axis curve is set by the caller.
        /// </summary>
        internal static StructElem createTwoNode(int id)
        {
            return new StructElem(id);
        }

        public int NodeA { get { return Nodes != null && Nodes.Length > 0 ? Nodes[0] : 0; } }
        public int NodeB { get { return Nodes != null && Nodes.Length > 1 ? Nodes[1] : 0; } }
        public int PropID { get { return m_prop; } }

        /// <summary>
        /// A finite element (three or four nodes).
        /// </summary>
        internal bool isFiniteElement()
        {
            return Nodes != null && Nodes.Length > 2;
        }

        /// <summary>
        /// A one-dimensional member (two nodes).
        /// </summary>
        internal bool isMember()
        {
            return Nodes != null && Nodes.Length == 2;
        }

        internal bool usesNode(int nodeId)
        {
            return Nodes != null && Nodes.Contains(nodeId);
        }

        /// <summary>
        /// The element has no physical shape to export: only a curve element with a section of a
        /// known shape and a surface element with a 2D property have one.
        /// </summary>
        internal bool NoPhysicalShape
        {
            get
            {
                if (mModel == null)
                    return true;
                if (isFiniteElement())
                    return mModel.Database.S2Dpropes[m_prop] == null;
                StructPropSec sec = mModel.Database.Sections[m_prop];
                return !isMember() || sec == null || sec.Outline() == null;
            }
        }

        private StructNode Node(int i)
        {
            return mModel == null || Nodes == null || i >= Nodes.Length ? null : mModel.Database.Nodes[Nodes[i]];
        }

        /// <summary>
        /// The end (0 or 1) of a beam as its offset moves it from its node.
        /// </summary>
        private Point3d EndPoint(int i)
        {
            Point3d p = Node(i).LocalPoint;
            return Offsets != null && i < Offsets.Length && Offsets[i].IsValid ? p + Offsets[i] : p;
        }

        private List<Point3d> NodePoints()
        {
            List<Point3d> pts = new List<Point3d>();
            for (int i = 0; Nodes != null && i < Nodes.Length; i++)
            {
                StructNode n = Node(i);
                if (n == null)
                    return null;
                pts.Add(n.LocalPoint);
            }
            return pts;
        }

        /// <summary>
        /// A copy of the axis in model units; null when a node is missing.
        /// </summary>
        internal Curve ModelCurve
        {
            get
            {
                if (mAxisCurve != null)
                    return mAxisCurve.DuplicateCurve();
                List<Point3d> pts = NodePoints();
                if (pts == null || pts.Count < 2)
                    return null;
                if (pts.Count == 2)
                    return new LineCurve(pts[0], pts[1]);
                pts.Add(pts[0]);
                return new PolylineCurve(pts);
            }
        }

        public Curve Curve
        {
            get
            {
                Curve c = ModelCurve;
                if (c != null)
                    c.Transform(GGRhino.GGRhino.mXformToCAD);
                return c;
            }
        }

        public Mesh MeshRep
        {
            get
            {
                Brep b = GetBrep(true);
                if (b == null)
                    return null;
                Mesh m = new Mesh();
                foreach (Mesh part in Mesh.CreateFromBrep(b, MeshingParameters.Coarse) ?? new Mesh[0])
                    m.Append(part);
                return m;
            }
        }

        internal Line getLine()
        {
            List<Point3d> pts = NodePoints();
            return pts == null || pts.Count < 2 ? new Line() : new Line(pts[0], pts[1]);
        }

        /// <summary>
        /// The element's local axes at its first node, in model units: x along the element, z
        /// from the orientation (a node, a point or a vector, else global Z, or global X for a
        /// vertical member), then turned by Angle degrees about x.
        /// </summary>
        public Plane OrientationPlane()
        {
            List<Point3d> pts = NodePoints();
            if (pts == null || pts.Count < 2)
                return Plane.Unset;
            Point3d o = pts[0];
            Vector3d x = pts[1] - o;
            x.Unitize();
            Vector3d hint = Vector3d.ZAxis;
            StructNode rn = refPt > 0 && mModel != null ? mModel.Database.Nodes[refPt] : null;
            if (rn != null)
                hint = rn.LocalPoint - o;
            else if (mOrientPoint.IsValid)
                hint = mOrientPoint - o;
            else if (mOrientation.IsValid && !mOrientation.IsZero)
                hint = mOrientation;
            else if (pts.Count > 2)
                hint = Vector3d.CrossProduct(pts[1] - o, pts[2] - o);
            Vector3d z = hint - x * (hint * x);
            if (z.IsTiny(1e-9))
                z = Vector3d.XAxis - x * (Vector3d.XAxis * x);
            z.Unitize();
            Vector3d y = Vector3d.CrossProduct(z, x);
            double a = Angle * ggBasic.DEGREES_TO_RADIANS;
            Vector3d yr = y * Math.Cos(a) + z * Math.Sin(a);
            return new Plane(o, x, yr);
        }

        internal void setOrientation(Point3d pt, double angle)
        {
            mOrientPoint = pt;
            Angle = angle;
        }

        internal void setOrientation(Vector3d dir, double angle)
        {
            mOrientation = dir;
            Angle = angle;
        }

        /// <summary>
        /// Reverses the element, its end offsets and releases with it.
        /// </summary>
        internal void flipElem()
        {
            if (Nodes != null)
                Array.Reverse(Nodes);
            if (Offsets != null)
                Array.Reverse(Offsets);
            if (mReleases != null)
                Array.Reverse(mReleases);
            if (mAxisCurve != null)
            {
                Curve c = mAxisCurve;
                mAxisCurve = new LineCurve(c.PointAtEnd, c.PointAtStart);
            }
        }

        internal void setAtts(StructCurveElemAtts atts)
        {
            if (atts == null)
                return;
            if (!string.IsNullOrEmpty(atts.mName))
                m_sName = atts.mName;
            grNo = atts.mGroup;
            mColour = atts.mColour;
            mDummy = atts.mDummy;
            if (atts.mStart != null || atts.mEnd != null)
                mReleases = new[] { atts.mStart ?? new StructElementRelease(), atts.mEnd ?? new StructElementRelease() };
            if (atts.mZAxis.IsValid && !atts.mZAxis.IsZero)
                mOrientation = atts.mZAxis;
            else if (atts.mYAxis.IsValid && !atts.mYAxis.IsZero)
            {
                Plane p = OrientationPlane();
                mOrientation = p.IsValid ? Vector3d.CrossProduct(p.XAxis, atts.mYAxis) : mOrientation;
            }
            mEndOffset = atts.mEndOffset;
        }

        private string TypeName()
        {
            return Nodes == null || Nodes.Length < 3 ? "BEAM" : Nodes.Length == 3 ? "TRI3" : "QUAD4";
        }

        /// <summary>
        /// The element record: EL, number, name, type, section, group, nodes, orientation node
        /// and angle.
        /// </summary>
        public override string ToString()
        {
            return "EL\t" + mID.ToString() + "\t" + m_sName + "\t" + TypeName() + "\t" + m_prop.ToString() + "\t" + grNo.ToString() + "\t"
                + string.Join("\t", (Nodes ?? new int[0]).Select(n => n.ToString())) + "\t" + refPt.ToString() + "\t" + Angle.ToString(ggBasic.niDOT);
        }

        internal static StructElem Parse(string record, StructureAnalysisModel model)
        {
            List<string> f = getFields(record);
            int id, prop, group, n;
            if (f == null || f.Count < 8 || string.Compare(FieldParser.Keyword(f[0]), "EL", true) != 0 || !int.TryParse(f[1], out id))
                return null;
            int count = f[3] == "TRI3" ? 3 : f[3] == "QUAD4" ? 4 : 2;
            List<int> nodes = new List<int>();
            for (int i = 0; i < count && 6 + i < f.Count; i++)
                if (int.TryParse(f[6 + i], out n))
                    nodes.Add(n);
            StructElem e = new StructElem(id, int.TryParse(f[4], out prop) ? prop : 0, nodes.ToArray()) { m_sName = f[2] };
            if (int.TryParse(f[5], out group))
                e.grNo = group;
            return e;
        }

        private ObjectAttributes Attributes(RhinoDoc doc, int layerIndex)
        {
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            addAttributes(attr);
            attr.LayerIndex = layerIndex;
            if (mColour != Color.Empty)
            {
                attr.ColorSource = ObjectColorSource.ColorFromObject;
                attr.ObjectColor = mColour;
            }
            return attr;
        }

        /// <summary>
        /// Draws the element's axis (the outline of a finite element) on the layer.
        /// </summary>
        internal bool createRhinoObjects(RhinoDoc doc, int layerIndex)
        {
            deleteObj(doc);
            Curve c = Curve;
            if (c == null)
                return false;
            mGuid = doc.Objects.AddCurve(c, Attributes(doc, layerIndex));
            return mGuid != System.Guid.Empty;
        }

        /// <summary>
        /// The element as a solid: a beam's section outline swept along its axis from end to end,
        /// a finite element's face given its property's thickness. Null without a section shape
        /// or thickness.
        /// </summary>
        public Brep GetBrep(bool toCAD)
        {
            List<Point3d> pts = NodePoints();
            if (pts == null || pts.Count < 2 || mModel == null)
                return null;
            Brep b = null;
            if (pts.Count == 2)
            {
                StructPropSec sec = mModel.Database.Sections[m_prop];
                List<List<Point3d>> outline = sec == null ? null : sec.Outline();
                if (outline == null)
                    return null;
                // The section's outline stands in the plane across the axis, at the start as the
                // end offsets move it, and is swept to the end.
                pts = new List<Point3d> { EndPoint(0), EndPoint(1) };
                Plane p = OrientationPlane();
                Plane sp = new Plane(pts[0], p.YAxis, p.ZAxis);
                Brep[] face = Brep.CreatePlanarBreps(outline.Select(l => (Curve)new PolylineCurve(l.Concat(l.Take(1)).Select(q => sp.PointAt(q.X, q.Y)))));
                b = face == null ? null : Geometry.BasicOpenNurbs.ExtrudeDistToBrep(face[0], pts[1] - pts[0], true, 1e-9);
            }
            else
            {
                Struct2DProp prop = mModel.Database.S2Dpropes[m_prop];
                if (prop == null || prop.mThickness <= 0)
                    return null;
                Brep face = pts.Count == 3 ? Brep.CreateFromCornerPoints(pts[0], pts[1], pts[2], 1e-9) : Brep.CreateFromCornerPoints(pts[0], pts[1], pts[2], pts[3], 1e-9);
                if (face == null)
                    return null;
                Vector3d n = face.Faces[0].NormalAt(0.5, 0.5);
                n.Unitize();
                b = Geometry.BasicOpenNurbs.ExtrudeDistToBrep(face, n * prop.mThickness, true, 1e-9);
            }
            if (b != null && toCAD)
                b.Transform(GGRhino.GGRhino.mXformToCAD);
            return b;
        }

        internal System.Guid mSolidID = System.Guid.Empty;

        /// <summary>
        /// Draws the solid on its section's 3D layer.
        /// </summary>
        internal bool create3d(RhinoDoc doc)
        {
            if (mSolidID != System.Guid.Empty)
                doc.Objects.Delete(mSolidID, true);
            Brep b = GetBrep(true);
            if (b == null)
                return false;
            StructPropSec sec = mModel.Database.Sections[m_prop];
            int layer = isFiniteElement() || sec == null ? StructureModel.RhinoContext.mLayer3DAreas.LayerIndex : sec.get3DLayer(doc);
            mSolidID = doc.Objects.AddBrep(b, Attributes(doc, layer));
            return mSolidID != System.Guid.Empty;
        }

        /// <summary>
        /// Makes the element's analysis member: a curve member between its nodes' point
        /// connections, or a surface member through them, connected to each.
        /// </summary>
        internal void addAnalysisMember(IfcStructuralAnalysisModel am, StructureAnalysisModel.ConvertToIfcOptions options, StructureModel.IfcExportCache cache)
        {
            if (am == null || (options.IgnoreDummyElements && mDummy))
                return;
            List<IfcStructuralPointConnection> connections = new List<IfcStructuralPointConnection>();
            for (int i = 0; Nodes != null && i < Nodes.Length; i++)
            {
                StructNode n = Node(i);
                if (n == null || n.mIfcConnection == null)
                    return;
                connections.Add(n.mIfcConnection);
            }
            if (connections.Count == 2)
            {
                Plane p = OrientationPlane();
                IfcMember = new IfcStructuralCurveMember(am, connections[0], connections[1], p.ZAxis, mID) { Guid = mGuid, Name = m_sName };
                StructPropSec sec = mModel.Database.Sections[m_prop];
                if (sec != null)
                    sec.ifcAssociate(IfcMember, am.Database, cache);
            }
            else if (connections.Count > 2)
            {
                Struct2DProp prop = mModel.Database.S2Dpropes[m_prop];
                IfcMember = new IfcStructuralSurfaceMember(am, connections, prop == null ? double.NaN : prop.mThickness, mID) { Guid = mGuid, Name = m_sName };
                if (prop != null)
                    prop.ifcAssociate(IfcMember, am.Database, cache);
            }
        }

        /// <summary>
        /// The element that runs on from this one through the node: a curve element of the same
        /// section, in line with it, that no product holds yet, when no other element uses the
        /// node. Null when there is none.
        /// </summary>
        private StructElem RunsOn(int node, Vector3d dir, StructureAnalysisModel.ConvertToIfcOptions options)
        {
            List<StructElem> users = mModel.Database.Elements.Where(e => e.usesNode(node)).ToList();
            StructElem next = users.Count == 2 ? users.First(e => e != this) : null;
            if (next == null || !next.isMember() || next.m_prop != m_prop || next.mProduct != null || (options.IgnoreDummyElements && next.mDummy))
                return null;
            Vector3d d = next.EndPoint(1) - next.EndPoint(0);
            d.Unitize();
            return Vector3d.CrossProduct(dir, d).Length < 1e-6 ? next : null;
        }

        /// <summary>
        /// The element's physical product, in the storey it stands in (the highest at or below
        /// its lowest node). A surface element's face joins its 2D property's face set there,
        /// from which the slabs are made; a curve element becomes a beam, or a column when it is
        /// vertical and options.VerticalElementsAsColumns, its body the section's profile swept
        /// along its axis in its orientation plane. With options.MergeAdjacentCurveElements the
        /// elements that run on from it in line make one product with it.
        /// </summary>
        internal void addProduct(IfcBuilding building, StructureAnalysisModel.ConvertToIfcOptions options, StructureModel.IfcExportCache cache, List<IfcStructuralSurfaceMember.StoreyFaces> storeyGroups)
        {
            List<Point3d> pts = NodePoints();
            if (pts == null || mProduct != null || (options.IgnoreDummyElements && mDummy))
                return;
            double low = pts.Min(q => q.Z);
            IfcStructuralSurfaceMember.StoreyFaces group = storeyGroups.LastOrDefault(g => g.mStorey.Level <= low + mModel.Database.mLengthTol) ?? storeyGroups[0];
            DatabaseIfc db = building.Database;
            if (isFiniteElement())
            {
                IfcConnectedFaceSet faces;
                if (!group.mFaces.TryGetValue(m_prop, out faces))
                    group.mFaces[m_prop] = faces = new IfcConnectedFaceSet(db);
                faces.CfsFaces.Add(new IfcFace(new IfcPolyLoop(db, pts.Select(q => new IfcCartesianPoint(db, q)))));
                return;
            }
            Point3d a = EndPoint(0), b = EndPoint(1);
            Vector3d dir = b - a;
            dir.Unitize();
            List<StructElem> run = new List<StructElem> { this };
            for (int end = 0; end < 2 && options.MergeAdjacentCurveElements; end++)
            {
                int node = Nodes[end];
                for (StructElem next = RunsOn(node, dir, options); next != null && !run.Contains(next); next = next.RunsOn(node, dir, options))
                {
                    run.Add(next);
                    int far = next.Nodes[0] == node ? 1 : 0;
                    node = next.Nodes[far];
                    if (end == 0)
                        a = next.EndPoint(far);
                    else
                        b = next.EndPoint(far);
                }
            }
            StructPropSec sec = mModel.Database.Sections[m_prop];
            Plane p = OrientationPlane();
            Plane position = new Plane(a, p.YAxis, p.ZAxis);
            IfcProduct product;
            if (options.VerticalElementsAsColumns && Math.Abs(dir.Z) >= Math.Cos(db.ToleranceAngleRadians))
                product = new IfcColumn(group.mStorey, sec.ifcProfile(db, cache), position, a.DistanceTo(b)) { Name = m_sName };
            else
                product = new IfcBeam(group.mStorey, sec.ifcProfile(db, cache), position, a.DistanceTo(b)) { Name = m_sName };
            sec.ifcAssociate(product, db, cache);
            foreach (StructElem e in run)
                e.mProduct = product;
        }
    }
}
