/*
 * Spatial and building entities with their STEP records. A project holds the units and the model
 * context and aggregates a building, whose storeys are placed at their elevation within it; beside
 * them sit grids, material and layer entities, and beams, columns and slabs swept from profiles.
 * Products take their host's placement, so the building element and slab constructors lower their
 * geometry by the host's Level to make it relative to that placement, then register with the host.
 * Records add or drop attributes when Ifc2x3 is set. The slab constructor also creates the type
 * relation and the material usage tie that point at the slab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
    public class IfcBuilding : IfcSpatialElement
    {
        public IfcBuilding()
        {
        }

        public IfcBuilding(DatabaseIfc db, string name) : base(db)
        {
            Name = name;
            // The placement has no parent, so the building sits at the world origin and storeys
            // place themselves relative to it.
            ObjectPlacement = new IfcLocalPlacement(null, new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0, 0, 0)));
        }

        /// <summary>
        /// Long name unset, composition type ELEMENT, then the two elevations and the address
        /// unset.
        /// </summary>
        protected internal override string BuildStringSTEP() { return ProductString() + ",$,.ELEMENT.,$,$,$"; }
    }

    public class IfcBuildingStorey : IfcSpatialElement
    {
        public IfcBuildingStorey()
        {
        }

        public IfcBuildingStorey(IfcBuilding building, IfcLocalPlacement placement, IfcProductDefinitionShape shape) : base(building.Database)
        {
            ObjectPlacement = placement;
            Representation = shape;
            // Every storey made through this constructor is aggregated into its building.
            building.AddAggregated(this);
        }

        /// <summary>
        /// Places the storey at its elevation above the building's placement: elevation 3.5 gives
        /// the point (0, 0, 3.5).
        /// </summary>
        public IfcBuildingStorey(IfcBuilding building, string name, double elevation)
            : this(building, new IfcLocalPlacement(building.ObjectPlacement, new IfcAxis2Placement3D(new IfcCartesianPoint(building.Database, 0, 0, elevation))), null)
        {
            Name = name;
            Elevation = elevation;
        }

        public double Elevation { get; set; }
        /// <summary>
        /// Elements in this storey subtract this value, because their placement is the storey's,
        /// which already includes the elevation.
        /// </summary>
        internal override double Level { get { return Elevation; } }

        protected internal override string BuildStringSTEP() { return ProductString() + ",$,.ELEMENT.," + Real(Elevation); }
    }

    /// <summary>
    /// The project: its units, the model context, and the building it aggregates.
    /// </summary>
    public partial class IfcProject : IfcObjectDefinition
    {
        internal IfcGeometricRepresentationContext mContext;

        public IfcProject()
        {
        }

        public IfcProject(IfcBuilding building, string name, IfcUnitAssignment.Length length) : base(building.Database)
        {
            Name = name;
            // The database's context becomes this project before the geometric context and the
            // units are made.
            Database.Context = this;
            mContext = new IfcGeometricRepresentationContext(Database);
            // The units from which extractStructureAnalysis reads its length and force scales.
            UnitsInContext = new IfcUnitAssignment(Database, length);
            // The new aggregation relation places the building under the project.
            new IfcRelAggregates(this).RelatedObjects.Add(building);
        }

        public string LongName { get; set; }
        public IfcUnitAssignment UnitsInContext { get; private set; }

        /// <summary>
        /// Object type and phase unset; the single context is written as a one-item list.
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + ",$," + Str(LongName) + ",$,(" + Ref(mContext) + ")," + Ref(UnitsInContext); }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            LongName = Text(f[5]);
            // The units sit in field 8, after the root attributes, object type, long name, phase
            // and contexts.
            UnitsInContext = Database.Get<IfcUnitAssignment>(f[8]);
        }
    }

    public class IfcGridAxis : BaseClassIfc
    {
        internal string mTag;
        internal IfcPolyline mCurve;

        public IfcGridAxis()
        {
        }

        internal IfcGridAxis(DatabaseIfc db, string tag, Point3d start, Point3d end) : base(db)
        {
            mTag = tag;
            // A straight axis through two points.
            mCurve = new IfcPolyline(db, new[] { start, end });
        }

        /// <summary>
        /// The trailing .T. is the axis's same-sense flag.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Str(mTag) + "," + Ref(mCurve) + ",.T."; }
    }

    public class IfcGrid : IfcProduct
    {
        /// <summary>
        /// U and V start empty and W null; the writer writes an unset W when it is null or empty.
        /// </summary>
        internal List<IfcGridAxis> mU = new List<IfcGridAxis>(), mV = new List<IfcGridAxis>(), mW;

        public IfcGrid()
        {
        }

        public IfcGrid(IfcSpatialElement host, List<IfcGridAxis> uAxes, List<IfcGridAxis> vAxes, List<IfcGridAxis> wAxes, List<int> stages) : base(host.Database)
        {
            mU = uAxes;
            mV = vAxes;
            mW = wAxes;
            // Shares the host's placement object rather than making its own.
            ObjectPlacement = host.ObjectPlacement;
            host.AddElement(this);
        }

        protected internal override string BuildStringSTEP()
        {
            // IFC4 adds a predefined type, always NOTDEFINED here.
            return ProductString() + "," + Refs(mU) + "," + Refs(mV) + "," + (mW == null || mW.Count == 0 ? "$" : Refs(mW)) + (Ifc2x3 ? "" : ",.NOTDEFINED.");
        }
    }

    public class IfcMaterial : BaseClassIfc
    {
        internal string mName = "";

        public IfcMaterial()
        {
        }

        internal IfcMaterial(DatabaseIfc db, string name) : base(db)
        {
            // The name is never null; a null argument becomes empty, and reading does the same.
            mName = name ?? "";
        }

        /// <summary>
        /// IFC4 appends two unset attributes.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Str(mName) + (Ifc2x3 ? "" : ",$,$"); }
        internal override void parseFields(List<object> f) { mName = Text(f[0]) ?? ""; }
    }

    public class IfcMaterialLayer : BaseClassIfc
    {
        internal IfcMaterial mMaterial;
        internal double mThickness;
        internal string mName;

        public IfcMaterialLayer()
        {
        }

        public IfcMaterialLayer(IfcMaterial material, double thickness, string name) : base(material.Database)
        {
            mMaterial = material;
            mThickness = thickness;
            mName = name;
        }

        /// <summary>
        /// IFC2X3 stops after the unset ventilation flag; IFC4 adds the name and three more unset
        /// attributes.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Ref(mMaterial) + "," + Real(mThickness) + ",$" + (Ifc2x3 ? "" : "," + Str(mName) + ",$,$,$"); }
    }

    public class IfcMaterialLayerSet : BaseClassIfc
    {
        internal List<IfcMaterialLayer> mLayers = new List<IfcMaterialLayer>();
        internal string mName;

        public IfcMaterialLayerSet()
        {
        }

        public IfcMaterialLayerSet(IfcMaterialLayer layer, string name) : base(layer.Database)
        {
            mLayers.Add(layer);
            mName = name;
        }

        /// <summary>
        /// The offset that centres the layers on their reference plane.
        /// </summary>
        internal double CentreOffset { get { return mLayers.Sum(l => l.mThickness) / 2; } }

        /// <summary>
        /// Layers, then the name; IFC4 adds an unset description.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Refs(mLayers) + "," + Str(mName) + (Ifc2x3 ? "" : ",$"); }
    }

    /// <summary>
    /// A layer set as a slab uses it: the layers run up its normal from the offset.
    /// </summary>
    public class IfcMaterialLayerSetUsage : BaseClassIfc
    {
        internal IfcMaterialLayerSet mLayerSet;
        /// <summary>
        /// Distance from the reference plane to where the layers start.
        /// </summary>
        internal double mOffset;

        public IfcMaterialLayerSetUsage()
        {
        }

        internal IfcMaterialLayerSetUsage(IfcMaterialLayerSet layerSet, double offset) : base(layerSet.Database)
        {
            mLayerSet = layerSet;
            mOffset = offset;
        }

        /// <summary>
        /// The layers run along the third axis in its positive sense.
        /// </summary>
        protected internal override string BuildStringSTEP() { return Ref(mLayerSet) + ",.AXIS3.,.POSITIVE.," + Real(mOffset) + (Ifc2x3 ? "" : ",$"); }
    }

    public class IfcRelDefinesByType : IfcRoot
    {
        internal List<IfcObjectDefinition> RelatedObjects = new List<IfcObjectDefinition>();
        internal IfcObjectDefinition RelatingType;

        public IfcRelDefinesByType()
        {
        }

        internal IfcRelDefinesByType(IfcObjectDefinition related, IfcObjectDefinition type) : base(type.Database)
        {
            // Holds the one related object; the type is the relating side.
            RelatedObjects.Add(related);
            RelatingType = type;
        }

        protected internal override string BuildStringSTEP() { return RootString() + "," + Refs(RelatedObjects) + "," + Ref(RelatingType); }
    }

    /// <summary>
    /// A beam or column in a storey, its body a profile swept along its axis: the position's
    /// z axis, in the document's coordinates.
    /// </summary>
    public abstract class IfcBuildingElement : IfcProduct
    {
        protected IfcBuildingElement()
        {
        }

        protected IfcBuildingElement(IfcSpatialElement host, IfcProfileDef profile, Plane position, double length) : base(host.Database)
        {
            ObjectPlacement = host.ObjectPlacement;
            // Plane is a value type, so only this copy shifts: a beam at z 3.5 in a storey at
            // elevation 3.0 is placed at z 0.5 in the storey's placement.
            position.Origin -= new Vector3d(0, 0, host.Level);
            Representation = new IfcProductDefinitionShape(new IfcShapeRepresentation(new IfcExtrudedAreaSolid(profile, position, length)));
            host.AddElement(this);
        }

        protected abstract string PredefinedType { get; }

        /// <summary>
        /// IFC4 adds the predefined type that each subclass names; IFC2X3 ends after one unset
        /// attribute.
        /// </summary>
        protected internal override string BuildStringSTEP() { return ProductString() + ",$" + (Ifc2x3 ? "" : "," + Enum(PredefinedType)); }
    }

    public class IfcBeam : IfcBuildingElement
    {
        public IfcBeam()
        {
        }

        internal IfcBeam(IfcSpatialElement host, IfcProfileDef profile, Plane position, double length) : base(host, profile, position, length)
        {
        }

        protected override string PredefinedType { get { return "BEAM"; } }
    }

    public class IfcColumn : IfcBuildingElement
    {
        public IfcColumn()
        {
        }

        internal IfcColumn(IfcSpatialElement host, IfcProfileDef profile, Plane position, double length) : base(host, profile, position, length)
        {
        }

        protected override string PredefinedType { get { return "COLUMN"; } }
    }

    public enum IfcSlabTypeEnum
    {
        FLOOR,
        ROOF,
        LANDING,
        BASESLAB,
        USERDEFINED,
        NOTDEFINED
    }

    public class IfcSlabType : IfcObjectDefinition
    {
        internal IfcMaterialLayerSet mLayers;
        internal IfcSlabTypeEnum mType;

        public IfcSlabType()
        {
        }

        public IfcSlabType(string name, IfcMaterialLayerSet layers, IfcSlabTypeEnum type) : base(layers.Database)
        {
            Name = name;
            mLayers = layers;
            mType = type;
        }

        internal IfcMaterialLayerSet getLayers() { return mLayers; }

        /// <summary>
        /// Five unset attributes, then the slab type enum as the predefined type.
        /// </summary>
        protected internal override string BuildStringSTEP() { return RootString() + ",$,$,$,$,$," + Enum(mType); }
    }

    public class IfcSlab : IfcProduct
    {
        internal IfcSlabType mType;
        internal double mOffset;

        public IfcSlab()
        {
        }

        /// <summary>
        /// A slab of the type in the host: its body the face's outline swept up the face's
        /// normal (upward where it can be) by the type's layers, from the layer offset.
        /// </summary>
        public IfcSlab(IfcSpatialElement host, IfcSlabType type, Brep face, double offset, bool flag, List<Plane> planes, IfcRepresentationItem.ConvertCurveOptions options, List<int> stages) : base(host.Database)
        {
            mType = type;
            mOffset = offset;
            Name = type.Name;
            ObjectPlacement = host.ObjectPlacement;
            // Only the face's first loop serves as the outline.
            List<Point3d> outline = Geometry.BasicOpenNurbs.Loops(face, Database.Tolerance).FirstOrDefault();
            Plane plane;
            // A missing outline, or one whose points fail to fit a plane, throws.
            if (outline == null || Plane.FitPlaneToPoints(outline, out plane) != PlaneFitResult.Success)
                throw new ArgumentException("The slab's face has no planar outline");
            // Negating Y flips the plane's normal, so a face whose fitted normal points down is
            // extruded upward; X stays as it was.
            if (plane.ZAxis.Z < 0)
                plane = new Plane(plane.Origin, plane.XAxis, -plane.YAxis);
            List<IfcCartesianPoint> points = new List<IfcCartesianPoint>();
            foreach (Point3d corner in outline)
            {
                double s, t;
                // Each corner becomes its coordinates in the fitted plane, so the profile is
                // two-dimensional in that plane.
                plane.ClosestParameter(corner, out s, out t);
                points.Add(IfcCartesianPoint.Flat(Database, s, t));
            }
            // Repeats the first point so the polyline closes.
            points.Add(points[0]);
            // Moves the origin up the normal by the offset and down by the host's level: offset
            // 0.1, on a horizontal face at z 3.2 in a storey at 3.0, puts the origin at z 0.3.
            plane.Origin += plane.ZAxis * offset - new Vector3d(0, 0, host.Level);
            IfcMaterialLayerSet layers = type.getLayers();
            // The extrusion depth is twice CentreOffset, the layers' total thickness: layers of
            // 0.05 and 0.15 give 0.2.
            Representation = new IfcProductDefinitionShape(new IfcShapeRepresentation(new IfcExtrudedAreaSolid(new IfcArbitraryClosedProfileDef(new IfcPolyline(Database, points)), plane, 2 * layers.CentreOffset)));
            new IfcRelDefinesByType(this, type);
            // The material usage records the same offset, and the slab joins its tie.
            new IfcRelAssociatesMaterial(new IfcMaterialLayerSetUsage(layers, offset)).RelatedObjects.Add(this);
            host.AddElement(this);
        }

        /// <summary>
        /// The slab's predefined type is its type's enum.
        /// </summary>
        protected internal override string BuildStringSTEP() { return ProductString() + ",$," + Enum(mType.mType); }
    }
}
