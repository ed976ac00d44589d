using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Props
{
    /// <summary>
    /// A section shape, named by its title.
    /// </summary>
    public class StructBaseProperties
    {
        internal string Title = "";

        public StructBaseProperties()
        {
        }

        public StructBaseProperties(string name)
        {
            Title = name ?? "";
        }

        /// <summary>
        /// Reads a shape given as its code and dimensions (metres), "STD" in front optional:
        /// R h b, RHS h b tw tf, C d, CHS d t, I h b tw tf [r], A h bTop tw tfTop b tfBottom. Null
        /// when the text is no such shape.
        /// </summary>
        public static StructBaseProperties Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            List<string> parts = text.Split(new[] { ' ', '\t', '%' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (parts.Count > 0 && string.Compare(parts[0], "STD", true) == 0)
                parts.RemoveAt(0);
            if (parts.Count < 2)
                return null;
            List<double> d = new List<double>();
            foreach (string p in parts.Skip(1))
            {
                double v;
                if (!double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    return null;
                d.Add(v);
            }
            StructBaseProperties sbp = null;
            switch (parts[0].ToUpperInvariant())
            {
                case "R":
                    if (d.Count >= 2) sbp = new StructRectProperties { h = d[0], b = d[1] };
                    break;
                case "RHS":
                    if (d.Count >= 3) sbp = new StructRHSProperties { h = d[0], b = d[1], tw = d[2], tf = d.Count > 3 ? d[3] : double.NaN };
                    break;
                case "C":
                    sbp = new StructCircProperties { d = d[0] };
                    break;
                case "CHS":
                    if (d.Count >= 2) sbp = new StructCHSProperties { d = d[0], t = d[1] };
                    break;
                case "I":
                    if (d.Count >= 4) sbp = new StructIProperties { h = d[0], b = d[1], tw = d[2], tf = d[3], r = d.Count > 4 ? d[4] : double.NaN };
                    break;
                case "A":
                    if (d.Count >= 6) sbp = new StructAsymmetricIProperties { h = d[0], bTop = d[1], tw = d[2], tfTop = d[3], b = d[4], tfBottom = d[5] };
                    break;
            }
            if (sbp != null)
                sbp.Title = text.Trim();
            return sbp;
        }

        /// <summary>
        /// The section's outline about its centre, across (X) and up (Y): the outer loop, then
        /// any hole. Null when the shape has no outline.
        /// </summary>
        internal virtual List<List<Point3d>> Outline()
        {
            return null;
        }

        /// <summary>
        /// The shape as an IFC profile of the name; null when it has none.
        /// </summary>
        internal virtual IfcProfileDef ifcProfile(DatabaseIfc db, string name)
        {
            return null;
        }

        protected static List<Point3d> Box(double width, double depth)
        {
            double x = width / 2, y = depth / 2;
            return new List<Point3d> { new Point3d(-x, -y, 0), new Point3d(x, -y, 0), new Point3d(x, y, 0), new Point3d(-x, y, 0) };
        }

        protected static List<Point3d> Ring(double diameter)
        {
            return Enumerable.Range(0, 32).Select(i => new Point3d(diameter / 2 * Math.Cos(i * Math.PI / 16), diameter / 2 * Math.Sin(i * Math.PI / 16), 0)).ToList();
        }

        /// <summary>
        /// An I: the top flange (width, thickness), the web, the bottom flange.
        /// </summary>
        protected static List<Point3d> IShape(double depth, double web, double topWidth, double topThickness, double bottomWidth, double bottomThickness)
        {
            double y = depth / 2, w = web / 2, t = topWidth / 2, b = bottomWidth / 2;
            return new List<Point3d> { new Point3d(-b, -y, 0), new Point3d(b, -y, 0), new Point3d(b, -y + bottomThickness, 0), new Point3d(w, -y + bottomThickness, 0),
                new Point3d(w, y - topThickness, 0), new Point3d(t, y - topThickness, 0), new Point3d(t, y, 0), new Point3d(-t, y, 0),
                new Point3d(-t, y - topThickness, 0), new Point3d(-w, y - topThickness, 0), new Point3d(-w, -y + bottomThickness, 0), new Point3d(-b, -y + bottomThickness, 0) };
        }
    }

    public class StructRectProperties : StructBaseProperties
    {
        internal double h, b;
        internal override List<List<Point3d>> Outline() { return h > 0 && b > 0 ? new List<List<Point3d>> { Box(b, h) } : null; }
        internal override IfcProfileDef ifcProfile(DatabaseIfc db, string name) { return new IfcRectangleProfileDef(db, name, b, h); }
    }

    public class StructRHSProperties : StructRectProperties
    {
        internal double tw, tf = double.NaN;

        /// <summary>
        /// The flange thickness; the wall thickness when none is given, as the text export
        /// writes it.
        /// </summary>
        internal double Flange { get { return double.IsNaN(tf) || Math.Abs(tf) < 0.000001 ? tw : tf; } }

        internal override List<List<Point3d>> Outline()
        {
            List<List<Point3d>> o = base.Outline();
            if (o != null && tw > 0 && b > 2 * tw && h > 2 * Flange)
                o.Add(Box(b - 2 * tw, h - 2 * Flange));
            return o;
        }

        internal override IfcProfileDef ifcProfile(DatabaseIfc db, string name) { return new IfcRectangleHollowProfileDef(db, name, b, h, tw); }
    }

    public class StructCircProperties : StructBaseProperties
    {
        internal double d;
        internal override List<List<Point3d>> Outline() { return d > 0 ? new List<List<Point3d>> { Ring(d) } : null; }
        internal override IfcProfileDef ifcProfile(DatabaseIfc db, string name) { return new IfcCircleProfileDef(db, name, d / 2); }
    }

    public class StructCHSProperties : StructCircProperties
    {
        internal double t;

        internal override List<List<Point3d>> Outline()
        {
            List<List<Point3d>> o = base.Outline();
            if (o != null && t > 0 && d > 2 * t)
                o.Add(Ring(d - 2 * t));
            return o;
        }

        internal override IfcProfileDef ifcProfile(DatabaseIfc db, string name) { return new IfcCircleHollowProfileDef(db, name, d / 2, t); }
    }

    public class StructIProperties : StructBaseProperties
    {
        internal double h, b, tw, tf, r = double.NaN, er = double.NaN;
        internal override List<List<Point3d>> Outline() { return h > 0 && b > 0 ? new List<List<Point3d>> { IShape(h, tw, b, tf, b, tf) } : null; }
        internal override IfcProfileDef ifcProfile(DatabaseIfc db, string name) { return new IfcIShapeProfileDef(db, name, b, h, tw, tf, r); }
    }

    /// <summary>
    /// An I whose flanges differ: the top flange bTop wide and tfTop thick, the bottom flange b wide
    /// and tfBottom thick, in the order the text export writes them.
    /// </summary>
    public class StructAsymmetricIProperties : StructIProperties
    {
        internal double bTop, tfTop, tfBottom;
        internal override List<List<Point3d>> Outline() { return h > 0 && b > 0 ? new List<List<Point3d>> { IShape(h, tw, bTop, tfTop, b, tfBottom) } : null; }
        internal override IfcProfileDef ifcProfile(DatabaseIfc db, string name) { return new IfcAsymmetricIShapeProfileDef(db, name, b, h, tw, tfBottom, bTop, tfTop); }
    }

    public class StructMaterial : StructObj
    {
        internal int coq;
        internal string coo = "";
        internal double E, cog, coj, unitWeight;

        public StructMaterial()
        {
        }

        internal StructMaterial(int id, string name) : base(id, name)
        {
        }

        /// <summary>
        /// The material as IFC, made once an export.
        /// </summary>
        internal IfcMaterial ifcMaterial(DatabaseIfc db, StructureModel.IfcExportCache cache)
        {
            IfcMaterial m;
            if (!cache.mMaterials.TryGetValue(mID, out m))
                cache.mMaterials[mID] = m = new IfcMaterial(db, Name);
            return m;
        }

        public override string ToString()
        {
            return "MAT\t" + mID.ToString() + "\t" + Name + "\t" + coo + "\t" + E.ToString(ggBasic.niDOT) + "\t" + cog.ToString(ggBasic.niDOT) + "\t" + coj.ToString(ggBasic.niDOT);
        }
    }

    /// <summary>
    /// A beam section: a name, its shape and material.
    /// </summary>
    public class StructPropSec : StructObj
    {
        public class Parameters
        {
            public int LowID = 1;
            public double Tolerance;
        }

        internal StructBaseProperties GGLibProfile;
        internal StructMaterial mMaterial;
        internal Parameters mParameters = new Parameters();
        internal bool IsGGProfile = true;
        internal string SSsectionLabel = "";
        internal bool mDummy;

        public StructPropSec()
        {
        }

        internal StructPropSec(int id) : base(id)
        {
        }

        internal StructPropSec(int id, string name) : base(id, name)
        {
        }

        internal StructPropSec(int id, string name, StructMaterial material, Parameters prms) : base(id, name)
        {
            mMaterial = material;
            if (prms != null)
                mParameters = prms;
        }

        internal StructPropSec(StructPropSec sp) : base(sp)
        {
            if (sp == null)
                return;
            GGLibProfile = sp.GGLibProfile;
            mMaterial = sp.mMaterial;
            mParameters = sp.mParameters;
            IsGGProfile = sp.IsGGProfile;
            SSsectionLabel = sp.SSsectionLabel;
            mDummy = sp.mDummy;
        }

        /// <summary>
        /// Reads the shape from the section's name when it has none yet.
        /// </summary>
        internal void initSection(bool force)
        {
            if (GGLibProfile == null || force)
                GGLibProfile = StructBaseProperties.Parse(Name);
        }

        internal bool setGGLibProfile(StructBaseProperties profile, string name, int option)
        {
            GGLibProfile = profile ?? StructBaseProperties.Parse(name);
            return GGLibProfile != null;
        }

        /// <summary>
        /// The shape of a drawn closed planar outline: a circle gives a round section, anything
        /// else the rectangle around it in its own plane.
        /// </summary>
        internal bool setGGLibProfile(GeometryBase profile, double tol, double angleTol)
        {
            Curve c = profile as Curve;
            Plane pl;
            if (c == null || !c.IsClosed || !c.TryGetPlane(out pl))
                return false;
            c = c.DuplicateCurve();
            c.Transform(GGRhino.GGRhino.mXformFromCAD);
            c.TryGetPlane(out pl);
            if (c.IsArc())
                GGLibProfile = new StructCircProperties { d = c.GetLength() / Math.PI, Title = Name };
            else
            {
                c.Transform(Transform.ChangeBasis(Plane.WorldXY, pl));
                BoundingBox bb = c.GetBoundingBox(true);
                GGLibProfile = new StructRectProperties { h = bb.Max.Y - bb.Min.Y, b = bb.Max.X - bb.Min.X, Title = Name };
            }
            return true;
        }

        internal List<List<Point3d>> Outline()
        {
            initSection(false);
            return GGLibProfile == null ? null : GGLibProfile.Outline();
        }

        /// <summary>
        /// The section's profile, made once an export; null when the section has no shape.
        /// </summary>
        internal IfcProfileDef ifcProfile(DatabaseIfc db, StructureModel.IfcExportCache cache)
        {
            IfcProfileDef p;
            initSection(false);
            if (!cache.mProfiles.TryGetValue(mID, out p))
                cache.mProfiles[mID] = p = GGLibProfile == null ? null : GGLibProfile.ifcProfile(db, Name);
            return p;
        }

        /// <summary>
        /// Ties the item to the section's profile and material: in IFC4 a material profile set,
        /// in IFC2X3 the profile's properties and the material.
        /// </summary>
        internal void ifcAssociate(IfcObjectDefinition item, DatabaseIfc db, StructureModel.IfcExportCache cache)
        {
            cache.Associate(this, item, () =>
            {
                IfcProfileDef profile = ifcProfile(db, cache);
                IfcMaterial material = mMaterial == null ? null : mMaterial.ifcMaterial(db, cache);
                List<IfcRelAssociates> rels = new List<IfcRelAssociates>();
                if (profile != null && db.Release != ReleaseVersion.IFC2x3)
                    rels.Add(new IfcRelAssociatesMaterial(new IfcMaterialProfileSet(new IfcMaterialProfile(Name, material, profile))));
                else
                {
                    if (profile != null)
                        rels.Add(new IfcRelAssociatesProfileProperties(new IfcGeneralProfileProperties(Name, profile)));
                    if (material != null)
                        rels.Add(new IfcRelAssociatesMaterial(material));
                }
                return rels;
            });
        }

        /// <summary>
        /// The sub-layer of the 3D layer named after the section.
        /// </summary>
        internal int get3DLayer(RhinoDoc doc)
        {
            return StructRhinoContext.Find(doc, string.IsNullOrEmpty(Name) ? "Section_" + mID.ToString() : Name, doc.Layers[StructureModel.RhinoContext.mLayer3DAreas.LayerIndex], System.Drawing.Color.Gray).Index;
        }

        public override string ToString()
        {
            return "PROP_SEC\t" + mID.ToString() + "\t" + Name + "\t" + (GGLibProfile == null ? "" : GGLibProfile.Title);
        }
    }

    /// <summary>
    /// A plate or shell property: its material and thickness.
    /// </summary>
    public class Struct2DProp : StructObj
    {
        public class Parameters
        {
            public int LowID = 1;
            public double Thickness;
        }

        internal int mMatIndex;
        internal double mThickness;

        public Struct2DProp()
        {
        }

        internal Struct2DProp(int id, string name) : base(id, name)
        {
        }

        /// <summary>
        /// Ties the item to the property's material.
        /// </summary>
        internal void ifcAssociate(IfcObjectDefinition item, DatabaseIfc db, StructureModel.IfcExportCache cache)
        {
            StructMaterial material = mModel == null ? null : mModel.Database.Materials[mMatIndex];
            if (material != null)
                cache.Associate(this, item, () => new List<IfcRelAssociates> { new IfcRelAssociatesMaterial(material.ifcMaterial(db, cache)) });
        }

        internal int get3DLayer(RhinoDoc doc)
        {
            return StructRhinoContext.Find(doc, string.IsNullOrEmpty(Name) ? "Prop2D_" + mID.ToString() : Name, doc.Layers[StructureModel.RhinoContext.mLayer3DAreas.LayerIndex], System.Drawing.Color.Gray).Index;
        }

        public override string ToString()
        {
            return "SET_PROP\tPROP_2D\t" + mID.ToString() + "\t" + mMatIndex.ToString() + "\t" + Name + "\tSHELL\t" + mThickness.ToString(ggBasic.niDOT);
        }
    }
}
