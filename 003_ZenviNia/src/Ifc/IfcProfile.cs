/*
 * Profile definitions that write themselves as STEP records and read back from parsed fields,
 * along with the material, property and relation entities that tie a profile to objects. A
 * parameterized profile keeps its dimensions in one array, in constructor order. The writer emits
 * that array after the area type, name and placement, then pads with unset attributes as each
 * schema needs. Shape reads the same array in a different order to build the section text. The
 * material profiles, profile sets, profile properties and associates relations hold references, so
 * reading resolves them through the database by field position.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    /// <summary>
    /// A section's area in its own plane.
    /// </summary>
    public abstract class IfcProfileDef : BaseClassIfc
    {
        /// <summary>
        /// Null when none is given, as for a profile made from a polyline; the structure reader
        /// then names the section after the material profile or the properties.
        /// </summary>
        internal string mName;

        protected IfcProfileDef()
        {
        }

        protected IfcProfileDef(DatabaseIfc db, string name) : base(db)
        {
            mName = name;
        }

        /// <summary>
        /// The shape as the model's section text gives it (R h b, RHS h b t, C d, CHS d t,
        /// I h b tw tf [r], A h bTop tw tfTop b tfBottom); null for an outline of no such shape.
        /// </summary>
        internal virtual string Shape() { return null; }

        /// <summary>
        /// Reading starts at field 1 because field 0 holds the area type that the writers put
        /// first.
        /// </summary>
        internal override void parseFields(List<object> f) { mName = Text(f[1]); }
    }

    /// <summary>
    /// A profile given by its dimensions, in the order the class writes them; NaN is unset.
    /// </summary>
    public abstract class IfcParameterizedProfileDef : IfcProfileDef
    {
        internal IfcAxis2Placement2D mPosition;
        /// <summary>
        /// Starts empty, so Dim and the writer also work on an instance made by the parameterless
        /// constructor.
        /// </summary>
        internal double[] mDims = new double[0];

        protected IfcParameterizedProfileDef()
        {
        }

        protected IfcParameterizedProfileDef(DatabaseIfc db, string name, params double[] dims) : base(db, name)
        {
            mPosition = new IfcAxis2Placement2D(db);
            mDims = dims;
        }

        /// <summary>
        /// The unset attributes that follow the dimensions in the file's schema.
        /// </summary>
        protected virtual int Trailing { get { return 0; } }

        /// <summary>
        /// Reads past the end as NaN, so Shape can name a dimension that a shorter array lacks, and
        /// Text then leaves it out.
        /// </summary>
        protected double Dim(int i) { return i < mDims.Length ? mDims[i] : double.NaN; }

        /// <summary>
        /// Joins the set values with single spaces, in round-trip form and invariant culture, so
        /// the decimal mark is always a point; for example (400, NaN, 10.5) gives "400 10.5".
        /// </summary>
        protected static string Text(params double[] values) { return string.Join(" ", values.Where(v => !double.IsNaN(v)).Select(v => v.ToString("R", CultureInfo.InvariantCulture))); }

        protected internal override string BuildStringSTEP()
        {
            return ".AREA.," + Str(mName) + "," + Ref(mPosition) + "," + string.Join(",", mDims.Select(Real).Concat(Enumerable.Repeat("$", Trailing)));
        }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // Every field from index 3 on becomes a dimension, so the first entries line up with
            // the indexes the constructors used.
            mDims = f.Skip(3).Select(Number).ToArray();
        }
    }

    public class IfcRectangleProfileDef : IfcParameterizedProfileDef
    {
        public IfcRectangleProfileDef()
        {
        }

        internal IfcRectangleProfileDef(DatabaseIfc db, string name, double width, double depth) : base(db, name, width, depth)
        {
        }

        /// <summary>
        /// Built as width then depth, so depth is Dim(1): width 200 and depth 400 give "R 400 200".
        /// </summary>
        internal override string Shape() { return "R " + Text(Dim(1), Dim(0)); }
    }

    public class IfcRectangleHollowProfileDef : IfcParameterizedProfileDef
    {
        public IfcRectangleHollowProfileDef()
        {
        }

        internal IfcRectangleHollowProfileDef(DatabaseIfc db, string name, double width, double depth, double wall) : base(db, name, width, depth, wall)
        {
        }

        /// <summary>
        /// Two unset attributes follow the wall thickness in both schemas.
        /// </summary>
        protected override int Trailing { get { return 2; } }
        /// <summary>
        /// Depth, width, wall: width 100, depth 200 and wall 8 give "RHS 200 100 8".
        /// </summary>
        internal override string Shape() { return "RHS " + Text(Dim(1), Dim(0), Dim(2)); }
    }

    public class IfcCircleProfileDef : IfcParameterizedProfileDef
    {
        public IfcCircleProfileDef()
        {
        }

        internal IfcCircleProfileDef(DatabaseIfc db, string name, double radius) : base(db, name, radius)
        {
        }

        /// <summary>
        /// The section text takes the diameter, so radius 50 gives "C 100"; a missing radius stays
        /// NaN after doubling, is dropped, and leaves "C ".
        /// </summary>
        internal override string Shape() { return "C " + Text(2 * Dim(0)); }
    }

    public class IfcCircleHollowProfileDef : IfcParameterizedProfileDef
    {
        public IfcCircleHollowProfileDef()
        {
        }

        internal IfcCircleHollowProfileDef(DatabaseIfc db, string name, double radius, double wall) : base(db, name, radius, wall)
        {
        }

        /// <summary>
        /// Radius 60 and wall 5 give "CHS 120 5".
        /// </summary>
        internal override string Shape() { return "CHS " + Text(2 * Dim(0), Dim(1)); }
    }

    public class IfcIShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcIShapeProfileDef()
        {
        }

        internal IfcIShapeProfileDef(DatabaseIfc db, string name, double width, double depth, double web, double flange, double fillet) : base(db, name, width, depth, web, flange, fillet)
        {
        }

        // IFC4 adds the flanges' edge radius and slope.
        protected override int Trailing { get { return Ifc2x3 ? 0 : 2; } }
        /// <summary>
        /// A NaN fillet is dropped, so the radius appears only when set: width 150, depth 300, web
        /// 7, flange 10.7 and fillet NaN give "I 300 150 7 10.7".
        /// </summary>
        internal override string Shape() { return "I " + Text(Dim(1), Dim(0), Dim(2), Dim(3), Dim(4)); }
    }

    /// <summary>
    /// An I whose flanges differ: the bottom flange's width, the depth, the web, the bottom
    /// flange's thickness and fillet, then the top flange's width, thickness and fillet, the
    /// same places in both schemas.
    /// </summary>
    public class IfcAsymmetricIShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcAsymmetricIShapeProfileDef()
        {
        }

        /// <summary>
        /// The two fillets are passed as NaN in slots 4 and 7, so the top flange's width and
        /// thickness land at 5 and 6.
        /// </summary>
        internal IfcAsymmetricIShapeProfileDef(DatabaseIfc db, string name, double bottomWidth, double depth, double web, double bottomThickness, double topWidth, double topThickness)
            : base(db, name, bottomWidth, depth, web, bottomThickness, double.NaN, topWidth, topThickness, double.NaN)
        {
        }

        // IFC2X3 ends with the centre of gravity, IFC4 with the flanges' edge radii and slopes.
        protected override int Trailing { get { return Ifc2x3 ? 1 : 4; } }
        /// <summary>
        /// Reorders to depth, top width, web, top thickness, bottom width, bottom thickness; the
        /// fillet slots are never read here.
        /// </summary>
        internal override string Shape() { return "A " + Text(Dim(1), Dim(5), Dim(2), Dim(6), Dim(0), Dim(3)); }
    }

    /// <summary>
    /// A profile bounded by a closed polyline in its plane.
    /// </summary>
    public class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        /// <summary>
        /// The outer boundary, written right after the name; this profile has no placement or
        /// dimensions and keeps the base Shape, so its Shape is null.
        /// </summary>
        internal IfcPolyline mOuterCurve;

        public IfcArbitraryClosedProfileDef()
        {
        }

        /// <summary>
        /// Takes the polyline's database and leaves the name null.
        /// </summary>
        internal IfcArbitraryClosedProfileDef(IfcPolyline outer) : base(outer.Database, null)
        {
            mOuterCurve = outer;
        }

        protected internal override string BuildStringSTEP() { return ".AREA.," + Str(mName) + "," + Ref(mOuterCurve); }
    }

    /// <summary>
    /// A section in IFC4: its material and profile.
    /// </summary>
    public class IfcMaterialProfile : BaseClassIfc
    {
        internal string mName;
        internal IfcMaterial mMaterial;
        internal IfcProfileDef mProfile;

        public IfcMaterialProfile()
        {
        }

        internal IfcMaterialProfile(string name, IfcMaterial material, IfcProfileDef profile) : base(profile.Database)
        {
            mName = name;
            mMaterial = material;
            mProfile = profile;
        }

        /// <summary>
        /// Name, unset description, material, profile, then two unset attributes.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Str(mName) + ",$," + Ref(mMaterial) + "," + Ref(mProfile) + ",$,$"; }

        /// <summary>
        /// Reads by position in the written order: name at 0, material at 2, profile at 3; field 1
        /// is skipped.
        /// </summary>
        internal override void parseFields(List<object> f)
        {
            mName = Text(f[0]);
            mMaterial = Database.Get<IfcMaterial>(f[2]);
            mProfile = Database.Get<IfcProfileDef>(f[3]);
        }
    }

    public class IfcMaterialProfileSet : BaseClassIfc
    {
        internal string mName;
        internal List<IfcMaterialProfile> mProfiles = new List<IfcMaterialProfile>();

        public IfcMaterialProfileSet()
        {
        }

        /// <summary>
        /// Starts with the one profile and borrows its name.
        /// </summary>
        internal IfcMaterialProfileSet(IfcMaterialProfile profile) : base(profile.Database)
        {
            mName = profile.mName;
            mProfiles.Add(profile);
        }

        /// <summary>
        /// Name, unset description, the profiles as a list, then one more unset attribute.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Str(mName) + ",$," + Refs(mProfiles) + ",$"; }

        internal override void parseFields(List<object> f)
        {
            mName = Text(f[0]);
            mProfiles = Database.GetList<IfcMaterialProfile>(f[2]);
        }
    }

    /// <summary>
    /// A section in IFC2X3: its name and profile.
    /// </summary>
    public class IfcProfileProperties : BaseClassIfc
    {
        internal string mName;
        internal IfcProfileDef mProfile;

        public IfcProfileProperties()
        {
        }

        internal IfcProfileProperties(string name, IfcProfileDef profile) : base(profile.Database)
        {
            mName = name;
            mProfile = profile;
        }

        /// <summary>
        /// Reading mirrors this: name from field 0, profile from field 1.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Str(mName) + "," + Ref(mProfile); }

        internal override void parseFields(List<object> f)
        {
            mName = Text(f[0]);
            mProfile = Database.Get<IfcProfileDef>(f[1]);
        }
    }

    public class IfcGeneralProfileProperties : IfcProfileProperties
    {
        public IfcGeneralProfileProperties()
        {
        }

        internal IfcGeneralProfileProperties(string name, IfcProfileDef profile) : base(name, profile)
        {
        }

        /// <summary>
        /// Adds five unset attributes after the name and profile; reading still goes through the
        /// base parseFields, which reads only the first two fields.
        /// </summary>
        protected internal override string BuildStringSTEP() { return base.BuildStringSTEP() + ",$,$,$,$,$"; }
    }

    /// <summary>
    /// Ties objects to what they are made of; objects join it as they are made.
    /// </summary>
    public abstract class IfcRelAssociates : IfcRoot
    {
        /// <summary>
        /// Filled after construction: callers add to this list, as IfcSlab does for its material
        /// usage.
        /// </summary>
        internal List<IfcObjectDefinition> RelatedObjects = new List<IfcObjectDefinition>();

        protected IfcRelAssociates()
        {
        }

        protected IfcRelAssociates(DatabaseIfc db) : base(db)
        {
        }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // The related objects sit in field 4, after the root attributes.
            RelatedObjects = Database.GetList<IfcObjectDefinition>(f[4]);
        }
    }

    public class IfcRelAssociatesMaterial : IfcRelAssociates
    {
        /// <summary>
        /// Any entity may be stored here: the structure reader looks for an IfcMaterial, an
        /// IfcMaterialProfile or an IfcMaterialProfileSet, and IfcSlab stores an
        /// IfcMaterialLayerSetUsage.
        /// </summary>
        internal BaseClassIfc mMaterial;

        public IfcRelAssociatesMaterial()
        {
        }

        internal IfcRelAssociatesMaterial(BaseClassIfc material) : base(material.Database)
        {
            mMaterial = material;
        }

        protected internal override string BuildStringSTEP() { return RootString() + "," + Refs(RelatedObjects) + "," + Ref(mMaterial); }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            // Resolved as the base entity type, so whatever field 5 references is kept whatever
            // its class.
            mMaterial = Database.Get<BaseClassIfc>(f[5]);
        }
    }

    public class IfcRelAssociatesProfileProperties : IfcRelAssociates
    {
        internal IfcProfileProperties mProperties;

        public IfcRelAssociatesProfileProperties()
        {
        }

        internal IfcRelAssociatesProfileProperties(IfcProfileProperties properties) : base(properties.Database)
        {
            mProperties = properties;
        }

        /// <summary>
        /// Two unset attributes end the record.
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + "," + Refs(RelatedObjects) + "," + Ref(mProperties) + ",$,$"; }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            mProperties = Database.Get<IfcProfileProperties>(f[5]);
        }
    }
}
