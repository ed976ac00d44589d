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
            ObjectPlacement = new IfcLocalPlacement(null, new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0, 0, 0)));
        }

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
            building.AddAggregated(this);
        }

        public IfcBuildingStorey(IfcBuilding building, string name, double elevation)
            : this(building, new IfcLocalPlacement(building.ObjectPlacement, new IfcAxis2Placement3D(new IfcCartesianPoint(building.Database, 0, 0, elevation))), null)
        {
            Name = name;
            Elevation = elevation;
        }

        public double Elevation { get; set; }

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
            Database.Context = this;
            mContext = new IfcGeometricRepresentationContext(Database);
            UnitsInContext = new IfcUnitAssignment(Database, length);
            new IfcRelAggregates(this).RelatedObjects.Add(building);
        }

        public string LongName { get; set; }
        public IfcUnitAssignment UnitsInContext { get; private set; }

        protected internal override string BuildStringSTEP() { return RootString() + ",$," + Str(LongName) + ",$,(" + Ref(mContext) + ")," + Ref(UnitsInContext); }

        internal override void parseFields(List<object> f)
        {
            base.parseFields(f);
            LongName = Text(f[5]);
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
            mCurve = new IfcPolyline(db, new[] { start, end });
        }

        protected internal override string BuildStringSTEP() { return Str(mTag) + "," + Ref(mCurve) + ",.T."; }
    }

    public class IfcGrid : IfcProduct
    {
        internal List<IfcGridAxis> mU = new List<IfcGridAxis>(), mV = new List<IfcGridAxis>(), mW;

        public IfcGrid()
        {
        }

        public IfcGrid(IfcSpatialElement host, List<IfcGridAxis> uAxes, List<IfcGridAxis> vAxes, List<IfcGridAxis> wAxes, List<int> stages) : base(host.Database)
        {
            mU = uAxes;
            mV = vAxes;
            mW = wAxes;
            ObjectPlacement = host.ObjectPlacement;
            host.AddElement(this);
        }

        protected internal override string BuildStringSTEP()
        {
            return ProductString() + "," + Refs(mU) + "," + Refs(mV) + "," + (mW == null || mW.Count == 0 ? "$" : Refs(mW)) + ",.NOTDEFINED.";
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
            mName = name ?? "";
        }

        protected internal override string BuildStringSTEP() { return Str(mName) + ",$,$"; }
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

        protected internal override string BuildStringSTEP() { return Ref(mMaterial) + "," + Real(mThickness) + ",$," + Str(mName) + ",$,$,$"; }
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
        internal double pyp { get { return mLayers.Sum(l => l.mThickness) / 2; } }

        protected internal override string BuildStringSTEP() { return Refs(mLayers) + "," + Str(mName) + ",$"; }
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

        internal IfcMaterialLayerSet gen() { return mLayers; }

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
        /// A slab of the type in the host; its shape, the face and the layer offset, is not
        /// written (no geometry is made for products).
        /// </summary>
        public IfcSlab(IfcSpatialElement host, IfcSlabType type, Brep face, double offset, bool flag, List<Plane> planes, IfcRepresentationItem.ConvertCurveOptions options, List<int> stages) : base(host.Database)
        {
            mType = type;
            mOffset = offset;
            Name = type.Name;
            ObjectPlacement = host.ObjectPlacement;
            host.AddElement(this);
        }

        protected internal override string BuildStringSTEP() { return ProductString() + ",$," + Enum(mType.mType); }
    }
}
