/*
 * A Grasshopper component that creates or remakes a structural beam under a given StructKey from
 * either a curve or two end definitions, plus an orientation reference, roll and attributes.
 * SolveInstance resolves the inputs to node indices, points or a curve, derives a reference point
 * from the curve or the two ends, and uses it to turn the orientation input into an orientation
 * point or node index. Everything is then handed to ggGHUtil.allocateBeam. IDs of output beams are
 * kept in mExistData, and ClearData releases each of them through ggGHUtil.releaseElement, so each
 * new solution first frees the beams made by the previous one.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    public class ggMidasCreateBeam : ggGHCompStructureElement
    {
        /// <summary>
        /// Used to build the component's name, nickname and description.
        /// </summary>
        internal static string sectionkey = "beam";

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }
        /// <summary>
        /// Initializes a new instance of the ggMidasCreateBeam class.
        /// </summary>
        public ggMidasCreateBeam()
          : base(string.Concat(Properties.Resources.ComponentPrefix, "Create", sectionkey), string.Concat("Midas ", sectionkey), string.Concat("Create a Midas ", sectionkey, " Element."))
        {
        }
        /// <summary>
        /// Releases every beam ID recorded by earlier solutions, then empties the list so no ID is
        /// released twice, before the base class clears its data.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
            {
                int index = mExistData[i];
                ggGHUtil.releaseElement(index);
            }
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // StructKey has no default and is not optional, so without it SolveInstance returns
            // with no output.
            pManager.AddIntegerParameter("StructKey", "Index", "StructKey Index - enter existing StructKey Index to modify", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node/Curve/Vector/Plane", "N0/Geo", "Start Node or object defining location, direction or nodes on along curve", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node/Curve/Vector/Plane", "N1/Wrt", string.Concat("End Node or object with respect to to which direction is evaluated.\nN/A if only Node on spine curve is defined.", Environment.NewLine, "Only required if curve is not defined."), GH_ParamAccess.item);
            pManager.AddGenericParameter("Orientation", "Orient", "Orientation Geometry - Surface/Brep, Vector, Point or Node defining the orientation of the Beam", GH_ParamAccess.item);
            pManager[2].Optional = pManager[3].Optional = true;
            pManager.AddNumberParameter("Roll", "Roll", "Beam Rotation - defines roll of orthogonal frame", GH_ParamAccess.item,0);
            pManager.AddGenericParameter("BeamAttributes", "Atts", string.Concat("BeamAttributes. ", Environment.NewLine, "To use Attributes defined by BeamProps assign to BeamProps input on BeamAttributes comp."), GH_ParamAccess.item);
            // Roll defaults to 0; without attributes a default attributes object is used.
            pManager[4].Optional = pManager[5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Beam", "Beam", "Struct Beam", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int structkey = 0;
            if (!DA.GetData(0, ref structkey))
                return;

            // Unset points and the negative indices -1, -2 and -3 mean "not given"; node lookups
            // below require an index above 0, so none of these sentinels is ever taken for a node.
            Point3d pt0 = Point3d.Unset, pt1 = Point3d.Unset, pt2 = Point3d.Unset;
            int n1index = -1, n2index = -2, plnodeindex = -3;

            Curve crv = null;
            Point3d pt = new Point3d();
            IGH_Goo go1 = null;
            // Input 1 is tried as a curve first; only if that fails is it read as an integer node
            // index, a node reference or a point, and any other type ends the solve with no
            // output.
            if (DA.GetData(1, ref go1))
            {
                if (!GH_Convert.ToCurve(go1, ref crv, GH_Conversion.Both))
                {
                    if (go1 is GH_Integer)
                        n1index = ((GH_Goo<int>)go1).Value;
                    else if (go1 is GH_StructPointRef)
                        n1index = ((GH_Goo<StructNode>)go1).Value.ID;
                    else if (GH_Convert.ToPoint3d(go1, ref pt, GH_Conversion.Both))
                        pt0 = pt;
                    else
                        return;
                }
            }
            else
                return;
            Point3d ptPL = new Point3d();
            // Without a curve, input 2 defines the end; if it is missing or converts to nothing
            // usable, the solve ends with no output.
            if (crv == null)
            {
                IGH_Goo go2 = null;
                if (DA.GetData(2, ref go2))
                {
                    if (go2 is GH_Integer)
                        n2index = ((GH_Goo<int>)go2).Value;
                    else if (go2 is GH_StructPointRef)
                        n2index = ((GH_Goo<StructNode>)go2).Value.ID;
                    else
                    {
                        if (!GH_Convert.ToPoint3d(go2, ref pt, GH_Conversion.Both))
                            return;
                        pt1 = pt;
                    }

                    // A point given directly is used as is; a node index is looked up only when
                    // the point is unset and the index is positive, and a missing node leaves that
                    // end unresolved.
                    Point3d pti = pt0, ptj = pt1;
                    if ((!pti.IsValid) && n1index > 0)
                    {
                        IStructNode node = ggGHUtil.Node(n1index);
                        if (node != null)
                            pti = node.Point;
                    }
                    if ((!ptj.IsValid) && n2index > 0)
                    {
                        IStructNode node = ggGHUtil.Node(n2index);
                        if (node != null)
                            ptj = node.Point;
                    }
                    // The reference point is the midpoint of the two ends, e.g. (0,0,0) and
                    // (4,2,0) give (2,1,0); if either end stays unresolved, ptPL stays at the
                    // origin.
                    if (pti.IsValid && ptj.IsValid)
                        ptPL = new Point3d((pti.X + ptj.X) / 2, (pti.Y + ptj.Y) / 2, (pti.Z + ptj.Z) / 2);
                }
                else
                    return;
            }
            else
            {
                // With a curve, the reference point is at the middle of its parameter domain,
                // which need not be the middle of its length.
                Point3d pts = crv.PointAt(crv.Domain.Mid);
                ptPL = new Point3d(pts.X, pts.Y, pts.Z);
            }
            IGH_Goo go3 = null;
            // Orientation is optional; when absent, pt2 stays Unset and plnodeindex stays -3.
            if (DA.GetData(3, ref go3))
            {
                Brep brep = null;
                Surface srf = null;
                // A Brep is tried first; a surface that is not already a Brep is converted to one.
                if (!GH_Convert.ToBrep(go3, ref brep, GH_Conversion.Both))
                {
                    if (GH_Convert.ToSurface(go3, ref srf, GH_Conversion.Both))
                        brep = srf.ToBrep();
                }
                if (brep != null)
                {
                    Point3d ptBrep;
                    double s = 0, t = 0;
                    ComponentIndex ci;
                    Vector3d normal = new Vector3d();
                    // The orientation point sits off the closest point's reference position along
                    // the face normal, scaled by mScaleToCAD, so only the normal's direction
                    // matters. If the search fails, a warning is raised, pt2 stays Unset and the
                    // beam is still created.
                    if (brep.ClosestPoint(ptPL, out ptBrep, out ci, out s, out t, 0, out normal))
                        pt2 = ptPL + (normal * GGRhino.GGRhino.mScaleToCAD);
                    else
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Orientation Geometry not near a face");
                }
                else if (go3 is IStructNode)
                    plnodeindex = ((IStructNode)go3).ID;
                else
                {
                    // A vector is unitized and added to ptPL, so its length does not matter; an
                    // invalid vector leaves pt2 Unset.
                    Vector3d vec = Vector3d.XAxis;
                    if (GH_Convert.ToVector3d(go3, ref vec, GH_Conversion.Both))
                    {
                        if (vec.IsValid)
                        {
                            vec.Unitize();
                            pt2 = ptPL + (vec * GGRhino.GGRhino.mScaleToCAD);
                        }
                    }
                    else
                    {
                        // Otherwise the input is tried as a point, then as an integer node index;
                        // if none converts, the solve ends with no output.
                        if (!GH_Convert.ToPoint3d_Primary(go3, ref pt) && !GH_Convert.ToPoint3d_Secondary(go3, ref pt) && !GH_Convert.ToInt32(go3, out plnodeindex, GH_Conversion.Both))
                            return;
                        else
                            pt2 = pt;
                    }
                }
            }
            double beamRotation = 0;
            DA.GetData(4, ref beamRotation);
            // When no attributes are wired, this freshly constructed GH_BeamAtts is passed on
            // unchanged apart from the key set below.
            GH_BeamAtts atts = new GH_BeamAtts();
            DA.GetData(5, ref atts);
            // The StructKey is the number the beam is made (or remade) under; no section is given.
            atts.Value.mLowID = structkey;
            GH_Beam beam = new GH_Beam((IStructBeam)ggGHUtil.allocateBeam(atts.Value, 0, n1index, n2index, pt0, pt1, crv, plnodeindex, pt2, beamRotation));
            // Only a valid beam is output and recorded, so ClearData releases only beams this
            // component actually handed out.
            if (beam.IsValid)
            {
                DA.SetData(0, beam);
                mExistData.Add(beam.Value.ID);
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{a81c7260-1f94-43dc-82cd-c60d41aa6363}"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.CreateBeam;
            }
        }
    }
}
