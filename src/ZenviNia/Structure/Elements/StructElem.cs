using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// Element of the structural model: a beam (two nodes) or a finite element (more nodes)
    /// </summary>
    public class StructElem : StructObj, IStructBeam, IStructFiniteElement
    {
        public int[] NodeIndices { get; set; }
        public int Prop { get; set; }
        public int MaterialIndex { get; set; }
        public int OrientNode { get; set; }
        public Vector3d OrientVector { get; set; }
        public Vector3d[] Offsets { get; set; }
        public IfcStructuralCurveMemberTypeEnum CurveMemberType { get; set; } = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
        public bool Excluded { get; set; }
        internal Curve mAxisCurve;
        internal Guid RenderId;
        internal List<Curve> AreaVoids, Areas;
        internal bool mPlanelServesFloorAbove;
        internal IfcStructuralCurveMember mIfcMember;

        // Orientation keywords of the record and the axes the reader gives them (swapYZ).
        private static readonly int[] sOrientIds = { 25022, 25020, 25006, 25076, 25915, 25907 };
        private static readonly Vector3d[] sOrientAxes = { Vector3d.XAxis, Vector3d.ZAxis, -Vector3d.YAxis, -Vector3d.XAxis, -Vector3d.ZAxis, Vector3d.YAxis };

        public StructElem(int number, int prop, int node1, int node2)
        {
            Number = number;
            Prop = prop;
            NodeIndices = new int[] { node1, node2 };
        }
        internal static StructElem create(int number)
        {
            return new StructElem(number, 0, 0, 0);
        }
        internal string Key => "E" + Number;

        // The model's element whose key this is, else null.
        internal static StructElem Parse(string key, StructureAnalysisModel model)
        {
            return model != null && key?.StartsWith("E") == true && int.TryParse(key.Substring(1), out int number) ? model.mData.Elements[number] : null;
        }
        // A new curve (callers transform it): the axis curve when set, else the line between its two nodes.
        internal Curve Curve => mAxisCurve != null ? mAxisCurve.DuplicateCurve() : new LineCurve(Data.Nodes[NodeIndices[0]].Point, Data.Nodes[NodeIndices[1]].Point);

        internal bool isBeam() => NodeIndices.Length == 2;
        internal bool isFiniteElement() => NodeIndices.Length > 2;

        internal void plotToRhGeometry(int layerIndex)
        {
            RhinoDoc.ActiveDoc.Objects.AddCurve(Curve, StructNode.attributes(layerIndex, Key));
        }
        // The render geometry on its section's layer.
        internal void plotToRhGeometryFinal(RhinoDoc doc)
        {
            int layerIndex = Data.Props[Prop]?.get3DLayer() ?? Data.Model.mStructureAnalysisLayers.ElementsLayer.Index;
            RenderId = doc.Objects.AddCurve(Curve, StructNode.attributes(layerIndex, Key));
        }
        internal void flipElem()
        {
            Array.Reverse(NodeIndices);
            if (Offsets != null)
                Array.Reverse(Offsets);
            if (mAxisCurve != null)
            {
                mAxisCurve = mAxisCurve.DuplicateCurve();
                mAxisCurve.Reverse();
            }
        }
        internal string[] getKeys()
        {
            return new string[] { StringTable.Get(3454) + Number + StringTable.Get(3454) };
        }
        internal List<Point3d> getPoints()
        {
            return StructNode.points(Data, NodeIndices);
        }
        // Rotation (radians, 0 to 2 pi) of OrientVector about the member axis, from global Z
        // (global X for a vertical member); 0 when unset.
        internal double getBeta()
        {
            if (OrientVector.IsZero)
                return 0;
            Vector3d axis = Data.Nodes[NodeIndices[1]].Point - Data.Nodes[NodeIndices[0]].Point;
            Vector3d reference = axis.IsParallelTo(Vector3d.ZAxis) != 0 ? Vector3d.XAxis : Vector3d.ZAxis;
            return Vector3d.VectorAngle(reference, OrientVector, new Plane(Point3d.Origin, axis));
        }
        internal void createIfcAnalysis(IfcStructuralAnalysisModel sam, StructureAnalysisModel.ConvertToIfcOptions cto, StructureModel.ProviderDocument prvDoc)
        {
            if (sam == null || !isBeam())
                return;
            mIfcMember = new IfcStructuralCurveMember(sam, Number.ToString(), Data.Nodes[NodeIndices[0]].mIfcConnection, Data.Nodes[NodeIndices[1]].mIfcConnection, CurveMemberType);
            var material = Data.Materials[MaterialIndex];
            if (material != null)
                mIfcMember.AssociateMaterial(material.createIfc(sam.Database, prvDoc));
            var section = Data.Props[Prop];
            if (section != null)
                mIfcMember.AssociateProfile(section.Name);
        }
        // A beam becomes an IfcColumn (vertical, when asked) or an IfcBeam; a finite element a face
        // of its section's plane in the first storey.
        internal void createIfc(IfcBuilding building, StructureAnalysisModel.ConvertToIfcOptions cto, StructureModel.ProviderDocument prvDoc, List<IfcStructuralSurfaceMember.Storey> storeys)
        {
            if (isBeam())
            {
                Curve curve = Curve;
                Point3d start = curve.PointAtStart, end = curve.PointAtEnd;
                if (cto.VerticalElementsAsColumns && (end - start).IsParallelTo(Vector3d.ZAxis, building.Database.ToleranceAngleRadians) != 0)
                    new IfcColumn(building, Number.ToString(), start, end);
                else
                    new IfcBeam(building, Number.ToString(), start, end);
            }
            else if (isFiniteElement())
            {
                Dictionary<int, IfcConnectedFaceSet> planes = storeys[0].Planes;
                if (!planes.TryGetValue(Prop, out IfcConnectedFaceSet faces))
                    planes[Prop] = faces = new IfcConnectedFaceSet(building.Database);
                faces.CfsFaces.Add(new IfcFace(building.Database, getPoints()));
            }
        }
        // The record the reader reads back, with the orientation as it takes it (swapYZ).
        public override string ToString()
        {
            int axis = Array.IndexOf(sOrientAxes, OrientVector);
            object orientation = OrientNode != 0 || axis < 0 ? (object)OrientNode : StringTable.Get(sOrientIds[axis]);
            return record(StringTable.Get(24899), Number, NodeIndices[0], NodeIndices[1], orientation, Prop, MaterialIndex);
        }
    }
}
