/*
 * Holds the analysis model's data and the state shared while drawing it into Rhino. StructureModel
 * owns one StructDatabase, whose StructCollection instances file each kind of model object under
 * its number, in number order. The database keeps nodes linked to the elements and lines that use
 * them, finds or allocates nodes by distance, and removes objects together with their drawn
 * document objects. StructDocOptions and StructRhinoContext are static fields, so every model
 * shares one set of options and one set of layers, and makeLayers must fill the layers before
 * anything is drawn on them. IfcExportCache holds the types, materials, profiles and relationships
 * reused within one IFC export.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Base of the analysis model: its data, the shared options and the drawing context.
    /// </summary>
    public class StructureModel
    {
        internal StructDatabase Database;
        internal double mPointTol = 0.001;
        internal StructureAnalysisModel.NameLookup mPrimaryNames, mSecondaryNames;
        /// <summary>
        /// Built once, when the class is first used, so the saved settings are read into it only at
        /// that time.
        /// </summary>
        internal static StructDocOptions Options = new StructDocOptions();
        internal static StructRhinoContext RhinoContext = new StructRhinoContext();

        internal StructureModel(double lengthTol)
        {
            // When this model is not a StructureAnalysisModel the cast gives null, and objects
            // added to its collections get no owning model.
            Database = new StructDatabase(this as StructureAnalysisModel, lengthTol);
        }

        /// <summary>
        /// Reads a name mapping, one "name=address" (or tab-separated) pair a line.
        /// </summary>
        internal StructureAnalysisModel.NameLookup readNameMapping(string mappingText, bool ignoreComments)
        {
            StructureAnalysisModel.NameLookup lookup = new StructureAnalysisModel.NameLookup();
            // Splitting at both '\n' and '\r' leaves an empty entry between the two characters of
            // a Windows line ending; the blank-line test skips it.
            foreach (string line in (mappingText ?? "").Split('\n', '\r'))
            {
                if (string.IsNullOrWhiteSpace(line) || (ignoreComments && TextFile.isComment(line.Trim())))
                    continue;
                // Splits only at the first '=' or tab: "A=B=C" maps "A" to "B=C". Nothing is
                // trimmed, so "A = B" gives the key "A " and the value " B". Lines with no
                // separator are dropped.
                string[] pair = line.Split(new[] { '=', '\t' }, 2);
                if (pair.Length == 2)
                    lookup.Add(pair[0], pair[1]);
            }
            return lookup;
        }

        internal class ScaleFactors
        {
            /// <summary>
            /// Both start at 1, meaning no scaling.
            /// </summary>
            internal double mLength = 1, mForce = 1;
        }

        /// <summary>
        /// What one IFC export shares between its steps.
        /// </summary>
        internal class IfcExportCache
        {
            internal Dictionary<int, Ifc.IfcSlabType> mSlabTypes = new Dictionary<int, Ifc.IfcSlabType>();
            internal Dictionary<int, Ifc.IfcMaterial> mMaterials = new Dictionary<int, Ifc.IfcMaterial>();
            internal Dictionary<int, Ifc.IfcProfileDef> mProfiles = new Dictionary<int, Ifc.IfcProfileDef>();
            /// <summary>
            /// Keyed by object reference, so two distinct objects with the same number get separate
            /// relationships.
            /// </summary>
            internal Dictionary<StructObj, List<Ifc.IfcRelAssociates>> mAssociations = new Dictionary<StructObj, List<Ifc.IfcRelAssociates>>();

            /// <summary>
            /// Ties the item to what the owner (a section or 2D property) is made of: the
            /// relationships are made with the first item, named and numbered as the owner.
            /// </summary>
            internal void Associate(StructObj owner, Ifc.IfcObjectDefinition item, Func<List<Ifc.IfcRelAssociates>> make)
            {
                // make runs only the first time an owner is seen. For section 5 named "IPE200",
                // the relationships it returns are named "IPE200" and described "5". Every later
                // item for that owner is added to the same relationships.
                List<Ifc.IfcRelAssociates> rels;
                if (!mAssociations.TryGetValue(owner, out rels))
                {
                    mAssociations[owner] = rels = make();
                    foreach (Ifc.IfcRelAssociates r in rels)
                    {
                        r.Name = owner.Name;
                        r.Description = owner.ID.ToString();
                    }
                }
                foreach (Ifc.IfcRelAssociates r in rels)
                    r.RelatedObjects.Add(item);
            }
        }
    }

    /// <summary>
    /// The options every model shares.
    /// </summary>
    public class StructDocOptions
    {
        /// <summary>
        /// New options start from the saved settings.
        /// </summary>
        public StructDocOptions()
        {
            // Field initializers run before this body, so the saved settings overwrite the
            // defaults declared below.
            ggAssembly.mOptions.Apply(this);
        }

        internal double pointTol = 0.001, dNodeTol = 0.001;
        internal bool optDrawNodes = true, optDrawCL = true, optDrawCLon3dLayer, optDraw2DCL, optDraw3D;
        internal bool optDrawLines = true, optDrawArea = true, optDrawDummyNodes = true, optDrawUnused = true;
        internal bool optExtrudeArea, optExtrude2d, optContourLayers, optMultipleModel, optDeleteExisting = true, optDraw3DbyLayer;
    }

    /// <summary>
    /// The layers the model is drawn on, under one root layer of the document.
    /// </summary>
    public class StructRhinoContext
    {
        /// <summary>
        /// Placeholders that are not in any document; makeLayers replaces them with the document's
        /// own layers.
        /// </summary>
        internal Layer mCentreLineLayer = new Layer(), mNodeLayer = new Layer(), mLayer3DAreas = new Layer();
        internal Layer mPolyLineLayer = new Layer(), mContourLayer = new Layer(), currentStorey = new Layer();
        internal List<Guid> mExistingObjects;
        internal bool mReset = true, isClean;

        /// <summary>
        /// Finds or makes the root layer and its sub-layers for nodes, centre lines, 3D objects,
        /// polylines and contours.
        /// </summary>
        internal void makeLayers(RhinoDoc doc, string layerName, bool reset)
        {
            // The root is looked up by its own name as a full path. Its sub-layers use
            // "root::name", for example "Model::Nodes" for a root called "Model".
            Layer root = Find(doc, layerName, null, Color.Black);
            mNodeLayer = Find(doc, "Nodes", root, Color.Red);
            mCentreLineLayer = Find(doc, "CentreLines", root, Color.Blue);
            mLayer3DAreas = Find(doc, "3D", root, Color.Gray);
            mPolyLineLayer = Find(doc, "PolyLines", root, Color.Green);
            mContourLayer = Find(doc, "Contours", root, Color.Orange);
            // Until something else sets it, storey objects go on the centre-line layer.
            currentStorey = mCentreLineLayer;
            mReset = reset;
        }

        internal static Layer Find(RhinoDoc doc, string name, Layer parent, Color colour)
        {
            // An existing layer keeps its own colour; the colour given here is used only when the
            // layer has to be made.
            int index = doc.Layers.FindByFullPath(parent == null ? name : parent.FullPath + "::" + name, -1);
            if (index < 0)
                index = doc.Layers.Add(new Layer { Name = name, ParentLayerId = parent == null ? Guid.Empty : parent.Id, Color = colour });
            return doc.Layers[index];
        }

        /// <summary>
        /// Readies the document to draw the model in: its layers made, the drawn state reset.
        /// </summary>
        internal void cleanRhinoDoc(RhinoDoc doc, StructureAnalysisModel model, bool deleteExisting, bool reset)
        {
            // Without a document no layers are made, but isClean is still set.
            if (doc != null)
                makeLayers(doc, StructureAnalysisModel.ModelLayerName, reset);
            isClean = true;
        }
    }

    /// <summary>
    /// Model objects of one kind, keyed by their number.
    /// </summary>
    public interface IStructCollection
    {
        void Clear();
    }

    /// <summary>
    /// Sorted by number, so enumeration, Last and RemoveAt all follow ascending numbers.
    /// </summary>
    public class StructCollection<T> : IStructCollection, IEnumerable<T> where T : StructObj
    {
        private readonly SortedDictionary<int, T> mItems = new SortedDictionary<int, T>();
        private readonly StructureAnalysisModel mOwner;

        internal StructCollection(StructureAnalysisModel owner)
        {
            mOwner = owner;
        }

        /// <summary>
        /// The object with this number, or null.
        /// </summary>
        public T this[int id]
        {
            get
            {
                T item;
                // A missing number gives null rather than throwing, and callers test for null.
                return mItems.TryGetValue(id, out item) ? item : null;
            }
        }

        /// <summary>
        /// The highest number in use, 0 when empty.
        /// </summary>
        public int Last { get { return mItems.Count == 0 ? 0 : mItems.Keys.Last(); } }
        public int Count { get { return mItems.Count; } }

        /// <summary>
        /// Adds or replaces the object under its number; the collection's model becomes its owner.
        /// </summary>
        public bool Add(T item)
        {
            // An object whose number is already present replaces the earlier one, whose drawn
            // object is not deleted here.
            if (item == null)
                return false;
            item.mModel = mOwner;
            mItems[item.ID] = item;
            return true;
        }

        /// <summary>
        /// Leaves mModel untouched, so an object shared by a copied database still belongs to its
        /// first model.
        /// </summary>
        internal void AddShared(T item)
        {
            mItems[item.ID] = item;
        }

        /// <summary>
        /// The lowest free number at or above n (and at least 1).
        /// </summary>
        public int nextIndex(int n)
        {
            // With numbers 1, 2 and 4 in use, nextIndex(0) starts at 1 and returns 3; nextIndex(4)
            // returns 5.
            int id = Math.Max(1, n);
            while (mItems.ContainsKey(id))
                id++;
            return id;
        }

        public bool remove(int id, bool deleteDrawn)
        {
            T item = this[id];
            if (item == null)
                return false;
            // The drawn object is deleted from the active document, not from a document the caller
            // chooses.
            if (deleteDrawn)
                item.deleteObj(RhinoDoc.ActiveDoc);
            return mItems.Remove(id);
        }

        /// <summary>
        /// Removes the index-th object in number order.
        /// </summary>
        public void RemoveAt(int index)
        {
            // An index out of range is ignored. ElementAt walks the keys, so the cost grows with
            // the index.
            if (index >= 0 && index < mItems.Count)
                mItems.Remove(mItems.Keys.ElementAt(index));
        }

        public T getByName(string name)
        {
            // The comparison ignores case. When several objects share a name, the lowest-numbered
            // one is returned.
            return mItems.Values.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void Clear()
        {
            mItems.Clear();
        }

        /// <summary>
        /// Enumerates a copy of the values, so objects can be added or removed inside a foreach
        /// without an exception.
        /// </summary>
        public IEnumerator<T> GetEnumerator() { return mItems.Values.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// The model's data: every collection of model objects, and the operations that keep nodes,
    /// elements and lines linked to each other.
    /// </summary>
    public class StructDatabase
    {
        internal readonly StructureAnalysisModel mOwner;
        /// <summary>
        /// Nodes and Points are separate collections with separate numbering; each allocation and
        /// release method works on only one of them.
        /// </summary>
        internal StructCollection<StructNode> Nodes, Points;
        internal StructCollection<StructElem> Elements;
        internal StructCollection<StructLine> Lines;
        internal StructCollection<StructArea> StructuralSurfaceMembers;
        internal StructCollection<StructPolyLine> PolyLines;
        internal StructCollection<StructGridLine> GridLines;
        internal StructCollection<StructGridPlane> GridPlanes;
        internal StructCollection<BuildingStory> Storeys;
        internal StructCollection<StructPropSec> Sections;
        internal StructCollection<Struct2DProp> S2Dpropes;
        internal StructCollection<StructMaterial> Materials;
        internal StructCollection<StructLoadCase> Cases;
        internal StructCollection<StructLoad> LoadTotal;
        internal StructCollection<StructLoadCaseCombination> Combinations;
        internal StructCollection<StructAnalysisCase> AnalysisCases;
        internal StructCollection<StructTask> Tasks;
        internal StructCollection<StructList> Lists;
        internal StructCollection<StructConstraint> Constraints;
        internal StructCollection<StructStage> Stages;
        internal StructCollection<StructAxis> Axes;
        internal StructCollection<StructObj> SPRProperties;
        /// <summary>
        /// Node pairs that count as used when nodes are drawn.
        /// </summary>
        internal List<StructLink> Links = new List<StructLink>();
        /// <summary>
        /// The tolerance getNode uses when it looks for an existing node.
        /// </summary>
        internal double mLengthTol;
        internal string mSourcePath = "", mSourceName = "";
        internal double unitScaleLength = 1;

        internal StructDatabase(StructureAnalysisModel owner, double lengthTol)
        {
            mOwner = owner;
            mLengthTol = lengthTol;
            Nodes = new StructCollection<StructNode>(owner);
            Points = new StructCollection<StructNode>(owner);
            Elements = new StructCollection<StructElem>(owner);
            Lines = new StructCollection<StructLine>(owner);
            StructuralSurfaceMembers = new StructCollection<StructArea>(owner);
            PolyLines = new StructCollection<StructPolyLine>(owner);
            GridLines = new StructCollection<StructGridLine>(owner);
            GridPlanes = new StructCollection<StructGridPlane>(owner);
            Storeys = new StructCollection<BuildingStory>(owner);
            Sections = new StructCollection<StructPropSec>(owner);
            S2Dpropes = new StructCollection<Struct2DProp>(owner);
            Materials = new StructCollection<StructMaterial>(owner);
            Cases = new StructCollection<StructLoadCase>(owner);
            LoadTotal = new StructCollection<StructLoad>(owner);
            Combinations = new StructCollection<StructLoadCaseCombination>(owner);
            AnalysisCases = new StructCollection<StructAnalysisCase>(owner);
            Tasks = new StructCollection<StructTask>(owner);
            Lists = new StructCollection<StructList>(owner);
            Constraints = new StructCollection<StructConstraint>(owner);
            Stages = new StructCollection<StructStage>(owner);
            Axes = new StructCollection<StructAxis>(owner);
            SPRProperties = new StructCollection<StructObj>(owner);
        }

        /// <summary>
        /// A copy for another model: nodes, elements and lines are copied, the rest is shared.
        /// </summary>
        internal StructDatabase(StructureAnalysisModel owner, StructDatabase source) : this(owner, source.mLengthTol)
        {
            // Nodes, points and elements are copied, so the copies take the new model as owner.
            foreach (StructNode n in source.Nodes)
                Nodes.Add(new StructNode(n));
            foreach (StructNode n in source.Points)
                Points.Add(new StructNode(n));
            foreach (StructElem e in source.Elements)
                Elements.Add(new StructElem(e));
            // The line's number and name are set again after its copy constructor.
            foreach (StructLine l in source.Lines)
                Lines.Add(new StructLine(l) { mID = l.mID, m_sName = l.m_sName });
            // These are shared by reference and keep their first owner. Polylines, grid lines,
            // grid planes, storeys, combinations, analysis cases, tasks, axes and spring
            // properties start empty in the copy.
            foreach (StructArea a in source.StructuralSurfaceMembers) StructuralSurfaceMembers.AddShared(a);
            foreach (StructPropSec s in source.Sections) Sections.AddShared(s);
            foreach (Struct2DProp p in source.S2Dpropes) S2Dpropes.AddShared(p);
            foreach (StructMaterial m in source.Materials) Materials.AddShared(m);
            foreach (StructLoadCase c in source.Cases) Cases.AddShared(c);
            foreach (StructLoad l in source.LoadTotal) LoadTotal.AddShared(l);
            foreach (StructList l in source.Lists) Lists.AddShared(l);
            foreach (StructConstraint c in source.Constraints) Constraints.AddShared(c);
            foreach (StructStage s in source.Stages) Stages.AddShared(s);
            // Copies the list, but the StructLink objects in it are the same ones the source
            // holds.
            Links.AddRange(source.Links);
            mSourcePath = source.mSourcePath;
            mSourceName = source.mSourceName;
            unitScaleLength = source.unitScaleLength;
        }

        private IEnumerable<StructObj> Drawn
        {
            get
            {
                // Lists every collection that can hold drawn objects. Each part enumerates its own
                // snapshot when the sequence is walked.
                return Nodes.Cast<StructObj>().Concat(Points).Concat(Elements).Concat(Lines).Concat(StructuralSurfaceMembers)
                    .Concat(PolyLines).Concat(GridLines);
            }
        }

        /// <summary>
        /// Forgets what was drawn; with deleteExisting the drawn objects leave the document too.
        /// </summary>
        internal void forgetDrawn(bool deleteExisting)
        {
            // Works on the active document, whatever document the caller is using.
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            foreach (StructObj o in Drawn)
            {
                if (deleteExisting && doc != null && o.Guid != Guid.Empty)
                    doc.Objects.Delete(o.Guid, true);
                // Cleared even without deleting, so the objects stay in the document but are no
                // longer tied to the model, and a later redraw adds new ones beside them.
                o.Guid = Guid.Empty;
                StructNode n = o as StructNode;
                if (n != null)
                    n.mDrawn = false;
            }
        }

        /// <summary>
        /// The node is no longer drawn.
        /// </summary>
        internal void nodeNotDrawn(int nodeId, bool points)
        {
            StructNode n = (points ? Points : Nodes)[nodeId];
            if (n != null)
                n.mDrawn = false;
        }

        /// <summary>
        /// Searches every node, so the cost grows with the node count.
        /// </summary>
        private static StructNode Allocate(StructCollection<StructNode> nodes, Point3d pt, ref int loId, double tol, out bool linked)
        {
            linked = false;
            if (tol >= 0)
            {
                StructNode best = null;
                double bestD = double.MaxValue;
                foreach (StructNode n in nodes)
                {
                    double d = n.LocalPoint.DistanceTo(pt);
                    // Keeps the nearest node within tol, and the strict < lets the lowest-numbered
                    // node win a tie. With tol 0.001, nodes at 0.0005 and 0.0002 give the second
                    // one.
                    if (d <= tol && d < bestD)
                    {
                        best = n;
                        bestD = d;
                    }
                }
                if (best != null)
                {
                    linked = true;
                    return best;
                }
            }
            // loId becomes the lowest free number at or above it and is handed back by ref, so the
            // next call continues from there.
            loId = nodes.nextIndex(loId);
            StructNode node = new StructNode(loId, pt);
            nodes.Add(node);
            return node;
        }

        /// <summary>
        /// The node within tol of pt, else a new one numbered at or after loId. A negative tol
        /// always makes a new node.
        /// </summary>
        internal StructNode getAllocate(Point3d pt, ref int loId, double tol, out bool linked)
        {
            return Allocate(Nodes, pt, ref loId, tol, out linked);
        }

        internal StructNode getAllocatePoint(Point3d pt, ref int loId, double tol, out bool linked)
        {
            return Allocate(Points, pt, ref loId, tol, out linked);
        }

        internal StructNode getNode(Point3d pt, ref int loId, out bool linked)
        {
            // Uses the database's own length tolerance.
            return getAllocate(pt, ref loId, mLengthTol, out linked);
        }

        internal void addNode(StructNode node)
        {
            Nodes.Add(node);
        }

        internal bool addPoint(StructNode point)
        {
            return Points.Add(point);
        }

        /// <summary>
        /// Adds the element and registers it on its nodes, which must be set first.
        /// </summary>
        internal bool addElement(StructElem e)
        {
            if (e == null || e.Nodes == null)
                return false;
            Elements.Add(e);
            // Node numbers with no node in Nodes are skipped, without an error.
            foreach (int id in e.Nodes)
            {
                StructNode n = Nodes[id];
                if (n != null)
                    n.addElement(e.ID);
            }
            return true;
        }

        internal bool addLine(StructLine line)
        {
            if (line == null)
                return false;
            Lines.Add(line);
            // Only the first two node numbers, the ends, are told about the line.
            if (line.mNodeIDs != null)
                foreach (int id in line.mNodeIDs.Take(2))
                {
                    StructNode n = Nodes[id];
                    if (n != null)
                        n.addLine(line);
                }
            return true;
        }

        /// <summary>
        /// One user less for the node; at none it leaves the model and the document.
        /// </summary>
        internal void releaseNode(StructNode node)
        {
            // Decremented on every call; the node is removed only when its count reaches zero or
            // below.
            node.Count -= 1;
            if (node.Count > 0)
                return;
            node.deleteObj(RhinoDoc.ActiveDoc);
            // Passes false because the drawn object was deleted just above.
            Nodes.remove(node.ID, false);
        }

        internal void releasePoint(StructNode point, bool keepDrawn)
        {
            // The point is removed whatever its count; keepDrawn only decides whether its drawn
            // object stays.
            if (!keepDrawn)
                point.deleteObj(RhinoDoc.ActiveDoc);
            Points.remove(point.ID, false);
        }

        /// <summary>
        /// First call: the element leaves its nodes. Second call (remove): it leaves the model
        /// and the document.
        /// </summary>
        internal void releaseElement(StructElem e, bool remove)
        {
            // The first step only unlinks the element from its nodes; the element itself stays in
            // Elements.
            if (!remove)
            {
                foreach (int id in e.Nodes ?? new int[0])
                {
                    StructNode n = Nodes[id];
                    if (n != null)
                        n.removeElement(e.ID);
                }
                return;
            }
            e.deleteObj(RhinoDoc.ActiveDoc);
            Elements.remove(e.ID, false);
        }

        internal void removeElement(StructElem e, bool keepDrawn)
        {
            releaseElement(e, false);
            // With keepDrawn the element leaves the collection but its drawn object and mGuid
            // stay.
            if (!keepDrawn)
                releaseElement(e, true);
            else
                Elements.remove(e.ID, false);
        }

        internal void removeCurve(int id)
        {
            StructLine l = Lines[id];
            if (l == null)
                return;
            // Every node is asked to drop the line, not only its end nodes.
            foreach (StructNode n in Nodes)
                n.removeLine(l);
            l.deleteObj(RhinoDoc.ActiveDoc);
            Lines.remove(id, false);
        }

        /// <summary>
        /// Deletes the drawn object and forgets it on the model object that drew it.
        /// </summary>
        internal void deleteRhinoStructObject(RhinoDoc doc, Guid id)
        {
            // A linear search over all drawn model objects. An id no model object holds is deleted
            // from the document directly.
            StructObj o = Drawn.FirstOrDefault(x => x.Guid == id);
            if (o != null)
                o.deleteObj(doc);
            else if (doc != null)
                doc.Objects.Delete(id, true);
        }

        internal void Clear(bool deleteDrawn)
        {
            // Runs while the collections still hold their objects, otherwise the drawn ids would
            // be lost before they could be deleted.
            forgetDrawn(deleteDrawn);
            foreach (IStructCollection c in new IStructCollection[] { Nodes, Points, Elements, Lines, StructuralSurfaceMembers, PolyLines, GridLines, GridPlanes, Storeys, Sections, S2Dpropes, Materials, Cases, LoadTotal, Combinations, AnalysisCases, Tasks, Lists, Constraints, Stages, Axes, SPRProperties })
                c.Clear();
            Links.Clear();
        }
    }
}
