/*
 * Represents a structural surface member in one of two ways: as loops of line IDs, or as a polygon
 * of opening node IDs. Both are resolved through the model database and turned into Rhino
 * geometry. GetFace is the hub: it builds a planar Brep either straight from the node polygon or
 * from the loop lines, with getFaceLines and calcFacePlaneFromLines supplying the curves and the
 * fitted plane. AddToActiveDocument and AddToRhinoLayouts draw that result, and the latter
 * extrudes it by a thickness. InsertNodeOnLine splits a boundary line, RemoveLine cuts the area in
 * two, and InsertNewLineOnBranch keeps neighbouring areas' loops consistent after a split.
 * Geometry is built in model space and is moved by mXformToCAD only just before it is added to a
 * document.
 */
using ZenviNia.Geometry;
using ZenviNia.Ifc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace ZenviNia.Structure
{
    public class StructArea : StructMergeableGeometry, IStructArea, ISerializable
    {
        public class StructAreaAtts : StructAtts
        {
            internal double mSpanAngle;
            internal double mCoefficient;
            public StructAreaAtts() : base()
            {
            }
            public StructAreaAtts(int lowID, string name, int group, System.Drawing.Color col, bool dummy, double spanAng, double coeff) : base(lowID, name, group, col, dummy)
            {
                mSpanAngle = spanAng;
                mCoefficient = coeff;
            }
        }
        public enum POS
        {
            CENT,
            ABOV,
            BELO
        }
        /// <summary>
        /// One closed boundary of the area, held as an ordered list of line IDs looked up in
        /// mModel.Database.Lines; consecutive lines are expected to share end nodes.
        /// </summary>
        internal class FaceLoop : StructObj
        {
            internal List<int> mLines = new List<int>();
            internal FaceLoop() : base()
            {
            }
            internal FaceLoop(List<int> a) : this()
            {
                // The list is kept by reference, not copied, so later edits to the caller's list
                // show up in this loop.
                mLines = a;
            }
            /// <summary>
            /// The copy constructor copies the line IDs into a fresh list, so the two loops can be
            /// edited independently.
            /// </summary>
            internal FaceLoop(FaceLoop a) : base(a)
            {
                int i, c = a.mLines.Count;
                for (i = 0; i < c; i++)
                    mLines.Add(a.mLines[i]);
            }
            public override string ToString()
            {
                string a = base.ToString();
                return a;
            }
        }
        internal int mPropertyID;
        internal double mThickness;
        /// <summary>
        /// Boundary loops; several methods read mFaces[0] as the primary loop and RemoveLine works
        /// only when there is exactly one.
        /// </summary>
        internal List<FaceLoop> mFaces = new List<FaceLoop>();
        /// <summary>
        /// Node IDs used directly as polygon vertices by GetFace; when this list is non-empty it
        /// takes priority over the face loops.
        /// </summary>
        internal List<int> mOpenings = new List<int>();
        internal string mRhinoIDString = "";
        /// <summary>
        /// ID of the extruded solid added by AddToRhinoLayouts, kept separate from the Guid set by
        /// AddToActiveDocument.
        /// </summary>
        internal System.Guid mRhinoID = System.Guid.Empty;
        internal Rhino.Geometry.Vector3d mXAxis, mYAxis;
        internal POS mPosition;
        internal double mAngle;
        internal IfcStructuralSurfaceMember mAnalysisModelStif;
        /// <summary>
        /// Returns a fresh face transformed to CAD coordinates; the outline curve GetFace may
        /// produce when it cannot build a Brep is discarded here.
        /// </summary>
        public Rhino.Geometry.Brep Face { get { Rhino.Geometry.Curve crv = null; Rhino.Geometry.Brep b = GetFace(ref crv); if (b == null) return null; b.Transform(GGRhino.GGRhino.mXformToCAD); return b; } }
        public StructArea() : base()
        { }

        internal StructArea(IStructArea a) : base(a)
        { }
        internal StructArea(int a) : base(a)
        { }
        /// <summary>
        /// Returns a bare area with the same ID and no loops; RemoveLine overwrites the ID and adds
        /// its own loop.
        /// </summary>
        internal virtual StructArea Duplicate()
        {
            return new StructArea(mID);
        }
        internal static StructArea Parse(string str, StructureAnalysisModel model)
        {
            return null;
        }

        public override string ToString()
        {
            string a = base.ToString();
            return a;
        }
        /// <summary>
        /// Returns a planar Brep for the area, or null. On failure, curve may be set to the
        /// boundary so callers can still draw an outline. The result is in model coordinates.
        /// </summary>
        internal virtual Rhino.Geometry.Brep GetFace(ref Rhino.Geometry.Curve curve)
        {
            double tol = 0.0001;
            // Opening path: the node IDs are taken in order as polygon vertices, using each node's
            // LocalPoint.
            if (mOpenings.Count > 0)
            {
                Rhino.Geometry.Polyline pline = new Rhino.Geometry.Polyline();
                for (int k = 0; k < mOpenings.Count; k++)
                {
                    Rhino.Geometry.Polyline inner = pline;
                    Rhino.Geometry.Point3d pt = mModel.Database.Nodes[mOpenings[k]].LocalPoint;
                    inner.Add(pt);
                }
                // Closes the polygon only when the first and last IDs differ. For example, the IDs
                // 3,4,5,6 give five points, with point 3 repeated at the end.
                if (mOpenings[mOpenings.Count - 1] != mOpenings[0])
                    pline.Add(pline[0]);
                Rhino.Geometry.PolylineCurve pc = new Rhino.Geometry.PolylineCurve(pline);
                // For a planar polygon, CreatePlanarBreps builds the face. If that fails, the
                // polyline is returned through curve.
                if (pc.TryGetPlane(out Rhino.Geometry.Plane pln))
                {
                    Rhino.Geometry.Brep[] breps = Rhino.Geometry.Brep.CreatePlanarBreps(pc, tol);
                    if (breps == null)
                    {
                        curve = pc;
                        return null;
                    }
                    return breps[0];
                }
                // A non-planar polygon falls back to corner points: five points (four corners plus
                // the closing one) give a quad, and four give a triangle. Any other count drops
                // through to the line-based path below.
                if (pline.Count == 5)
                    return Rhino.Geometry.Brep.CreateFromCornerPoints(pline[0], pline[1], pline[2], pline[3], tol);
                else if (pline.Count == 4)
                    return Rhino.Geometry.Brep.CreateFromCornerPoints(pline[0], pline[1], pline[2], tol);
            }

            // Line-based path: any missing line makes getFaceLines return null, and then no face
            // is built.
            List<StructLine> lines = getFaceLines();
            if (lines == null || lines.Count == 0)
                return null;
            List<Rhino.Geometry.Curve> pcs = new List<Rhino.Geometry.Curve>();
            // Fills pcs with the reference curves and returns the plane fitted through them.
            Rhino.Geometry.Plane pln0 = calcFacePlaneFromLines(ref pcs);
            int i, cnt = pcs.Count;
            for (i=0; i < cnt; i++)
            {
                Rhino.Geometry.Curve c = pcs[i];
                bool ok = false;
                // Each curve that strays more than tol from the fitted plane is replaced by its
                // projection onto that plane. Lines are tested at both ends, arcs also at their
                // middle, and other curves with IsInPlane.
                if (c.IsLinear())
                {
                    if (pln0.DistanceTo(c.PointAtStart) > tol)
                        ok = true;
                    else if (pln0.DistanceTo(c.PointAtEnd) > tol)
                        ok = true;
                }
                else if (c.IsArc())
                {
                    if (pln0.DistanceTo(c.PointAtStart) > tol)
                        ok = true;
                    else if (pln0.DistanceTo(c.PointAtEnd) > tol)
                        ok = true;
                    else if (pln0.DistanceTo(c.PointAt(c.Domain.Mid)) > tol)
                        ok = true;
                }
                else if (!c.IsInPlane(pln0, tol))
                    ok = true;
                if (ok)
                {
                    Rhino.Geometry.NurbsCurve nc = c.ToNurbsCurve();
                    Rhino.Geometry.Transform xf = Rhino.Geometry.Transform.PlanarProjection(pln0);
                    nc.Transform(xf);
                    pcs[i] = nc;
                }
            }

            // The projected curves are joined into closed boundaries before the planar faces are
            // built.
            Rhino.Geometry.Curve[] pcs2 = Rhino.Geometry.Curve.JoinCurves(pcs, tol);
            cnt = pcs2.GetUpperBound(0);
            Rhino.Geometry.Brep[] breps2 = Rhino.Geometry.Brep.CreatePlanarBreps(new Rhino.Collections.CurveList(pcs2));
            // When several separate faces come out, only the first is kept and a message reports
            // it.
            if (breps2 != null && breps2.GetUpperBound(0) >= 0)
            {
                if (breps2.Length > 1)
                    ggBasic.printMessage("Surface " + mID.ToString() + " has planar surface with multiple closed polysurfaces.  Only first boundary used");
                return breps2[0];
            }
            ggBasic.printMessage("Surface " + mID.ToString() + " has non-planer surface that cannot be represented in Rhino");

            // When no face could be made, the first joined curve is handed back so that
            // AddToActiveDocument can still draw an outline.
            if (pcs2.GetUpperBound(0) >= 0)
                curve = pcs2[0];
            return null;
        }
        /// <summary>
        /// Replaces this area's drawing in doc. The face is added when GetFace succeeds, otherwise
        /// the outline curve. The new object's ID goes to Guid, and false is returned when neither
        /// could be built.
        /// </summary>
        internal bool AddToActiveDocument(Rhino.RhinoDoc doc)
        {
            deleteObj(doc);
            Rhino.Geometry.Curve curve = null;
            Rhino.Geometry.Brep face = GetFace(ref curve);
            Rhino.DocObjects.ObjectAttributes attr = doc.CreateDefaultAttributes();
            // Objects are named with the model prefix plus "Area_" and the ID. The user string
            // stores the area's ToString text.
            attr.Name = StructureAnalysisModel.prefix + "Area_" + mID.ToString();
            attr.SetUserString(StructureAnalysisModel.ObjectUserKey, ToString());
            attr.LayerIndex = StructureModel.RhinoContext.mLayer3DAreas.LayerIndex;
            if (face != null)
            {
                face.Transform(GGRhino.GGRhino.mXformToCAD);
                Guid = doc.Objects.AddBrep(face, attr);
                return true;
            }
            else if (curve != null)
            {
                curve.Transform(GGRhino.GGRhino.mXformToCAD);
                Guid = doc.Objects.AddCurve(curve, attr);
                return true;
            }
            ggBasic.printMessage("Could not draw area " + mID.ToString() + ":  " + ToString());
            return false;
        }
        /// <summary>
        /// Draws the area as a solid extruded from its face along the face normal. Returns true
        /// only when a positive thickness is found and the Brep is added.
        /// </summary>
        internal virtual bool AddToRhinoLayouts(Rhino.RhinoDoc doc)
        {
            deleteRhinoObject();
            Rhino.Geometry.Curve crv = null;
            Rhino.Geometry.Brep b = GetFace(ref crv);
            if (b == null)
                return false;
            double thickness = 0;
            int layer = StructureModel.RhinoContext.mLayer3DAreas.LayerIndex;
            // Thickness comes from mThickness when positive, otherwise from the 2D property
            // mPropertyID. With the by-layer option on, the layer also comes from that property.
            if (mThickness > 0)
                thickness = mThickness;
            else if (mPropertyID > 0)
            {
                Props.Struct2DProp p = mModel.Database.S2Dpropes[mPropertyID];
                if (p != null)
                {
                    if (StructureModel.Options.optDraw3DbyLayer)
                        layer = p.get3DLayer(doc);
                    thickness = p.mThickness;
                }
            }

            if ((b != null && thickness > 0))
            {
                Rhino.DocObjects.ObjectAttributes attr = doc.CreateDefaultAttributes();
                attr.Name = StructureAnalysisModel.prefix + "Area_" + mID.ToString();
                attr.SetUserString(StructureAnalysisModel.ObjectUserKey, ToString());
                attr.LayerIndex = layer;
                // The normal is taken at the middle of the first face's parameter domain, so a
                // face whose normal varies extrudes in that single direction.
                Rhino.Geometry.Vector3d norm = b.Faces[0].NormalAt(b.Faces[0].Domain(0).Mid, b.Faces[0].Domain(1).Mid);
                norm.Unitize();
                // The document tolerance is scaled by mScaleFromCAD because the Brep is still in
                // model units; it is moved to CAD space only afterwards.
                b = Geometry.BasicOpenNurbs.ExtrudeDistToBrep(b, thickness * norm, true, doc.ModelAbsoluteTolerance * GGRhino.GGRhino.mScaleFromCAD);
                b.Transform(GGRhino.GGRhino.mXformToCAD);
                mRhinoID = doc.Objects.AddBrep(b, attr);
                if (mRhinoID == System.Guid.Empty)
                {
                    ggBasic.printMessage("Could not add Area " + mID.ToString());
                    return false;
                }
                return true;
            }
            else if (mRhinoID == System.Guid.Empty)
            {
                ggBasic.printMessage("Could not add Area " + mID.ToString());
                return false;
            }
            return false;
        }
        /// <summary>
        /// Removes the solid recorded in mRhinoID from the active document. It reports success when
        /// no document is open.
        /// </summary>
        internal bool deleteRhinoObject()
        {
            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            if (doc == null)
                return true;
            return doc.Objects.Delete(mRhinoID, true);
        }
        /// <summary>
        /// Stores the mesh angle in degrees. Without a valid axis, meshSpacing is stored as is.
        /// With a valid axis, the angle from the plane's X axis to that axis, about its Z axis, is
        /// converted from radians to degrees and meshSpacing is added.
        /// </summary>
        internal bool ChangeMeshSpacing(Rhino.Geometry.Vector3d xAxis, double meshSpacing)
        {
            mAngle = meshSpacing;
            if (xAxis.IsValid)
            {
                Rhino.Geometry.Plane pln = getPlane();
                Rhino.Geometry.Vector3d axis = xAxis;
                axis.Unitize();
                mAngle = Geometry.BasicOpenNurbs.calcAngleBetweenVectors(pln.ZAxis, pln.XAxis, axis) * 180 / Math.PI + meshSpacing;
            }
            return true;
        }
        internal Rhino.Geometry.Plane getPlane()
        {
          throw new Exception("GH Def mixup;  Should only be Face or Curve");
        }

        /// <summary>
        /// True as soon as any line ID of any existing loop appears in loop. Sharing a single line
        /// is enough; the loops do not have to match.
        /// </summary>
        internal bool LoopExists(List<int> loop)
        {
            int i, fc = mFaces.Count;
            for (i=0; i < fc;i++)
            {
                FaceLoop f = mFaces[i];
                if (f != null)
                {
                    int j, cnt = f.mLines.Count;
                    for (j = 0; j < cnt; j++)
                        if (loop.Contains(f.mLines[j]))
                            return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Collects the StructLine objects of every loop in loop order. Returns null if any ID is
        /// missing, after a message for each missing ID.
        /// </summary>
        internal List<StructLine> getFaceLines()
        {
            int i;
            int tot = 0, err = 0, fc = mFaces.Count;
            List<StructLine> lines = new List<StructLine>();
            for (i=0; i< fc; i++)
            {
                FaceLoop f = mFaces[i];
                if (f != null)
                {
                    List<int> al = f.mLines;
                    if (al != null)
                    {
                        int j, cnt = al.Count;
                        for (j = 0; j < cnt; j++)
                        {
                            // tot counts every ID visited, so the extra message fires only when
                            // every lookup failed. For example, with 4 IDs and 4 missing, err ==
                            // tot; with 4 IDs and 1 missing, only the per-line message appears.
                            tot++;
                            StructLine l = mModel.Database.Lines[al[j]];
                            if (l == null)
                            {
                                ggBasic.printMessage(ggBasic.getMessage("BA17") + al[j].ToString() + " on area " + mID.ToString() + ggBasic.getMessage("BC"));
                                err++;
                            }
                            lines.Add(l);
                        }
                    }
                }
            }
            if (err == tot) ggBasic.printMessage(ggBasic.getMessage("BA16") + mID.ToString() + ggBasic.getMessage("D1"));
            if (err > 0) return null;
            return lines;
        }
        /// <summary>
        /// Walks a closed chain of lines and returns its node IDs, with the start node repeated at
        /// the end (fc lines give fc+1 entries). Returns null when a node is missing, lines do not
        /// connect, or the chain does not close. Needs at least two lines.
        /// </summary>
        internal int[] getFaceNodeIDs(List<StructLine> lines)
        {
            int i;
            int fc = lines.Count;
            int[] nodes = new int[fc + 1];
            bool ok = true;
            int nodea = lines[0].mNodeIDs[0], nodeb, nodec;
            if (mModel.Database.Nodes[nodea] == null)
            {
                ggBasic.printMessage(ggBasic.getMessage("BA15") + nodea.ToString() + ggBasic.getMessage("BC3") + lines[0].mID.ToString() + ggBasic.getMessage("D1"));
                ok = false;
            }
            nodes[0] = nodea;
            nodeb = lines[0].mNodeIDs[1];
            if (mModel.Database.Nodes[nodeb] == null)
            {
                ggBasic.printMessage(ggBasic.getMessage("BA15") + nodeb.ToString() + ggBasic.getMessage("BC3") + lines[0].mID.ToString() + ggBasic.getMessage("D1"));
                ok = false;
            }
            nodes[1] = nodeb;
            // Orients the first line: if lines[1] does not touch its second node, the ends are
            // swapped so nodes[1] is the node shared with the next line.
            if (lines[1].mNodeIDs[0] != nodeb && lines[1].mNodeIDs[1] != nodeb)
            {
                nodec = nodeb;
                nodes[1] = nodes[0];
                nodes[0] = nodec;
            }
            // For a three-point arc, the middle node is only checked for existence; it is not
            // added to the result.
            if (lines[0].mLineType == StructLine.LINETYPE.ARC_THIRD_PT)
            {
                nodec = lines[0].mNodeIDs[2];
                if (mModel.Database.Nodes[nodec] == null)
                {
                    ggBasic.printMessage(ggBasic.getMessage("BA15") + nodec.ToString() + ggBasic.getMessage("BC3") + lines[0].mID.ToString() + ggBasic.getMessage("D1"));
                    ok = false;
                }
            }
            // Each later line must touch the previous node, and its other end becomes the next
            // node. Example: lines (1,2),(3,2),(3,1) give 1,2 then 3 (via the second line's end 1)
            // then 1, so nodes is {1,2,3,1} and the chain closes.
            for (i = 1; i <= fc - 1; i++)
            {
                nodea = lines[i].mNodeIDs[0];
                nodeb = lines[i].mNodeIDs[1];
                if (nodea == nodes[i])
                {
                    if (mModel.Database.Nodes[nodeb] == null)
                    {
                        ggBasic.printMessage(ggBasic.getMessage("BA15") + nodeb.ToString() + ggBasic.getMessage("BC3") + lines[i].mID.ToString() + ggBasic.getMessage("D1"));
                        ok = false;
                    }
                    else
                        nodes[i + 1] = nodeb;
                }
                else if (nodeb == nodes[i])
                {
                    if (mModel.Database.Nodes[nodea] == null)
                    {
                        ggBasic.printMessage(ggBasic.getMessage("BA15") + nodea.ToString() + ggBasic.getMessage("BC3") + lines[i].mID.ToString() + ggBasic.getMessage("D1"));
                        ok = false;
                    }
                    else
                        nodes[i + 1] = nodea;
                }
                else
                {
                    ggBasic.printMessage(ggBasic.getMessage("BA13") + lines[i-1].mID.ToString() + ggBasic.getMessage("BC3") + lines[i].mID.ToString() + ggBasic.getMessage("BC3") + mID.ToString() + ggBasic.getMessage("BY"));
                    ok = false;
                }
            }
            if (nodes[0] != nodes[fc])
            {
                ggBasic.printMessage(ggBasic.getMessage("BA28") + mID.ToString() + ggBasic.getMessage("BY8"));
                return null;
            }
            if (ok) return nodes;
            return null;
        }
        /// <summary>
        /// Appends every loop line's reference curve to pcurves, which the caller owns and reads
        /// back. Returns a plane fitted through the curves' midpoints, or Plane.Unset when fewer
        /// than three points are gathered.
        /// </summary>
        internal Rhino.Geometry.Plane calcFacePlaneFromLines(ref List<Rhino.Geometry.Curve> pcurves)
        {
            int i;
            int cnt = mFaces.Count;
            if (cnt > 0)
            {
                int fc = cnt;
                List<Rhino.Geometry.Point3d> pnts = new List<Rhino.Geometry.Point3d>(fc);
                Rhino.Geometry.Curve c = null;
                for (i = 0; i < fc; i++)
                {
                    FaceLoop f = mFaces[i];
                    if (f != null && f.mLines != null)
                    {
                        int j, lc = f.mLines.Count;
                        for (j = 0; j < lc; j++)
                        {
                            c = mModel.Database.Lines[f.mLines[j]].referenceCurve();
                            if (c != null)
                            {
                                pnts.Add(c.PointAt(c.Domain.Mid));
                                pcurves.Add(c);
                            }
                        }
                    }
                }
                // The last curve's end points are added so that even one curve yields three
                // points. Example: a single arc gives its midpoint, start and end.
                if (c != null)
                {
                    pnts.Add(c.PointAtStart);
                    pnts.Add(c.PointAtEnd);
                }
                if (pnts.Count >= 3)
                {
                    Rhino.Geometry.Plane pln;
                    Rhino.Geometry.Plane.FitPlaneToPoints(pnts, out pln);
                    return pln;
                }
            }
            return Rhino.Geometry.Plane.Unset;
        }
        /// <summary>
        /// Splits the area's boundary line nearest pt at node nodeID, creating line newLineID for
        /// the second part, and updates every other area that uses the split line. Returns false
        /// without changes when a loop line is missing or any line already ends at nodeID.
        /// </summary>
        internal bool InsertNodeOnLine(int nodeID, Rhino.Geometry.Point3d pt, int newLineID)
        {
            int j, fc = mFaces.Count - 1;
            for (j = 0; j <= fc; j++)
            {
                int i;
                FaceLoop f = mFaces[j];
                if (f != null)
                {
                    int cnt = f.mLines.Count;
                    for (i = 0; i < cnt; i++)
                    {
                        StructLine l = mModel.Database.Lines[f.mLines[i]];
                        if (l == null)
                        {
                            ggBasic.printMessage(ggBasic.getMessage("BA14") + f.mLines[i].ToString() + ggBasic.getMessage("BA28") + mID.ToString() + ggBasic.getMessage("D6"));
                            return false;
                        }
                        if (l.mNodeIDs[0] == nodeID || l.mNodeIDs[1] == nodeID)
                            return false;
                    }
                }
            }

            // The nearest-line search starts from the first line of the first loop, so mFaces[0]
            // must exist and be non-empty.
            StructLine first = mModel.Database.Lines[mFaces[0].mLines[0]];
            int loop = 0, line = 0;
            double dist = 0.0;
            Rhino.Geometry.Curve crv = first.referenceCurve();
            crv.ClosestPoint(pt, out dist);
            double mindist = pt.DistanceTo(crv.PointAt(dist));
            for (j = 0; j <= fc; j++)
            {
                FaceLoop f = mFaces[j];
                if (f != null)
                {
                    int i, cnt = f.mLines.Count;
                    for (i = 0; i < cnt; i++)
                    {
                        crv = mModel.Database.Lines[f.mLines[i]].referenceCurve();
                        // The distance is measured to the closest point on each reference curve;
                        // ties keep the earlier line.
                        crv.ClosestPoint(pt, out dist);
                        double d = crv.PointAt(dist).DistanceTo(pt);
                        if (d < mindist)
                        { mindist = d; loop = j; line = i; }
                    }
                }
            }
            StructLine l1 = mModel.Database.Lines[mFaces[loop].mLines[line]];
            FaceLoop old = mFaces[loop];
            int cnt2 = old.mLines.Count - 1;
            StructLine newLine;
            // The next line in the loop, wrapping to the first after the last, decides which end
            // of l1 moves to the new line, so the new line stays next to its neighbour.
            if (line == cnt2)
                newLine = mModel.Database.Lines[old.mLines[0]];
            else
                newLine = mModel.Database.Lines[old.mLines[line + 1]];
            StructLine l2;
            // If the next line touches l1's second end, l2 runs from the new node to that end and
            // l1 ends at the new node. Otherwise the same is done with l1's first end. Either way
            // l2 copies l1's other data and its third node is cleared to 0.
            if (newLine.mNodeIDs[0] == l1.mNodeIDs[1] || newLine.mNodeIDs[1] == l1.mNodeIDs[1])
            {
                l2 = new StructLine(l1);
                l2.mID = newLineID;
                l2.mNodeIDs = new int[3] { nodeID, l1.mNodeIDs[1], 0 };
                l1.mNodeIDs[1] = nodeID;
            }
            else
            {
                l2 = new StructLine(l1);
                l2.mID = newLineID;
                l2.mNodeIDs = new int[3] { nodeID, l1.mNodeIDs[0], 0 };
                l1.mNodeIDs[0] = nodeID;
            }
            mModel.Database.Lines.Add(l2);
            List<int> vals = new List<int>();
            vals.Add(l1.mID);
            vals.Add(newLineID);
            int k;
            // Other areas sharing the split line get the same pair of line IDs, in order from the
            // end of l1 away from the new node. This area is skipped here because its loop is
            // rebuilt just below.
            int far = l1.mNodeIDs[0] == nodeID ? l1.mNodeIDs[1] : l1.mNodeIDs[0];
            // The loops before and after mID treat area IDs as indexes into
            // StructuralSurfaceMembers, up to its Last index.
            for (k=0; k < mID; k++)
            {
                StructArea a1 = mModel.Database.StructuralSurfaceMembers[k];
                if (a1 != null)
                    a1.InsertNewLineOnBranch(l1.mID, vals, far);
            }
            fc = mModel.Database.StructuralSurfaceMembers.Last;
            for (k = mID+1; k <= fc; k++)
            {
                StructArea a1 = mModel.Database.StructuralSurfaceMembers[k];
                if (a1 != null)
                    a1.InsertNewLineOnBranch(l1.mID, vals, far);
            }
            // Rebuilds the split loop with newLineID placed right after the split line; the other
            // loops stay as they are.
            List<int> temp = new List<int>(mFaces.Count + 1);
            k = 0;
            for (; k <= line; k++)
                temp.Add(old.mLines[k]);
            temp.Add(newLineID);
            for (int i = old.mLines.Count; k < i; k++)
                temp.Add(old.mLines[k]);
            mFaces[loop] = new FaceLoop(temp);
            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            if (doc != null)
            {
                // Redraws both halves in the active document after their node IDs have changed.
                l2.modify(doc);
                l1.modify(doc);
            }
            return true;
        }
        /// <summary>
        /// Replaces lineID in each loop with the lines in vals, ordered so that they start at the
        /// end touching the preceding line. Each changed area is redrawn in the active document.
        /// The result is false in every case.
        /// </summary>
        internal bool InsertNewLineOnBranch(int lineID, List<int> vals, int node)
        {
            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            int j, k = vals.Count;
            int fc = mFaces.Count;
            for (j = 0; j < fc; j++)
            {
                List<int> temp = new List<int>(k + fc);
                FaceLoop f = mFaces[j];
                int cnt = f.mLines.Count;
                int line = 0;
                // temp is assigned only when lineID is found, so loops without it keep their
                // original list.
                while (line < cnt)
                {
                    if (f.mLines[line] == lineID)
                    {
                        bool rev = true;
                        StructLine l;
                        // The preceding line wraps to the last line of the loop when lineID is
                        // first.
                        if (line == 0)
                            l = mModel.Database.Lines[f.mLines[f.mLines.Count - 1]];
                        else
                            l = mModel.Database.Lines[f.mLines[line - 1]];
                        if (l == null)
                        {
                            ggBasic.printMessage(ggBasic.getMessage("BA20") + mID.ToString() + ggBasic.getMessage("D6"));
                            return false;
                        }
                        // vals runs from the end at node onward. If the preceding line touches
                        // node, vals is inserted as given; otherwise it is reversed. Example: vals
                        // [l1,new] with the previous line at node gives ...,l1,new,...
                        if (l.mNodeIDs[0] == node || l.mNodeIDs[1] == node)
                            rev = false;
                        if (rev)
                        {
                            for (int a = k - 1; a >= 0; a--)
                                temp.Add(vals[a]);
                        }
                        else
                        {
                            for (int a = 0; a < k; a++)
                                temp.Add(vals[a]);
                        }
                        // Copies the rest of the loop; the extra increment after the block then
                        // moves line past cnt and ends the scan of this loop.
                        line++;
                        while (line < cnt)
                            temp.Add(f.mLines[line++]);
                        f.mLines = temp;
                        if (doc != null)
                            AddToActiveDocument(doc);
                    }
                    else
                        temp.Add(f.mLines[line]);
                    line++;
                }
            }
            return false;
        }
        /// <summary>
        /// Cuts a single-loop area in two along a new line newLineID between nodes oldID and n.
        /// This area keeps one part, and a duplicate with ID newAreaID gets the other. Returns null
        /// for more than one loop, a missing line, or when both nodes are not found.
        /// </summary>
        internal StructArea RemoveLine(int oldID, int n, int newLineID, int newAreaID)
        {
            int i, cnt = mFaces.Count;
            if (cnt != 1)
                return null;
            i = 0;
            List<int> temp = new List<int>();
            List<int> old = new List<int>();
            FaceLoop f = mFaces[0];
            int fc = f.mLines.Count - 1;
            // Only lines before the last are scanned for the first node, but the inner searches
            // for the second node run to the end of the loop.
            while (i < fc)
            {
                StructLine l = mModel.Database.Lines[f.mLines[i++]];
                if (l == null)
                {
                    ggBasic.printMessage(ggBasic.getMessage("BA2") + f.mLines[i - 1].ToString() + ggBasic.getMessage("BA28") + mID.ToString() + ggBasic.getMessage("D1"));
                    return null;
                }
                temp.Add(l.mID);
                // Lines up to and including the first line that touches either node stay in this
                // area. Lines from there until one touching the other node go to the new area,
                // which is closed by newLineID.
                if (l.mNodeIDs[0] == oldID || l.mNodeIDs[1] == oldID)
                {
                    int j = i;
                    cnt = f.mLines.Count;
                    while (j < cnt)
                    {
                        l = mModel.Database.Lines[f.mLines[j++]];
                        if (l == null)
                        {
                            ggBasic.printMessage(ggBasic.getMessage("BA2") + f.mLines[j - 1].ToString() + ggBasic.getMessage("BA28") + mID.ToString() + ggBasic.getMessage("D1"));
                            return null;
                        }
                        old.Add(l.mID);
                        // Example: loop [A(1,2),B(2,3),C(3,4),D(4,1)] with oldID 2 and n 4. A
                        // stays and B, C move out, so this area becomes [A,new,D] and the new area
                        // gets [B,C,new].
                        if (l.mNodeIDs[0] == n || l.mNodeIDs[1] == n)
                        {
                            temp.Add(newLineID);
                            old.Add(newLineID);
                            while (j < cnt)
                                temp.Add(f.mLines[j++]);
                            f.mLines = temp;
                            StructArea newA = (StructArea)this.Duplicate();
                            newA.mID = newAreaID;
                            newA.mFaces.Add(new FaceLoop(old));
                            return newA;
                        }
                    }
                    // The second node was not on the rest of the loop, so the outer scan stops and
                    // null is returned after the message.
                    break;
                }
                else if (l.mNodeIDs[0] == n || l.mNodeIDs[1] == n)
                {
                    int j = i;
                    int count = f.mLines.Count;
                    while (j < count)
                    {
                        l = mModel.Database.Lines[f.mLines[j++]];
                        if (l == null)
                        {
                            ggBasic.printMessage(ggBasic.getMessage("BA2") + f.mLines[j - 1].ToString() + ggBasic.getMessage("BA28") + mID.ToString() + ggBasic.getMessage("D1"));
                            return null;
                        }
                        old.Add(l.mID);
                        if (l.mNodeIDs[0] == oldID || l.mNodeIDs[1] == oldID)
                        {
                            temp.Add(newLineID);
                            old.Add(newLineID);
                            while (j < count)
                                temp.Add(f.mLines[j++]);
                            f.mLines = temp;
                            StructArea newA = (StructArea)this.Duplicate();
                            newA.mID = newAreaID;
                            newA.mFaces.Add(new FaceLoop(old));
                            return newA;
                        }
                    }
                    break;
                }
            }
            // Reached when neither node occurs on the scanned lines, or when the second node was
            // not found after the first.
            ggBasic.printMessage(ggBasic.getMessage("BA11") + mID.ToString() + ggBasic.getMessage("BA19") + oldID.ToString() + ggBasic.getMessage("BM") + n.ToString());
            return null;
        }
    }
}
