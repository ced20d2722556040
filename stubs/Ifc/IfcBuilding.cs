// Replacement for the IFC toolkit (own code written from the project's calls): project, building, storeys, grid,
// beams, columns, materials and slabs.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
    public enum IfcSlabTypeEnum { FLOOR, ROOF, LANDING, BASESLAB, USERDEFINED, NOTDEFINED }

    public abstract class IfcSpatialElement : IfcProduct
    {
        internal readonly Point3d mOrigin;
        List<BaseClassIfc> mContained;

        internal IfcSpatialElement(DatabaseIfc db, string name, IfcSpatialElement host, Point3d origin) : base(db)
        {
            Name = name;
            mOrigin = origin;
            mPlacement = db.Placement(host?.mPlacement, db.Axis(host == null ? origin : new Point3d(origin - host.mOrigin)));
        }

        // one IfcRelContainedInSpatialStructure per container
        internal void contain(IfcProduct product) => (mContained ?? (mContained = Database.RelList("IFCRELCONTAINEDINSPATIALSTRUCTURE", l => l + "," + R(this)))).Add(product);
    }

    public class IfcBuilding : IfcSpatialElement
    {
        List<BaseClassIfc> mStoreys;

        public IfcBuilding(DatabaseIfc db, string name) : base(db, name, null, Point3d.Origin)
        {
        }

        internal void aggregate(IfcBuildingStorey storey) => (mStoreys ?? (mStoreys = Database.RelList("IFCRELAGGREGATES", l => R(this) + "," + l))).Add(storey);
        internal override string StepAttributes() => Head7 + ",$,.ELEMENT.,$,$,$";
    }

    public class IfcBuildingStorey : IfcSpatialElement
    {
        public double Elevation { get; }

        public IfcBuildingStorey(IfcBuilding building, string name, double elevation) : base(building.Database, name, building, new Point3d(0, 0, elevation))
        {
            Elevation = elevation;
            building.aggregate(this);
        }

        internal override string StepAttributes() => Head7 + ",$,.ELEMENT.," + F(Elevation);
    }

    public class IfcUnitAssignment : BaseClassIfc
    {
        public enum Length { Metre, Millimetre }

        bool mMillimetre;
        readonly BaseClassIfc mLengthUnit;

        internal IfcUnitAssignment(DatabaseIfc db, Length length) : base(db)
        {
            mMillimetre = length == Length.Millimetre;
            mLengthUnit = db.Ent("IFCSIUNIT", () => "*,.LENGTHUNIT.," + (mMillimetre ? ".MILLI." : "$") + ",.METRE.");
        }

        public void setMetre() => mMillimetre = false;
        internal override string StepAttributes() => "(" + R(mLengthUnit) + ")";
    }

    public class IfcProject : IfcRoot
    {
        public IfcUnitAssignment UnitsInContext { get; }

        public IfcProject(IfcBuilding building, string name, IfcUnitAssignment.Length length) : base(building.Database)
        {
            Name = name;
            Database.context();
            UnitsInContext = new IfcUnitAssignment(Database, length);
            Database.Rel("IFCRELAGGREGATES", () => R(this) + ",(" + R(building) + ")");
        }

        internal override string StepAttributes() => Head + ",$,$,$,(" + R(Database.context()) + ")," + R(UnitsInContext);
    }

    public class IfcGridAxis : BaseClassIfc
    {
        readonly string mTag;
        readonly BaseClassIfc mCurve;

        public IfcGridAxis(DatabaseIfc db, string tag, Point3d start, Point3d end) : base(db)
        {
            mTag = tag;
            mCurve = db.Polyline(new[] { db.Point(start.X, start.Y), db.Point(end.X, end.Y) });
        }

        internal override string StepAttributes() => S(mTag) + "," + R(mCurve) + ",.T.";
    }

    public class IfcGrid : IfcProduct
    {
        readonly List<IfcGridAxis> mU, mV, mW;

        public IfcGrid(IfcBuilding building, List<IfcGridAxis> u, List<IfcGridAxis> v, List<IfcGridAxis> w, List<int> messages) : base(building.Database)
        {
            mU = u;
            mV = v;
            mW = w;
            mPlacement = Database.Placement(building.mPlacement, Database.Axis(Point3d.Origin));
            building.contain(this);
        }

        internal override string StepAttributes() => Head7 + "," + L(mU) + "," + L(mV) + "," + L(mW) + (Ifc4 ? ",$" : "");
    }

    public class IfcBeam : IfcProduct
    {
        public IfcBeam(IfcSpatialElement host, string name, Point3d start, Point3d end) : base(host.Database)
        {
            axis(host, name, start, end);
        }

        internal override string StepAttributes() => Head7 + ",$" + (Ifc4 ? ",$" : "");
    }

    public class IfcColumn : IfcProduct
    {
        public IfcColumn(IfcSpatialElement host, string name, Point3d start, Point3d end) : base(host.Database)
        {
            axis(host, name, start, end);
        }

        internal override string StepAttributes() => Head7 + ",$" + (Ifc4 ? ",$" : "");
    }

    public class IfcMaterial : BaseClassIfc
    {
        List<BaseClassIfc> mAssociated;

        public string Name { get; }

        public IfcMaterial(DatabaseIfc db, string name) : base(db)
        {
            Name = name;
        }

        // one IfcRelAssociatesMaterial per material
        internal void associate(IfcRoot o) => (mAssociated ?? (mAssociated = Database.RelList("IFCRELASSOCIATESMATERIAL", l => l + "," + R(this)))).Add(o);
        internal override string StepAttributes() => S(Name) + (Ifc4 ? ",$,$" : "");
    }

    public class IfcMaterialLayer : BaseClassIfc
    {
        readonly IfcMaterial mMaterial;
        readonly string mName;
        internal readonly double mThickness;

        public IfcMaterialLayer(IfcMaterial material, double thickness, string name) : base(material.Database)
        {
            mMaterial = material;
            mThickness = thickness;
            mName = name;
        }

        internal override string StepAttributes() => R(mMaterial) + "," + F(mThickness) + ",$" + (Ifc4 ? "," + S(mName) + ",$,$,$" : "");
    }

    public class IfcMaterialLayerSet : BaseClassIfc
    {
        readonly IfcMaterialLayer mLayer;
        readonly string mName;
        List<BaseClassIfc> mAssociated;

        public double TotalThickness => mLayer.mThickness;

        public IfcMaterialLayerSet(IfcMaterialLayer layer, string name) : base(layer.Database)
        {
            mLayer = layer;
            mName = name;
        }

        internal void associate(IfcRoot o) => (mAssociated ?? (mAssociated = Database.RelList("IFCRELASSOCIATESMATERIAL", l => l + "," + R(this)))).Add(o);
        internal override string StepAttributes() => "(" + R(mLayer) + ")," + S(mName) + (Ifc4 ? ",$" : "");
    }

    public class IfcSlabType : IfcRoot
    {
        readonly IfcMaterialLayerSet mLayerSet;
        internal readonly IfcSlabTypeEnum mType;
        List<BaseClassIfc> mOccurrences;

        public IfcSlabType(string name, IfcMaterialLayerSet layerSet, IfcSlabTypeEnum type) : base(layerSet.Database)
        {
            Name = name;
            mLayerSet = layerSet;
            mType = type;
            layerSet.associate(this);
        }

        public IfcMaterialLayerSet getMaterialLayerSet() => mLayerSet;
        internal void typeOf(IfcProduct slab) => (mOccurrences ?? (mOccurrences = Database.RelList("IFCRELDEFINESBYTYPE", l => l + "," + R(this)))).Add(slab);
        internal override string StepAttributes() => Head + ",$,$,$,$,$," + E(mType);
    }

    // IfcSlab in IFC2X3 (where the standard case does not exist), IfcSlabStandardCase in IFC4: the face extruded
    // along its normal from offset to 0, with a layer set usage offset from the face by the same amount.
    public class IfcSlabStandardCase : IfcProduct
    {
        readonly IfcSlabType mType;

        public IfcSlabStandardCase(IfcSpatialElement host, IfcSlabType type, Brep face, double offset, bool positive, IfcProduct opening, IfcRepresentationItem.ConvertCurveOptions options, List<int> messages) : base(host.Database)
        {
            DatabaseIfc db = Database;
            mType = type;
            Name = type.Name;
            if (!face.Faces[0].OuterLoop.To3dCurve().TryGetPolyline(out Polyline loop))
                throw new ArgumentException("Slab boundary is not a polyline");
            List<Point3d> points = loop.Take(loop.Count - 1).ToList();
            Vector3d x = points[1] - points[0];
            Plane plane = new Plane(points[0], x, Vector3d.CrossProduct(IfcFace.normal(points), x));
            mPlacement = db.Placement(host.mPlacement, db.Axis(new Point3d(points[0] - host.mOrigin), db.Direction(plane.ZAxis), db.Direction(plane.XAxis)));
            List<BaseClassIfc> profile = points.Select(p => plane.RemapToPlaneSpace(p, out Point3d q) ? db.Point(q.X, q.Y) : null).ToList();
            profile.Add(profile[0]);
            BaseClassIfc area = db.Ent("IFCARBITRARYCLOSEDPROFILEDEF", ".AREA.,$," + R(db.Polyline(profile)));
            BaseClassIfc solid = db.Ent("IFCEXTRUDEDAREASOLID", R(area) + "," + R(db.Axis(new Point3d(0, 0, Math.Min(offset, 0)))) + "," + R(db.Direction(Vector3d.ZAxis)) + "," + F(Math.Abs(offset)));
            mRepresentation = db.Shape("IFCSHAPEREPRESENTATION", "Body", "SweptSolid", solid);
            host.contain(this);
            type.typeOf(this);
            BaseClassIfc usage = db.Ent("IFCMATERIALLAYERSETUSAGE", R(type.getMaterialLayerSet()) + ",.AXIS3.," + (positive ? ".POSITIVE." : ".NEGATIVE.") + "," + F(offset) + (Ifc4 ? ",$" : ""));
            db.Rel("IFCRELASSOCIATESMATERIAL", () => "(" + R(this) + ")," + R(usage));
        }

        internal override string StepName => Ifc4 ? "IFCSLABSTANDARDCASE" : "IFCSLAB";
        internal override string StepAttributes() => Head7 + ",$," + E(mType.mType);
    }
}
