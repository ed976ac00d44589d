/*
 * Static entry points that create, look up, copy, bake into a Rhino document and release
 * structural-model objects in one shared current model held in mModel. These objects include
 * nodes, points, beams, lines, finite elements, sections, materials, load cases and stages.
 * changeDatabase and closeDatabase select or drop that current model among the per-document models
 * kept in mModels, so every other method acts on whichever model was selected last. Allocation
 * methods convert CAD coordinates into model units, find or create coincident nodes through the
 * model database, and raise node use counts; release methods remove the records again. Many create
 * and export methods first run a licence check that throws when the licence is not valid, and the
 * bake methods clean the Rhino context before drawing elements together with their nodes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Windows.Forms;
using System.Linq;

using Rhino;
using Rhino.Geometry;

using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.Props;
using ZenviNia.Geometry;

namespace ZenviNia
{
	/// <summary>
	/// Every member is static, so callers never need an instance; all state lives in mModel and
	/// mModels.
	/// </summary>
	public class ggGHUtil
	{
		/// <summary>
		/// Collects, for one polyline, a group of element IDs whose points lie within tolerance of
		/// it, plus a matching list of node IDs, then prints how many groups formed. A group opens
		/// on the first successful addElement after construction or reset, and later hits go into
		/// that same group until reset is called.
		/// </summary>
		internal class FaceNodeOrderCheck
		{
			internal Rhino.Geometry.PolylineCurve mCurve ;
			private double mTol ;
			internal List<List<int>> mElementLists = new List<List<int>>() ;
			internal List<List<int>> mNodeLists = new List<List<int>>() ;
			/// <summary>
			/// -1 means no group is open; the next matching addElement opens a new group in both
			/// lists at the same index.
			/// </summary>
			private int mCurrent = -1;
			internal FaceNodeOrderCheck(PolylineCurve curve, double tol)
			{
				this.mTol = tol ;
				this.mCurve = curve ;
			}
			internal bool reset()
			{
				this.mCurrent = -1 ;
				return true ;
			}
			/// <summary>
			/// Returns false without recording anything when ClosestPoint fails, which happens when
			/// pt is farther than mTol from the curve.
			/// </summary>
			internal bool addElement(int elementID, Point3d pt)
			{
				double t ;
				if (this.mCurve.ClosestPoint(pt, out t, this.mTol))
				{
					if (this.mCurrent == -1)
					{
						this.mNodeLists.Add(new List<int>());
						this.mCurrent = this.mNodeLists.Count-1 ;
						this.mElementLists.Add(new List<int>()) ;
					}
					this.mElementLists[this.mCurrent].Add(elementID) ;
					return true ;
				}
				return false ;
			}
			/// <summary>
			/// Appends to the currently open group, so it expects an addElement that returned true
			/// since the last reset.
			/// </summary>
			internal bool addNode(int nodeID)
			{
				this.mNodeLists[this.mCurrent].Add(nodeID) ;
				return true ;
			}
			/// <summary>
			/// Zero groups and exactly one group each print a single fixed message; two or more
			/// print the count and then one line per group as "index : element IDs : node IDs :",
			/// each ID followed by ", ".
			/// </summary>
			internal bool report()
			{
				if (this.mNodeLists.Count < 1)
				{
					RhinoApp.Write("All face nodes in same order");
					return true ;
				}
				if (this.mNodeLists.Count == 1)
				{
					RhinoApp.Write("Face nodes different order; should all be in direction parrallel to element axis");
					return true ;
				}
				RhinoApp.Write("Face node orders: " + this.mNodeLists.Count.ToString() + ".");
				for (int i = 0; i < this.mNodeLists.Count; i++)
				{
					string sb = "", sa = "" ;
					List<int> temp = this.mNodeLists[i];
					for (int j = 0; j < temp.Count; j++)
						sa += temp[j].ToString() + ", " ;
					temp = this.mElementLists[i] ;
					for (int j = 0; j < temp.Count; j++)
						sb += temp[j].ToString() + ", " ;
					RhinoApp.Write(i.ToString() + " : " + sb + " : " + sa + " : ");
				}
				return true ;
			}
		}
		/// <summary>
		/// One model per database ID; mModel is the model every other static method here reads and
		/// writes.
		/// </summary>
		internal static List<StructureAnalysisModel> mModels = new List<StructureAnalysisModel>();
		/// <summary>
		/// The initial model is not in mModels until changeDatabase selects or creates one.
		/// </summary>
		internal static StructureAnalysisModel mModel = new StructureAnalysisModel();
		/// <summary>
		/// Cleared before any message box appears, so the licence message is shown at most once per
		/// session even when suppressed.
		/// </summary>
		private static bool mShowLicense = true ;
		/// <summary>
		/// Compared in allocateFE with each corner angle returned by calcAngleBetweenVectors to
		/// decide whether a quad is skewed.
		/// </summary>
		private static double mSkewAngleLimit = 2.705260340591211;
		/// <summary>
		/// The flag is cleared even when bSuppressLicense hides the message box.
		/// </summary>
		private static void showLicenseMessage()
		{
			mShowLicense = false ;
			if (!StructureAnalysisModel.bSuppressLicense)
				MessageBox.Show(GGL.lic() + GGL.title + NA.l23733, "ZenviNia", MessageBoxButtons.OK);
		}
		/// <summary>
		/// Forwards to a static flag on StructureAnalysisModel, so the setting applies to all
		/// models at once.
		/// </summary>
		public static bool LicenseSuppression { get { return StructureAnalysisModel.bSuppressLicense; } set { StructureAnalysisModel.bSuppressLicense = value ; } }
		/// <summary>
		/// Linear search by dbID; a hit just makes that model current. On a miss a new model
		/// flagged bRhinoDoc is created with this ID, stored and made current, so a second call
		/// with the same ID returns the same model.
		/// </summary>
		public static void changeDatabase(UInt64 id )
		{
			for(int i = 0 ; i < mModels.Count ; i++)
			{
				if (mModels[i].dbID == id)
				{
					mModel = mModels[i] ;
					return ;
				}
			}
			mModel = new StructureAnalysisModel();
			mModel.bRhinoDoc = true ;
			mModel.dbID = id ;
			mModels.Add(mModel) ;
		}
		/// <summary>
		/// Closes the first model with this ID against the active document and removes it from the
		/// list; mModel itself is not reassigned here, so changeDatabase is what selects another
		/// current model.
		/// </summary>
		public static void closeDatabase(UInt64 id )
		{
			RhinoDoc doc = RhinoDoc.ActiveDoc ;
			for(int i = 0 ; i < mModels.Count ; i++)
			{				
				if (mModels[i].dbID == id)
				{
					mModels[i].close(doc, false);
					mModels.RemoveAt(i) ;
					return ;
				}
			}
		}
		/// <summary>
		/// Shows the message box once if still pending, then throws with the licence manager's
		/// message plus fixed text; a valid status returns silently.
		/// </summary>
		private static void checkLicense()
		{
			string msg = "" ;
			LicenseManager.Status status = LicenseManager.Instance.checkLicense(ref msg);
			if (status != LicenseManager.Status.Valid)
			{
				if (mShowLicense)
					showLicenseMessage();
				throw new Exception(msg + GGL.n451901 + GGL.title);					
			}
		}
		/// <summary>
		/// Same pattern as checkLicense but for the profile licence, used by the transform methods
		/// and the geometry-based allocateSection.
		/// </summary>
		private static void checkProfileLicense()
		{
			string msg = "" ;
			LicenseManager.Status status = LicenseManager.Instance.checkProfileLicense(ref msg);
			if (status != LicenseManager.Status.Valid)
			{
				if (mShowLicense)
					showLicenseMessage();
				throw new Exception(msg + GGL.n451886 + GGL.title);					
			}
		}
		/// <summary>
		/// Returns one plane per requested ID in the same order; IDs with no element give
		/// Plane.Unset, so indices in the result line up with the input.
		/// </summary>
		public static List<Rhino.Geometry.Plane> getOrientations(List<int> elements)
		{
			List<Rhino.Geometry.Plane> ls = new List<Rhino.Geometry.Plane>(elements.Count) ;
			for (int i=0 ; i < elements.Count ; i++)
			{
				StructElem se = mModel.Database.Elements[elements[i]] ;
				Rhino.Geometry.Plane pl = se == null ? Rhino.Geometry.Plane.Unset : se.OrientationPlane() ;
				ls.Add(pl) ;
			}
			return ls ;
		}
		public static List<List<string>> ModelDecompose(List<ZenviNia.Structure.StructNode> nodes, List<IStructBeam> linElems, List<IStructFiniteElement> finElems, List<StructMaterial> mats,
			List<StructPropSec> sps, List<ZenviNia.Structure.Props.Struct2DProp> aps, List<ZenviNia.Structure.StructLists.StructList> lists, List<StructLoadCase> tasks, List<ZenviNia.Structure.StructLoads.StructLoadCaseCombination> combinations)
		{
			return mModel.GetModelLists(nodes, linElems, finElems, mats, sps, aps, lists, tasks, combinations); 
		}
		public static ZenviNia.Structure.StructNode RetrieveNode(int index)
		{
			return mModel.Database.Nodes[index] ;
		}
		/// <summary>
		/// Uses default conversion options and returns the database without writing a file.
		/// </summary>
		public static ZenviNia.Ifc.DatabaseIfc ExportToIFC(ModelView modelView)
		{
			checkLicense();
			return mModel.ToDatabaseIfc(modelView, new StructureAnalysisModel.ConvertToIfcOptions()) ;
		}
		/// <summary>
		/// The IFC database is built before the path is checked; an empty path asks the user for
		/// one, and cancelling returns false without writing.
		/// </summary>
		public static bool ExportToIFC(ModelView modelView, string path, StructureAnalysisModel.ConvertToIfcOptions options)
		{
			checkLicense();
			DatabaseIfc db = mModel.ToDatabaseIfc(modelView, options) ;
			if (string.IsNullOrEmpty(path))
			{
				path = UtilityIFC.SeekSavePath();
				if (string.IsNullOrEmpty(path))
					return false ;
			}
			return db.WriteFile(path) ;
		}
		/// <summary>
		/// With append the current model receives the data, otherwise a new empty one does; either
		/// way it ends up as mModel. Returns false with log set to "Invalid Project" when the
		/// database context is not an IfcProject.
		/// </summary>
		public static bool ConvertFromIFC(ZenviNia.Ifc.DatabaseIfc db, bool append, ZenviNia.Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref string log)
		{
			checkLicense();
			// This second check writes the licence manager's message into log and returns false
			// instead of throwing.
			if (LicenseManager.Instance.checkLicense(ref log) != LicenseManager.Status.Valid)
				return false;
			StructureAnalysisModel sam = append ? mModel : new StructureAnalysisModel();
			// The length scale is set before extraction so extracted geometry is read with it.
			sam.Database.unitScaleLength = 0.001 ;
			IfcProject project = db.Context as IfcProject ;
			if (project == null) { log = "Invalid Project" ; return false ; }
			project.extractStructureAnalysis(sam, options);
			// A model read on its own, not appended, becomes the current one.
			mModel = sam ;
			sam.Information.Title = project.Name ;
			sam.Information.SubTitle = project.LongName ;		
			return true ;
		}		
		/// <summary>
		/// Accepts either a valid online or a valid offline licence. Works on a separate model,
		/// either empty or constructed from the current one, and never changes mModel; it bakes
		/// with default BakeOptions and returns the bake result.
		/// </summary>
		public static bool BakeFromIFC(ZenviNia.Ifc.DatabaseIfc db, bool independent, string filePath, ZenviNia.Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref string log)
		{
			if (LicenseManager.Instance.checkLicense(ref log) != LicenseManager.Status.Valid && LicenseManager.Instance.checkOfflineLicense() != LicenseManager.Status.Valid)
				return false;
			string err = "" ;
			StructureAnalysisModel sam = independent ? new StructureAnalysisModel() : new StructureAnalysisModel(mModel);
			sam.Database.unitScaleLength = 0.001 ;
			IfcProject project = db.Context as IfcProject ;
			// Only this failure writes to log; bake error text stays in err and is not returned.
			if (project == null) { log = "Invalid Project" ; return false ; }
			project.extractStructureAnalysis(sam, options);
			sam.Information.Title = project.Name ;
			sam.Information.SubTitle = project.LongName ;
			StructureAnalysisModel.BakeOptions bo = new StructureAnalysisModel.BakeOptions();
			return sam.bakeToRhino(bo, ref err)  ;
		}
		/// <summary>
		/// Prints a start message, then bakes the current model; any exception is printed with its
		/// message and turned into a false result.
		/// </summary>
		public static bool bakeVirtual(StructureAnalysisModel.BakeOptions options, ref string errorMessage)
		{
			ggBasic.printMessage(GGL.n451891);
			try
			{
				return mModel.bakeToRhino(options, ref errorMessage)  ;
			}
			catch (Exception ex)
			{
				ggBasic.printMessage(GGL.n451896 + ex.Message);
			}
			return false ;
		}
		public static void deleteRhinoStructureElement(RhinoDoc doc, Guid uuid)
		{
			mModel.Database.deleteRhinoStructObject(doc, uuid);
		}
		public static void releaseNode(int id)
		{
			releaseNode(mModel, id) ;
		}
		/// <summary>
		/// IDs with no stored node are ignored rather than raising.
		/// </summary>
		public static void releaseNode(StructureAnalysisModel model, int id)
		{
			StructNode n = model.Database.Nodes[id] ;
			if (n != null)
				model.Database.releaseNode(n) ;
		}
		/// <summary>
		/// Prefers a copy of the stored node, so the result reflects database state; the passed
		/// node is copied only when its ID is not in the database.
		/// </summary>
		public static IStructNode duplicateNode(IStructNode node)
		{
			StructNode n = mModel.Database.Nodes[node.ID];
			if (n == null)
				return new StructNode(node) ;
			return new StructNode(n);
		}
		/// <summary>
		/// Cleans the Rhino context once if needed, adds the node when its ID is missing, then
		/// overwrites the stored point with the passed one before modify redraws it; the returned
		/// Guid is the stored node's.
		/// </summary>
		public static Guid bakeNode(RhinoDoc rhinoDoc, IStructNode node)
		{
			if (!StructureModel.RhinoContext.isClean)
				StructureModel.RhinoContext.cleanRhinoDoc(rhinoDoc, mModel, true, false);
			StructNode sns = mModel.Database.Nodes[node.ID] ;
			if (sns == null)
			{
				sns = new StructNode(node);
				mModel.Database.addNode(sns);
			}
			sns.Point = node.Point ;
			sns.modify(rhinoDoc) ;
			return sns.Guid;
		}
		public static IStructNode Node(int index)
		{
			return mModel.Database.Nodes[index] ;
		}
		public static void releaseConstraint(List<int> ids)
		{
			foreach(int n in ids)
				mModel.Database.Constraints.remove(n, false) ;
		}
		public static void releaseConstraint(int id)
		{
			mModel.Database.Constraints.remove(id, false) ;
		}
		public static StructNode allocateNode(Point3d pt,StructNodeAttributes atts, int loID,double tol, bool scaleToSI)
		{
			return allocateNode(pt, atts, loID, tol, scaleToSI, mModel) ;
		}
		/// <summary>
		/// An invalid pt leaves pts at the default origin. Tolerance rules: negative becomes -1,
		/// within 1e-6 of zero becomes 0.0005, otherwise it is scaled like the point; for example
		/// tol 10 with scaleToSI true and a scale factor of 0.001 gives 0.01. Count is raised even
		/// when an existing node is reused, so each caller holds one use.
		/// </summary>
		public static StructNode allocateNode(Point3d pt,StructNodeAttributes atts, int loID,double tol, bool scaleToSI, StructureAnalysisModel model)
		{
			StructNode sn ;
			Point3d pts = default(Point3d) ;
			if (pt.IsValid)
				pts = new Point3d(pt.X, pt.Y, pt.Z) * (scaleToSI ? GGRhino.GGRhino.mScaleFromCAD : 1) ;
			// lo is at least 1 and is passed by ref, so getAllocate may move it on.
			int lo = Math.Max(1, loID) ;
			bool linked = false ;
			double t = 0.0005 ;
			if (tol < 0)
				t = -1 ;
			else if (Math.Abs(tol) > 1e-6)
				t = tol * (scaleToSI ? GGRhino.GGRhino.mScaleFromCAD : 1) ;
			sn = model.Database.getAllocate(pts, ref lo, t, out linked) ;
			sn.Count += 1 ;
			if (atts != null)
				sn.applyAttributes(atts) ;
			return sn ;
		}
		/// <summary>
		/// A point is only released when no lines and no faces still refer to it.
		/// </summary>
		public static void releasePoint(int id)
		{
			StructNode p = mModel.Database.Points[id] ;
			if (p != null && p.mLines.Count == 0 && p.Faces.Count == 0)
				mModel.Database.releasePoint(p, false) ;
		}
		/// <summary>
		/// Same usage test as releasePoint, but for a node object already in hand; null is ignored.
		/// </summary>
		private static void releaseUnusedPoint(StructNode point)
		{
			if (point != null && point.mLines.Count == 0 && point.Faces.Count == 0)
				mModel.Database.releasePoint(point, false);
		}
		public static IStructNode duplicatePoint(IStructNode node)
		{
			StructNode p = mModel.Database.Points[node.ID];
			if (p == null)
				return new StructNode(node) ;
			return new StructNode(p);
		}
		/// <summary>
		/// Unlike bakeNode, the point is updated before the Rhino context is cleaned; a missing
		/// point is added first.
		/// </summary>
		public static Guid bakePoint(RhinoDoc rhinoDoc, IStructNode node)
		{
			StructNode sns = mModel.Database.Points[node.ID];
			if (sns == null)
			{
				sns = new StructNode(node);
				bool added = mModel.Database.addPoint(sns) ;
			}
			sns.Point = node.Point;
			if (!StructureModel.RhinoContext.isClean)
				StructureModel.RhinoContext.cleanRhinoDoc(rhinoDoc, mModel, true, false);
			sns.modify(rhinoDoc) ;
			return sns.Guid;
		}
		/// <summary>
		/// Unlike allocateNode, this applies the full CAD transform rather than a scale factor,
		/// passes tol unchanged, does not raise Count and always applies atts.
		/// </summary>
		public static IStructNode allocatePoint(Point3d pt,StructNodeAttributes atts, int loID,double tol)
		{
			Point3d pts = default(Point3d) ;
			if (pt.IsValid)
			{
				double x = pt.X, y = pt.Y, z = pt.Z ;
				pts = new Point3d(x, y, z);
			}
			pts.Transform(GGRhino.GGRhino.mXformFromCAD);
			int lo = Math.Max(1, loID) ;
			bool linked = false ;
			StructNode sn = mModel.Database.getAllocatePoint(pts, ref lo, tol, out linked) ;
			sn.applyAttributes(atts);
			return sn ;
		}
		public static StructElem allocateBeam(StructElem.StructCurveElemAtts atts,int prop, int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, int nodeIDOrient, Point3d ptOrient, double angle)
		{
			return allocateBeamElement(atts, prop, nodeIDOne, nodeIDTwo, nPt1, nPt2, cl, nodeIDOrient, ptOrient, angle);
		}
		/// <summary>
		/// Each end comes from an existing node ID when positive, or from a point or curve end
		/// allocated as a node; when the node found lies away from the requested point, the gap
		/// becomes an end offset. A centre-line curve overrides both ends. Throws when both ends
		/// resolve to one node.
		/// </summary>
		internal static StructElem allocateBeamElement(StructElem.StructCurveElemAtts atts,int prop, int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, int nodeIDOrient, Point3d ptOrient, double angle)
		{
			checkLicense();
			double fac = GGRhino.GGRhino.getScaleFromCAD() ;
			StructElem e = new StructElem(mModel.Database.Elements.nextIndex(Math.Max(1, atts.mLowID)), -1, -2, -3);
			e.Guid = atts.mGlobalID;
			int id1 = nodeIDOne ;
			int id2 = nodeIDTwo ;
			int id3 = nodeIDOrient ;
			Point3d p1s = Point3d.Unset ;
			int loon = Math.Max(1, atts.mLowID) ;
			double nt = atts.mNodeTol ;
			// Zero or near-zero tolerance becomes 0.0005 model units expressed in CAD units; a
			// negative value stays negative, which allocateNode turns into -1.
			if (nt >= 0 && nt < 1e-6)
				nt = 0.0005 * GGRhino.GGRhino.mScaleToCAD ;
			Vector3d v = Vector3d.Unset, w = Vector3d.Unset ;
			StructNode nodeOne = null, nodeTwo = null ;
			if (nodeIDOne <= 0)
			{
				if (nPt1 != Point3d.Unset)
				{
					// pt is in model units; allocateNode receives the raw CAD point with scaleToSI
					// true, so the node and pt are compared in the same units. This first end uses
					// a fixed 0.001 threshold, the second end uses nt.
					Point3d pt = fac * nPt1 ;
					nodeOne = allocateNode(nPt1, null, loon, nt, true) ;
					id1 = nodeOne.mID ;
					Point3d p1 = nodeOne.Point ;
					if (p1.DistanceTo(pt) > 0.001)
						v = pt - p1 ;
				}
			}
			else
			{
				// An explicit ID adds one use to the existing node; an unknown ID leaves nodeOne
				// null.
				nodeOne = mModel.Database.Nodes[id1] ;
				if (nodeOne != null)
					nodeOne.Count += 1 ;
			}
			if (nodeIDTwo <= 0)
			{
				if (nPt2 != Point3d.Unset)
				{
					Point3d pt = fac * nPt2 ;
					nodeTwo = allocateNode(nPt2, null, loon, nt, true) ;
					id2 = nodeTwo.mID ;
					Point3d pt2 = nodeTwo.Point ;
					if (pt2.DistanceTo(pt) > nt)
						w = pt - pt2;
				}
			}
			else
			{
				nodeTwo = mModel.Database.Nodes[id2] ;
				if (nodeTwo != null)
					nodeTwo.Count += 1 ;
			}
			// A non-positive orientation node ID is stored as 0 in refPt.
			if (nodeIDOrient <= 0)
				id3 = 0 ;
			if (cl != null)
			{
				// Curve endpoints are in CAD units; they are scaled only after allocation so the
				// offset test compares model-unit positions.
				p1s = cl.PointAtStart ;
				nodeOne = allocateNode(p1s, null, loon, nt, true);
				id1 = nodeOne.mID ;
				Point3d np = nodeOne.Point;
				p1s *= GGRhino.GGRhino.mScaleFromCAD;
				if (np.DistanceTo(p1s) > nt)
					v = p1s - np ;
				p1s = cl.PointAtEnd ;
				nodeTwo = allocateNode(p1s, null, loon, nt, true) ;
				id2 = nodeTwo.mID ;
				np = nodeTwo.Point;
				p1s *= GGRhino.GGRhino.mScaleFromCAD;
				if (np.DistanceTo(p1s) > nt)
					w = p1s - np ;
			}
			if (id1 == id2)
			{
				StructNode n1 = mModel.Database.Nodes[id1];
				string s = "";
				if(n1 != null)
					s = n1.Point.ToString() ;
				// Use counts taken above are given back before throwing, and the message includes
				// the node's point when it exists.
				nodeOne.Count -= 1 ;
				nodeTwo.Count -= 1 ;
				throw new Exception("Element with same node ID at both ends: id = " + id1.ToString()+" - "+s);
			}
			e.m_prop = prop ;
			e.refPt = id3 ;
			double offsetTol = mModel.offsetTol ;
			// Offsets are kept only when longer than the model's offsetTol; the new element starts
			// with Offsets null, so the array is created here. For example v = (0, 0, 0.2), w zero
			// and offsetTol 0.001 give Offsets = {v, Zero}.
			if (v.IsValid && v.Length > offsetTol)
			{
				if (w.IsValid && w.Length > offsetTol)
				{
					if (e.Offsets == null)
						e.Offsets = new Vector3d[] {v, w} ;
					else
					{
						e.Offsets[0] = v + (e.Offsets[0].IsValid ? e.Offsets[0] : Vector3d.Zero) ;
						e.Offsets[1] = w + (e.Offsets[1].IsValid ? e.Offsets[1] : Vector3d.Zero) ;
					}
				}
				else if (e.Offsets == null)
					e.Offsets = new Vector3d[] {v, Vector3d.Zero} ;
				else
					e.Offsets[0] = v + (e.Offsets[0].IsValid ? e.Offsets[0] : Vector3d.Zero) ;
			} 
			else if (w.IsValid && w.Length > offsetTol)
			{
				if (e.Offsets == null)
					e.Offsets = new Vector3d[] {Vector3d.Zero, w} ;
				else
					e.Offsets[1] = w + (e.Offsets[1].IsValid ? e.Offsets[1] : Vector3d.Zero) ;
			}
			// With an orientation point it is scaled into model units and used with the angle;
			// otherwise only the angle is stored.
			e.Nodes = new int[] {id1, id2 } ;
			mModel.Database.addElement(e) ;
			if (ptOrient.IsValid)
				e.setOrientation(ptOrient * fac, angle) ;
			else
				e.Angle = angle;
			e.setAtts(atts);
			return e ;
		}
		public static ZenviNia.Structure.Elements.IStructBeam duplicateBeam(IStructBeam elem)
		{
			StructElem e = mModel.Database.Elements[elem.ID] ;
			if (e == null)
				return new StructElem(elem) ;
			return new StructElem(e) ;
		}
		/// <summary>
		/// Takes the stored node to CAD coordinates, applies xform, converts back, then allocates
		/// with tol unscaled so an existing node within tol is reused; the linked status is carried
		/// over. Any exception, including a missing node, returns null.
		/// </summary>
		public static StructNode TransformNode(IStructNode node, int loNode, Transform xform, double tol)
		{
			checkProfileLicense() ;
			try
			{
				StructNode sn = mModel.Database.Nodes[node.ID];
				Point3d pt = sn.Point ;
				pt.Transform(GGRhino.GGRhino.mXformToCAD);
				pt.Transform(xform);
				pt.Transform(GGRhino.GGRhino.mXformFromCAD) ;
				StructNodeAttributes atts = new StructNodeAttributes(sn.LinkedStatus, loNode) ;
				return allocateNode(pt, atts, loNode, tol, false) ;
			}
			catch(Exception)
			{
			}
			return null ;
		}
		/// <summary>
		/// Copies the element under a new ID from loId, optionally sets its group, and reallocates
		/// each end node through TransformNode. A positive refPt is transformed the same way;
		/// otherwise the orientation is rebuilt from the old plane. Missing elements, missing nodes
		/// or any exception give null.
		/// </summary>
		public static ZenviNia.Structure.Elements.IStructBeam TransformBeam(int id,int loId, int loNode, int group, Transform xform, double tol)
		{
			checkProfileLicense();
			try
			{ 
				StructElem elem = mModel.Database.Elements[id] ;
				if (elem == null)
					return null;
				StructElem se = new StructElem(elem);
				se.mID = mModel.Database.Elements.nextIndex(loId);
				if (group > 0)
					se.grNo = group;
				StructNode n1 = mModel.Database.Nodes[se.Nodes[0]];
				if (n1 == null)
					return null;
				Point3d p1 = n1.Point;
				p1.Transform(GGRhino.GGRhino.mXformToCAD);
				p1.Transform(xform);
				p1.Transform(GGRhino.GGRhino.mXformFromCAD) ;
				// pt keeps the transformed first node position in model units as the base for the
				// new orientation vector.
				Point3d pt = p1 ;
				se.Nodes[0] = TransformNode(n1, loNode, xform, tol).ID ;
				n1 = mModel.Database.Nodes[se.Nodes[1]];
				if (n1 == null)
					return null;
				se.Nodes[1] = TransformNode(n1, loNode, xform, tol).ID ;
				mModel.Database.addElement(se) ;
				if (se.refPt > 0)
				{
					n1 = mModel.Database.Nodes[se.refPt];
					se.refPt = TransformNode(n1, loNode, xform, tol).ID ;
					return se ;
				}
				Rhino.Geometry.Plane pl = elem.OrientationPlane() ;
				// Origin plus ZAxis is the point one unit along local z; it is taken to CAD units,
				// transformed, brought back, and its offset from the transformed first node
				// becomes the new orientation direction.
				p1 = GGRhino.GGRhino.mScaleToCAD * (pl.Origin + pl.ZAxis) ;
				p1.Transform(xform);
				p1 = GGRhino.GGRhino.mScaleFromCAD * p1;
				Vector3d v = p1 - pt ;
				se.setOrientation(v, 0);
				return se ;
			}
			catch(Exception)
			{
			}
			return null ;
		}
		/// <summary>
		/// Adds the element when missing, cleans the Rhino context, bakes end nodes not yet drawn,
		/// then creates objects on the current storey layer. In 3D mode a section with the
		/// element's property ID is created first when none exists, before create3d.
		/// </summary>
		public static Guid bakeElement(RhinoDoc rhinoDoc, IStructElement elem)
		{
			StructElem e = mModel.Database.Elements[elem.ID] ;
			if (e == null)
			{
				e = new StructElem(elem) ;
				bool added = mModel.Database.addElement(e) ;
			}
			if (!StructureModel.RhinoContext.isClean)
				StructureModel.RhinoContext.cleanRhinoDoc(rhinoDoc, mModel, true, false);
			StructNode n = mModel.Database.Nodes[e.Nodes[0]];
			if (n != null && !n.mDrawn)
				bakeNode(rhinoDoc, n);
			n = mModel.Database.Nodes[e.Nodes[1]];
			if (n != null && !n.mDrawn)
				bakeNode(rhinoDoc, n);
			e.createRhinoObjects(rhinoDoc, StructureModel.RhinoContext.currentStorey.LayerIndex);
			if (StructureModel.Options.optDraw3D)
			{
				if (mModel.Database.Sections[e.m_prop] == null)
				{
					StructPropSec sec = new StructPropSec(e.m_prop) ;
					mModel.Database.Sections.Add(sec);
				}
				e.create3d(rhinoDoc);
			}
			return e.Guid ;
		}
		/// <summary>
		/// Node IDs are copied before removal so the nodes can still be released afterwards.
		/// </summary>
		public static void releaseElement(int id)
		{
			StructElem e = mModel.Database.Elements[id] ;
			List<int> lsn = new List<int>() ;
			if (e != null)
			{ 
				lsn.AddRange(e.Nodes);
				mModel.Database.removeElement(e, false) ;
			}
			foreach(int n in lsn)
				releaseNode(n) ;
		}
		/// <summary>
		/// Ends come from IDs, from points scaled into model units, or from a curve that overrides
		/// both, and each reused node gains one use. Returns null when both ends coincide or an end
		/// ID equals gr, which stays 0. An existing line between the same nodes is returned instead
		/// of a new one, and exceptions are printed and give null.
		/// </summary>
		public static IStructLine allocateLine(int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, LineAttributes atts)
		{
			checkLicense();
			try
			{
				double fac = GGRhino.GGRhino.getScaleFromCAD() ;
				int id1 = nodeIDOne ;
				int id2 = nodeIDTwo ;
				int gr = 0 ;
				int lo = mModel.Database.Nodes.nextIndex(atts.mLoNodeID);
				bool linked = false ;
				if (nodeIDOne <= 0 && nPt1 != Point3d.Unset)
				{
					Point3d pt = new Point3d(nPt1.X*fac, nPt1.Y*fac, nPt1.Z*fac) ;
					StructNode sp = mModel.Database.getNode(pt, ref lo, out linked) ;
					id1 = sp.mID ;
					sp.Count += 1 ;
				}
				if (nodeIDTwo <= 0 && nPt2 != Point3d.Unset)
				{
					Point3d pt = new Point3d(nPt2.X*fac, nPt2.Y*fac, nPt2.Z*fac) ;
					StructNode sp = mModel.Database.getNode(pt, ref lo, out linked) ;
					id2 = sp.mID ;
					sp.Count += 1 ;
				}
				if (cl != null)
				{
					// The curve is duplicated so the caller's curve is not transformed into model
					// units.
					Curve c = cl.DuplicateCurve();
					c.Transform(GGRhino.GGRhino.mXformFromCAD);
					StructNode sp = mModel.Database.getNode(c.PointAtStart, ref lo, out linked) ;
					id1 = sp.mID ;
					sp.Count += 1 ;
					sp = mModel.Database.getNode(c.PointAtEnd, ref lo, out linked) ;
					id2 = sp.mID ;
					sp.Count += 1 ;
				}
				if (id1 == id2 && gr == 0)
					return null;
				if (gr == id1 || gr == id2)
					return null;
				StructLine sl = mModel.Database.Nodes[id1].findLine(id2) ;
				if (sl != null)
					return sl ;
				sl = new StructLine(mModel.Database.Lines.nextIndex(Math.Max(1, atts.mLoID)));
				sl.mNodeIDs = new int[] { id1, id2 };
				mModel.Database.addLine(sl) ;
				return sl ;
			}
			catch(Exception e)
			{
				ggBasic.printMessage(e.Message) ;
			}
			return null ;
		}
		public static IStructLine duplicateLine(IStructLine line)
		{
			StructLine l = mModel.Database.Lines[line.ID];
			if (l == null)
				return new StructLine(line) ;
			return new StructLine(l);
		}
		/// <summary>
		/// Unlike bakeElement, both end nodes are baked whether or not they are already drawn.
		/// </summary>
		public static Guid bakeLine(RhinoDoc rhinoDoc, IStructLine elem)
		{
			StructLine l = mModel.Database.Lines[elem.ID];
			if (l == null)
			{
				l = new StructLine(elem);
				bool added = mModel.Database.addLine(l);
			}
			if (!StructureModel.RhinoContext.isClean)
				StructureModel.RhinoContext.cleanRhinoDoc(rhinoDoc, mModel, true, false);
			l.modify(rhinoDoc);
			StructNode n = mModel.Database.Nodes[l.mNodeIDs[0]];
			if (n != null)
				bakeNode(rhinoDoc, n);
			n = mModel.Database.Nodes[l.mNodeIDs[1]];
			if (n != null)
				bakeNode(rhinoDoc, n);
			return l.Guid ;
		}
		public static void releaseCurve(int id)
		{
			mModel.Database.removeCurve(id);
		}
		/// <summary>
		/// Bakes every node of the element, using GetUpperBound for the last index; extruded 3D
		/// geometry is made only when optExtrude2d is set.
		/// </summary>
		public static Guid bakeFE(RhinoDoc rhinoDoc, ZenviNia.Structure.Elements.IStructFiniteElement elem)
		{
			StructElem e = mModel.Database.Elements[elem.ID] ;
			if (e == null)
			{
				e = new StructElem(elem);
				bool added = mModel.Database.addElement(e);
			}
			if (!StructureModel.RhinoContext.isClean)
				StructureModel.RhinoContext.cleanRhinoDoc(rhinoDoc, mModel, true, false);
			e.createRhinoObjects(rhinoDoc, StructureModel.RhinoContext.currentStorey.LayerIndex);
			int lim = e.Nodes.GetUpperBound(0);
			for(int i = 0 ; i <= lim ; i++)
			{
				StructNode n = mModel.Database.Nodes[e.Nodes[i]];
				if (n != null)
					bakeNode(rhinoDoc, n);
			}
			if (StructureModel.Options.optExtrude2d)
				e.create3d(rhinoDoc);
			return e.Guid;
		}
		/// <summary>
		/// First allocates every mesh vertex as a node, merging within mCoincTol scaled to model
		/// units, then turns each face into an element through allocateFE. Faces that allocateFE
		/// splits into two triangles are also copied, shrunk and coloured red, into reshapedFaces,
		/// which ends as null when no face was split. Returns null when no property IDs are given.
		/// </summary>
		public static List<IStructFiniteElement> MeshGenFE(List<int> propIDs, Mesh mesh, StructElem.StructFiniteElemAtts atts, out List<StructNode> nodes, bool triangulate, List<Vector3d> orientations, List<double> rotAngles, IStructNode orientNode, out Mesh reshapedFaces)
		{
			checkLicense();
			reshapedFaces = new Mesh();
			nodes = new List<StructNode>() ;
			if (propIDs == null || propIDs.Count == 0)
				return null ;
			List<double> angles = new List<double>();
			if (rotAngles != null)
				angles = rotAngles;
			List<Vector3d> vsorientations = new List<Vector3d>();
			if (orientations != null)
				vsorientations = orientations;
			int loNode = Math.Max(1, atts.mLowNodeID) ;
			int N = mesh.Vertices.Count ;
			// Faces beyond the end of propIDs keep the last assigned property; propIDs {5, 7} on
			// four faces give 5, 7, 7, 7.
			int loPropID = propIDs[0] ;
			int[] elementNodeIDs = new int[N] ;
			List<IStructFiniteElement> les = new List<IStructFiniteElement>(mesh.Faces.Count);
			bool bLinked = false ;
			double fac = GGRhino.GGRhino.mScaleFromCAD ;
			double ptol = atts.mCoincTol * fac ;
			for(int i = 0 ; i < N ; i++)
			{
				Point3f pt = mesh.Vertices[i];
				StructNode sn = mModel.Database.getAllocate(new Point3d(pt.X*fac, pt.Y*fac, pt.Z*fac), ref loNode, ptol, out bLinked);
				sn.Count += 1 ;
				nodes.Add(sn);
				elementNodeIDs[i] = sn.ID;
			}
			N = mesh.Faces.Count ;
			Vector3d vElemOrientation = Vector3d.Unset;
			for(int i = 0 ; i < N ; i++)
			{
				if (i < propIDs.Count)
					loPropID = propIDs[i];
				// atts is changed per face, so after the loop the caller's atts holds the last
				// face's angle.
				atts.mAngle = i < angles.Count ? angles[i] : 0 ;
				if (i < vsorientations.Count)
					vElemOrientation = vsorientations[i];
				else
					vElemOrientation = Vector3d.Unset;
				MeshFace mf = mesh.Faces.GetFace(i) ;
				int ndA = mf.A ;
				int ndB = mf.B ;
				int ndC = mf.C ;
				// For a triangular face RhinoCommon repeats C as D, so allocateFE receives id4
				// equal to id3 and builds a three-node element.
				int ndD = mf.D ;
				IStructFiniteElement def = null ;
				IStructFiniteElement isfe = allocateFE(loPropID, elementNodeIDs[ndA], elementNodeIDs[ndB], elementNodeIDs[ndC], elementNodeIDs[ndD], Point3d.Unset, Point3d.Unset, Point3d.Unset, Point3d.Unset, orientNode, vElemOrientation, 0, ref def, atts, triangulate);
				if (isfe != null)
					les.Add(isfe);
				if (def != null)
				{
					les.Add(def) ;
					Point3f p1 = mesh.Vertices[ndA], p2 = mesh.Vertices[ndB], p3 = mesh.Vertices[ndC], p4 = mesh.Vertices[ndD];
					// Scaling by 0.9 about the average of the four vertices pulls the marked copy
					// inside the original face outline.
					Transform t = Transform.Scale((Point3d)new Point3f((p1.X+p2.X+p3.X+p4.X)/4, (p1.Y + p2.Y + p3.Y + p4.Y) / 4 , (p1.Z + p2.Z + p3.Z + p4.Z) / 4), 0.9);
					Point3d ap = new Point3d((double)p1.X, (double)p1.Y, (double)p1.Z) ;
					Point3d bp = new Point3d((double)p2.X, (double)p2.Y, (double)p2.Z) ;
					Point3d cp = new Point3d((double)p3.X, (double)p3.Y, (double)p3.Z) ;
					Point3d dp = new Point3d((double)p4.X, (double)p4.Y, (double)p4.Z) ;
					ap.Transform(t);
					bp.Transform(t);
					cp.Transform(t);
					dp.Transform(t);
					System.Drawing.Color col = Color.Red ;
					int l = reshapedFaces.Vertices.Count ;
					reshapedFaces.Vertices.Add(ap);
					reshapedFaces.Vertices.Add(bp);
					reshapedFaces.Vertices.Add(cp);
					reshapedFaces.Vertices.Add(dp);
					reshapedFaces.VertexColors.Add(col);
					reshapedFaces.VertexColors.Add(col);
					reshapedFaces.VertexColors.Add(col);
					reshapedFaces.VertexColors.Add(col);
					reshapedFaces.Faces.AddFace(l, l+1, l+2, l+3) ;
				}
			}
			if (reshapedFaces.Vertices.Count == 0)
				reshapedFaces = null ;
			return les ;
		}
		/// <summary>
		/// Tolerances come from the active document when there is one, else the fixed defaults. The
		/// brep is meshed with the target edge length and a relative aspect ratio of edgeLength /
		/// 10; a null mesh throws with the mesher's error. The mesh then goes through MeshGenFE
		/// with one property and no triangulation.
		/// </summary>
		public static List<IStructFiniteElement> MeshFacetedBrep(int propID, Brep facetedBrep, StructElem.StructFiniteElemAtts atts, List<Point3d> points, double edgeLength, out List<StructNode> nodes, bool allowNewVertex)
		{
			checkLicense();
			string err = "" ;
			double TRYTOL = 1e-05 ;
			double ANGLETOL = 0.017453292519943295 ;
			RhinoDoc doc = RhinoDoc.ActiveDoc ;
			if (doc != null)
			{
				TRYTOL = doc.ModelAbsoluteTolerance;
				ANGLETOL = doc.ModelAngleToleranceRadians ;
			}
			Mesh f = MeshFaces.CreateMeshFromFacetedBrep(facetedBrep, points, edgeLength, new MeshFaces.CFG(TRYTOL) { relAspectRatio = edgeLength / 10, angleTol = ANGLETOL, allowNewVertex = allowNewVertex, cleanup = true }, ref err);
			if (f == null)
				throw new Exception(err) ;
			Mesh rsf = new Mesh();
			return MeshGenFE(new List<int>(){ propID }, f, atts, out nodes, false, new List<Vector3d>(), new List<double>(), null, out rsf);
		}
		/// <summary>
		/// An orientation node takes priority over a direction, and an invalid direction leaves
		/// only the angle; group and dummy flag are always copied from atts.
		/// </summary>
		private static void orientFE(StructElem elem, IStructNode orientNode, Vector3d direction, double orientAngle, StructElem.StructFiniteElemAtts atts)
		{
			if (orientNode != null)
			{
				elem.refPt = orientNode.ID;
				elem.Angle = orientAngle;
			}
			else if (direction.IsValid)
				elem.setOrientation(direction, orientAngle);
			else
				elem.Angle = orientAngle;
			elem.grNo = atts.mGroup;
			elem.mDummy = atts.mDummy;
		}
		/// <summary>
		/// Each corner comes from an existing node ID or from a point allocated through getNode in
		/// model units; an explicit ID with no node clears linkFlag. Produces a triangle, a quad,
		/// or with triangulate a warped or skewed quad split into two triangles, the second
		/// returned through triAdditional. Any exception gives null.
		/// </summary>
		public static IStructFiniteElement allocateFE(int propID, int nodeIDOne, int nodeIDTwo, 
			int nodeIDThree, int nodeIDFour,
			Point3d pt1,Point3d pt2,Point3d pt3,Point3d pt4, IStructNode orientNode, Vector3d direction, double orientAngle, ref IStructFiniteElement triAdditional, StructElem.StructFiniteElemAtts atts, bool triangulate)
		{
			checkLicense();
			try
			{
				int id1 = nodeIDOne, id2 = nodeIDTwo, id3 = nodeIDThree ;
				double factor = GGRhino.GGRhino.mScaleFromCAD ;
				int id4 = nodeIDFour ;
				int loID = atts.mLowNodeID ;
				int loElemID = atts.mLowID ;
				bool linkFlag = true, bLinked = false ;
				StructElem l1 = null ;
				if (id1 <= 0)
				{
					if (pt1 != Point3d.Unset)
					{
						Point3d ptt = new Point3d(pt1.X*factor, pt1.Y*factor, pt1.Z*factor)  ;
						StructNode sn = mModel.Database.getNode(ptt, ref loID, out bLinked);
						id1 = sn.mID;
						sn.Count += 1 ;
						pt1 = sn.Point ;
					}
				}
				else
				{
					StructNode n1 = mModel.Database.Nodes[id1];
					if (n1 != null)
						pt1 = n1.Point ;
					else
						linkFlag = false ;
				}
				if (id2 <= 0)
				{
					if (pt2 != Point3d.Unset)
					{
						Point3d ptt = new Point3d(pt2.X*factor, pt2.Y*factor, pt2.Z*factor)  ;
						StructNode sn = mModel.Database.getNode(ptt, ref loID, out bLinked);
						id2 = sn.mID;
						sn.Count += 1 ;
						pt2 = sn.Point ;
					}
				}
				else
				{
					StructNode n1 = mModel.Database.Nodes[id2];
					if (n1 != null)
						pt2 = n1.Point ;
					else
						linkFlag = false ;
				}
				if (id3 <= 0)
				{
					if (pt3 != Point3d.Unset)
					{
						Point3d ptt = new Point3d(pt3.X*factor, pt3.Y*factor, pt3.Z*factor)  ;
						StructNode sn = mModel.Database.getNode(ptt, ref loID, out bLinked);
						id3 = sn.mID;
						sn.Count += 1 ;
						pt3 = sn.Point ;
					}
				}
				else
				{
					StructNode n1 = mModel.Database.Nodes[id3];
					if (n1 != null)
						pt3 = n1.Point ;
					else
						linkFlag = false ;
				}
				if (id4 <= 0 && id4 != id1 && id4 != id3)
				{
					if (pt4 != Point3d.Unset)
					{
						Point3d ptt = new Point3d(pt4.X*factor, pt4.Y*factor, pt4.Z*factor) ;
						StructNode sn = mModel.Database.getNode(ptt, ref loID, out bLinked);
						id4 = sn.mID;
						sn.Count += 1 ;
						pt4 = sn.Point ;
					}
				}
				else
				{
					StructNode n1 = mModel.Database.Nodes[id4];
					if (n1 != null)
						pt4 = n1.Point ;
					else
						linkFlag = false ;
				}
				StructElem e1 = null ;
				// An unset fourth ID, or one equal to id1 or id3, makes a triangle; repeated IDs
				// among the first three return null without adding anything.
				if (id4 <= 0 || id3 == id4 || id1 == id4)
				{
					if (id1 == id2 || id1 == id3 || id2 == id3)
						return null;
					e1 = new StructElem(mModel.Database.Elements.nextIndex(loElemID), propID, new int[] {id1, id2, id3 });
					mModel.Database.addElement(e1) ;
					orientFE(e1, orientNode, direction, orientAngle, atts);
				}
				else if (!triangulate)
				{
					e1 = new StructElem(mModel.Database.Elements.nextIndex(loElemID), propID, new int[] { id1, id2, id3, id4 });
					mModel.Database.addElement(e1) ;
					orientFE(e1, orientNode, direction, orientAngle, atts);
				}
				else
				{
					// A quad with an unknown node ID has no positions to test, so it is kept
					// whole.
					int gr1 = mModel.Database.Elements.nextIndex(loElemID);
					if (!linkFlag)
					{
						e1 = new StructElem(gr1, propID, new int[] {id1, id2, id3, id4 });
						mModel.Database.addElement(e1);
						orientFE(e1, orientNode, direction, orientAngle, atts);
						return e1 ;
					}
					// cornerDist ends as the longest of the four sides and normalises the warp
					// measure below.
					double cornerDist = pt1.DistanceTo(pt2), minDist = cornerDist ;
					double temp = pt2.DistanceTo(pt3);
					if (temp > cornerDist)
						cornerDist = temp;
					else if (temp < minDist)
						minDist = temp ;
					temp = pt3.DistanceTo(pt4) ;
					if (temp > cornerDist)
						cornerDist = temp;
					else if (temp < minDist)
						minDist = temp ;
					temp = pt4.DistanceTo(pt1) ;
					if (temp > cornerDist)
						cornerDist = temp;
					else if (temp < minDist)
						minDist = temp ;
					// pt4's distance from the plane through the first three corners, divided by
					// the longest side, gives the warp ratio; a longest side of 2.0 with pt4 0.03
					// off the plane gives 0.015, above 0.01, so the quad is split.
					Rhino.Geometry.Plane p = new Rhino.Geometry.Plane(pt1, pt2, pt3);
					Point3d ptC = p.ClosestPoint(pt4) ;
					double angle = BasicOpenNurbs.calcAngleBetweenVectors(pt2-pt1, pt4-pt1);
					// skew stays false only when the first three corner angles are each below
					// mSkewAngleLimit and the fourth is not above it.
					bool skew = false ;
					if (angle < mSkewAngleLimit)
					{
						if (BasicOpenNurbs.calcAngleBetweenVectors(pt3-pt2, pt1-pt2) < mSkewAngleLimit)
						{
							if (BasicOpenNurbs.calcAngleBetweenVectors(pt4-pt3, pt2-pt3) < mSkewAngleLimit)
							{
								if (mSkewAngleLimit < BasicOpenNurbs.calcAngleBetweenVectors(pt1-pt4, pt3-pt4))
									skew = true;
							}
							else
								skew = true;
						}
						else
							skew = true;
					}
					else
						skew = true;
					double ratio = pt4.DistanceTo(ptC)/cornerDist ;
					if (skew || ratio > 0.01)
					{
						int gr2 = mModel.Database.Elements.nextIndex(gr1+1);
						// The split runs along the shorter diagonal: 2-4 gives triangles (1,2,4)
						// and (2,3,4), otherwise (1,2,3) and (3,4,1); the second triangle takes
						// the next free ID after gr1.
						if (pt2.DistanceTo(pt4) < pt1.DistanceTo(pt3))
						{
							e1 = new StructElem(gr1, propID, new int[] {id1, id2, id4 });
							l1 = new StructElem(gr2, propID, new int[] {id2, id3, id4 });
						}
						else
						{
							e1 = new StructElem(gr1, propID, new int[] {id1, id2, id3 });
							l1 = new StructElem(gr2, propID, new int[] {id3, id4, id1 });
						}
						mModel.Database.addElement(e1) ;
						mModel.Database.addElement(l1) ;
						orientFE(l1, orientNode, direction, orientAngle, atts);
						triAdditional = l1 ;
					}
					else
					{
						e1 = new StructElem(gr1, propID, new int[] {id1, id2, id3, id4});
						mModel.Database.addElement(e1) ;
					}
					orientFE(e1, orientNode, direction, orientAngle, atts);
				}
				return e1 ;
			}
			catch(Exception)
			{
			}
			return null ;
		}
		public static IStructFiniteElement duplicateFE(IStructFiniteElement elem)
		{
			StructElem e = mModel.Database.Elements[elem.ID];
			if (e == null)
				return new StructElem(elem);
			return new StructElem(e) ;
		}
		/// <summary>
		/// Node IDs are copied first, then the element is released with false, its nodes are
		/// released, and the element is released again with true.
		/// </summary>
		public static void releaseFE(int id)
		{
			StructElem e = mModel.Database.Elements[id] ;
			if (e != null)
			{ 
				List<int> lsn = e.Nodes.ToList<int>();
				mModel.Database.releaseElement(e, false) ;
				foreach(int n in lsn)
					releaseNode(n);
				mModel.Database.releaseElement(e, true) ;
			}
		}
		/// <summary>
		/// Keeps the stage's own ID when positive and free, otherwise takes the lowest free ID from
		/// 1.
		/// </summary>
		public static int allocateStage(StructStage st)
		{
			checkLicense();
			if (st.mID <= 0 || mModel.Database.Stages[st.ID] != null)
				st.mID = mModel.Database.Stages.nextIndex(1);
			mModel.Database.Stages.Add(st);
			return st.mID;
		}
		public static void releaseStage(int id)
		{
			mModel.Database.Stages.remove(id, false);
		}
		public static void releaseList(int id)
		{
			mModel.Database.Lists.remove(id, false);
		}

		/// <summary>
		/// A maxFaceEdgeCount of 2 or less means no edge limit. Generated loads are renumbered from
		/// one past LoadTotal.Last, added to the model and returned. Perimeter curves filled in by
		/// the generator are converted in place to CAD units, so tribAreaPerims must not be null.
		/// </summary>
		public static List<ZenviNia.Structure.StructLoads.StructLoad> tribAreaLoads(List<IStructBeam> elements, List<Brep> loadings, List<StructLoadCase> cases, Rhino.Geometry.Plane StructureReference, Rhino.Geometry.Plane loadReference, int maxFaceEdgeCount, double SIscale, Vector3d optLoadDir, bool projectedAreas, List<double> areas, List<Curve> tribAreaPerims, double tol)
		{
			checkLicense();			
			int maxPlanarSurfaceEdges = int.MaxValue;
			if (maxFaceEdgeCount > 2)
				maxPlanarSurfaceEdges = maxFaceEdgeCount;
			StructLoadGenerator slg = new StructLoadGenerator(elements, mModel, bToJoinSurface: false, bPlanarClusters: true, bBeamLoads: true, iMaxEdges: maxPlanarSurfaceEdges) ;
			List<StructLoadNode> ls = slg.tributaryAreaLoads(loadings, cases, StructureReference, loadReference, optLoadDir, projectedAreas, SIscale, tribAreaPerims, areas, tol) ;
			List<StructLoad> rls = new List<StructLoad>(ls.Count) ;
			int nextID = mModel.Database.LoadTotal.Last + 1 ;
			for (int i=0 ; i < ls.Count ; i++)
			{
				StructLoad sl = ls[i] ;
				sl.mID = nextID++ ;
				mModel.Database.LoadTotal.Add(sl) ;
				rls.Add(sl) ;
			}
			for(int i = 0 ; i < tribAreaPerims.Count ; i++)
			{
				Curve c = tribAreaPerims[i] ;
				if (c != null)
				{
					c.Transform(GGRhino.GGRhino.mXformToCAD);
					tribAreaPerims[i] = c ;
				}
			}
			return rls ;
		}
		public static int allocateLoadCase(StructLoadCase lc)
		{
			checkLicense();
			// The case's current ID, at least 1, is only a lower bound for the free ID it
			// receives.
			lc.mID = mModel.Database.Cases.nextIndex(Math.Max(lc.mID, 1));
			mModel.Database.Cases.Add(lc);
			return lc.mID ;
		}
		public static int allocateAnalysisCase(StructAnalysisCase ac)
		{
			checkLicense();
			// The analysis case is also attached to its task when that task exists.
			ac.mID = mModel.Database.AnalysisCases.nextIndex(Math.Max(1, ac.mID));
			StructTask task = mModel.Database.Tasks[ac.mTaskId];
			if (task != null)
				task.mAnalysisCases.Add(ac);
			mModel.Database.AnalysisCases.Add(ac);
			return ac.mID ;
		}
		public static void releaseAnalysisCase(int id)
		{
			mModel.Database.AnalysisCases.remove(id, false);
		}
		public static void releaseLoadCase(int id)
		{
			mModel.Database.Cases.remove(id, false);
		}
		public static void resetDatabase()
		{
			mModel.Database.Clear(false) ;
		}
		public static void clearLoads(List<int> existing)
		{
			foreach(int n in existing)
				mModel.Database.LoadTotal.remove(n, false);
		}
		public static StructPropSec findSection(string name)
		{
			return mModel.Database.Sections.getByName(name);
		}
		public static StructMaterial findMaterial(string name)
		{
			return mModel.Database.Materials.getByName(name) ;
		}
		/// <summary>
		/// An empty name falls back to the profile's title, and a name with either prefix is parsed
		/// and replaced by its title when parsing succeeds. A given profile is attached directly;
		/// without one, setGGLibProfile decides, and failure returns null without adding.
		/// </summary>
		public static StructPropSec allocateSection(StructBaseProperties profile, string name, StructMaterial material, StructPropSec.Parameters prms)
		{
			checkLicense();
			if (string.IsNullOrEmpty(name))
				name = profile.Title ;
			else if (name.StartsWith(GGL.n451566) || name.StartsWith(GGL.n451548))
			{
				StructBaseProperties sbp = StructBaseProperties.Parse(name) ;
				if (sbp != null)
					name = sbp.Title ;
			}
			StructPropSec newSP = new StructPropSec(mModel.Database.Sections.nextIndex(prms.LowID), name, material, prms);
			if (profile != null)
			{ 
				newSP.GGLibProfile = profile;
				mModel.Database.Sections.Add(newSP);
				return newSP ;
			}
			if (!newSP.setGGLibProfile(profile, name, 1))
				return null ;
			mModel.Database.Sections.Add(newSP);
			return newSP ;
		}
		/// <summary>
		/// An empty profile string builds properties from the name; otherwise the string is parsed
		/// and also becomes the name when none was given. An empty name throws and a failed parse
		/// returns null; the section is marked as not an in-library profile and labelled with the
		/// name.
		/// </summary>
		public static StructPropSec allocateSection(string profile, string name, StructMaterial material, StructPropSec.Parameters prms)
		{
			checkLicense();
			int id = mModel.Database.Sections.nextIndex(prms.LowID) ;
			StructBaseProperties bp = null ;
			if (string.IsNullOrEmpty(profile))
				bp = new StructBaseProperties(name) ;
			else
			{
				bp = StructBaseProperties.Parse(profile) ;
				if (bp != null && string.IsNullOrEmpty(name))
					name = profile ;
			}
			if (string.IsNullOrEmpty(name))
				throw new Exception("Invalid section name");
			if (name.StartsWith(GGL.n451566) || name.StartsWith(GGL.n451548))
			{
				StructBaseProperties sbp = StructBaseProperties.Parse(name);
				if (sbp != null)
					name = sbp.Title ;
			}
			if (bp == null)
				return null ;
			StructPropSec sp = new StructPropSec(id, name, material, prms);
			sp.Name = name ;
			sp.GGLibProfile = bp ;
			sp.IsGGProfile = false ;
			sp.SSsectionLabel = name ;
			mModel.Database.Sections.Add(sp);
			return sp ;
		}
		/// <summary>
		/// The geometry is duplicated so the caller's object is left unchanged; a tolerance below
		/// 1e-9 becomes 1e-4, and the angle tolerance comes from the active document when there is
		/// one. Returns null when the profile cannot be set.
		/// </summary>
		public static StructPropSec allocateSection(Rhino.Geometry.GeometryBase profile, string name, StructMaterial material, StructPropSec.Parameters prms)
		{
			checkProfileLicense();
			StructPropSec newSP = new StructPropSec(mModel.Database.Sections.nextIndex(prms.LowID), name, material, prms);
			GeometryBase gbr = profile.Duplicate();
			double tol = prms.Tolerance;
			if (tol < 1e-9)
				tol = 1e-4;
			double angtol = 0.017453292519943295 ;
			RhinoDoc doc = RhinoDoc.ActiveDoc ;
			if (doc != null)
				angtol = doc.ModelAngleToleranceRadians;
			if (newSP.setGGLibProfile(gbr, tol, angtol))
			{
				mModel.Database.Sections.Add(newSP);
				return newSP ;
			}
			return null ;
		}
		/// <summary>
		/// An ID equal to the section count removes the last entry; for example with three
		/// sections, ID 3 calls RemoveAt(2). Any other ID adds a section flagged mDummy under that
		/// ID.
		/// </summary>
		public static void releaseSectionProperty(int id)
		{
			if (id == mModel.Database.Sections.Count)
			{
				mModel.Database.Sections.RemoveAt(id-1) ;
				return ;
			}
			StructPropSec sp = new StructPropSec(id) ;
			sp.mDummy = true ;
			mModel.Database.Sections.Add(sp) ;
		}
		/// <summary>
		/// Count is re-read on each pass, so the outcome depends on the order of ids.
		/// </summary>
		public static void releaseSectionProperty(List<int> ids)
		{
			for(int j = 0 ; j < ids.Count ; j++)
			{
				int id = ids[j] ;
				if (id == mModel.Database.Sections.Count)
				{
					mModel.Database.Sections.RemoveAt(id-1) ;
					continue ;
				}
				StructPropSec sp = new StructPropSec(id) ;
				sp.mDummy = true ;
				mModel.Database.Sections.Add(sp) ;
			}
		}
		public static void releaseSpringProperty(int id)
		{
			mModel.Database.SPRProperties.remove(id, false);
		}
		/// <summary>
		/// ID 0 gets the lowest free ID from 1, any other ID is kept; isReference marks the
		/// material external after it is added.
		/// </summary>
		public static int allocateMaterial(StructMaterial sm, bool isReference = false)
		{
			checkLicense();
			if (sm.mID == 0)
				sm.mID = mModel.Database.Materials.nextIndex(1) ;
			mModel.Database.Materials.Add(sm);
			if (isReference)
				sm.Status = ZenviNia.Structure.StructObj.STATUS.EXTERNAL ;
			return sm.mID ;
		}
		public static void releaseMaterial(int id)
		{
			mModel.Database.Materials.remove(id, false);
		}
		/// <summary>
		/// Overwrites the property's ID with the lowest free ID at or above loID.
		/// </summary>
		public static int allocate2dProp(Struct2DProp p, int loID)
		{
			checkLicense();
			int nID = mModel.Database.S2Dpropes.nextIndex(loID);
			p.mID = nID ;
			mModel.Database.S2Dpropes.Add(p);
			return nID ;
		}
		/// <summary>
		/// Keeps a non-zero ID; only 0 is replaced by the lowest free ID from 1.
		/// </summary>
		public static void allocate2dProp(Struct2DProp p)
		{
			checkLicense();
			if (p.mID == 0)
				p.mID =  mModel.Database.S2Dpropes.nextIndex(1) ;
			mModel.Database.S2Dpropes.Add(p);
		}
		/// <summary>
		/// Creates a property carrying only a name, marked external, under the lowest free ID from
		/// 1.
		/// </summary>
		public static Struct2DProp allocate2dPropByRef(string name)
		{
			checkLicense();
			Struct2DProp p = new Struct2DProp(mModel.Database.S2Dpropes.nextIndex(1), name);
			p.Status = ZenviNia.Structure.StructObj.STATUS.EXTERNAL ;
			mModel.Database.S2Dpropes.Add(p);
			return p ;
		}
		public static void release2dProp(int id)
		{
			mModel.Database.S2Dpropes.remove(id, false);
		}
	}
}
