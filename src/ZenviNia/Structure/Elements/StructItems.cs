/*
 * Defines the model's smaller items alongside StructElem. Restraints and supports hold six
 * read-only components. Lines, areas, polylines, links, grid lines, grid planes and storeys all
 * derive from StructObj. Lines and areas store node numbers and turn them into points through
 * StructNode.points on Data. Each adds its curve or surface to a Rhino document with
 * StructNode.attributes, and lines and areas write themselves back as records through ToString. A
 * grid line caches its curve, so after Start or End change, setCurve must be called again, because
 * the setters do not rebuild it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// Empty marker interfaces; StructElem implements both.
    /// </summary>
    public interface IStructBeam { }
    public interface IStructFiniteElement { }

    /// <summary>
    /// Fixed freedoms of a node (true = fixed)
    /// </summary>
    public class StructNodeRestraint
    {
        /// <summary>
        /// Read-only, so a restraint can only be changed by making a new one.
        /// </summary>
        public readonly bool X, Y, Z, XX, YY, ZZ;
        public StructNodeRestraint(bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            X = x; Y = y; Z = z; XX = xx; YY = yy; ZZ = zz;
        }
    }

    /// <summary>
    /// Support stiffnesses of a node
    /// </summary>
    public class StructNodeSupport
    {
        public readonly double X, Y, Z, XX, YY, ZZ;
        public StructNodeSupport(double x, double y, double z, double xx, double yy, double zz)
        {
            X = x; Y = y; Z = z; XX = xx; YY = yy; ZZ = zz;
        }
    }

    /// <summary>
    /// Line between two nodes
    /// </summary>
    public class StructLine : StructObj
    {
        public int[] NodeIndices { get; set; }
        public StructLine(int number, int node1, int node2)
        {
            Number = number;
            NodeIndices = new int[] { node1, node2 };
        }
        internal void addRenderGeometry()
        {
            // Uses only the first two points, so NodeIndices must hold at least two numbers.
            List<Point3d> points = StructNode.points(Data, NodeIndices);
            RhinoDoc.ActiveDoc.Objects.AddCurve(new LineCurve(points[0], points[1]), StructNode.attributes(Data.Model.mStructureAnalysisLayers.BeamsLayer.Index));
        }
        public override string ToString()
        {
            // Node numbers are written separated by spaces, so nodes 3 and 7 give "3 7".
            return record(StringTable.Get(24901), Number, string.Join(" ", NodeIndices));
        }
    }

    /// <summary>
    /// Plane area bounded by its nodes
    /// </summary>
    public class StructArea : StructObj
    {
        public int[] NodeIndices { get; set; }
        internal Guid RenderId;
        public StructArea(int number, params int[] nodes)
        {
            Number = number;
            NodeIndices = nodes;
        }
        private Curve boundary()
        {
            List<Point3d> points = StructNode.points(Data, NodeIndices);
            // Repeating the first point closes the outline, so four nodes give five polyline
            // points.
            points.Add(points[0]);
            return new PolylineCurve(points);
        }
        // The boundary on the elements layer.
        internal void plotToRhGeometry3D()
        {
            RhinoDoc.ActiveDoc.Objects.AddCurve(boundary(), StructNode.attributes(Data.Model.mStructureAnalysisLayers.ElementsLayer.Index));
        }
        // The planar surface on the elements layer.
        internal void plotToRhGeometryFinal(RhinoDoc doc)
        {
            List<Point3d> points = StructNode.points(Data, NodeIndices);
            // The plane comes from the first three nodes, so an area needs at least three, and
            // those three must not lie on one line.
            Brep brep = Brep.CreateTrimmedPlane(new Plane(points[0], points[1], points[2]), boundary());
            // RenderId keeps the id of the added surface.
            RenderId = doc.Objects.AddBrep(brep, StructNode.attributes(Data.Model.mStructureAnalysisLayers.ElementsLayer.Index));
        }
        public override string ToString()
        {
            return record(StringTable.Get(24905), Number, string.Join(" ", NodeIndices));
        }
    }

    /// <summary>
    /// Polyline through given points
    /// </summary>
    public class StructPolyLine : StructObj
    {
        public List<Point3d> Points { get; set; }
        public StructPolyLine(int number, IEnumerable<Point3d> points)
        {
            Number = number;
            // ToList makes a new list, so later changes to the passed sequence do not reach
            // Points.
            Points = points.ToList();
        }
        internal void plotToRhGeometry(int layerIndex)
        {
            RhinoDoc.ActiveDoc.Objects.AddCurve(new PolylineCurve(Points), StructNode.attributes(layerIndex));
        }
    }

    /// <summary>
    /// Link between two nodes
    /// </summary>
    public class StructLink : StructObj
    {
        public int Node1 { get; set; }
        public int Node2 { get; set; }
        public StructLink(int node1, int node2)
        {
            Node1 = node1;
            Node2 = node2;
        }
    }

    /// <summary>
    /// Grid line from a start to an end point
    /// </summary>
    public class StructGridLine : StructObj
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public Point3d Start { get; set; }
        public Point3d End { get; set; }
        private Curve mCurve;
        public StructGridLine(int number, string name, string label, Point3d start, Point3d end)
        {
            Number = number;
            Name = name;
            Label = label;
            Start = start;
            End = end;
            setCurve();
        }
        // The line between its points; none when they coincide.
        internal void setCurve()
        {
            // Any distance above zero gives a line; only exactly coincident points leave mCurve
            // null.
            mCurve = Start.DistanceTo(End) > 0 ? new LineCurve(Start, End) : null;
        }
        // A copy of its curve, in CAD coordinates when asked; null without a curve.
        internal Curve getCurve(bool cad)
        {
            // Works on a duplicate, so the CAD transform never alters the cached curve.
            Curve curve = mCurve?.DuplicateCurve();
            if (curve != null && cad)
                curve.Transform(GGRhino.GGRhino.mXformToCAD);
            return curve;
        }
        internal IfcGridAxis CreateGridAxis(DatabaseIfc db)
        {
            // Takes its ends from the cached curve, so it reflects Start and End as they were at
            // the last setCurve.
            return mCurve == null ? null : new IfcGridAxis(db, Label, mCurve.PointAtStart, mCurve.PointAtEnd);
        }
    }

    /// <summary>
    /// Horizontal grid plane at an elevation
    /// </summary>
    public class StructGridPlane : StructObj
    {
        public string Name { get; set; }
        public double Elevation { get; set; }
        internal bool mHasPlanes;
        public StructGridPlane(int number, string name, double elevation, bool hasPlanes)
        {
            Number = number;
            Name = name;
            Elevation = elevation;
            mHasPlanes = hasPlanes;
        }
    }

    /// <summary>
    /// Building storey at an elevation
    /// </summary>
    public class BuildingStory : StructObj
    {
        public string Name { get; set; }
        internal double mElevation;
        public BuildingStory(int number, string name, double elevation)
        {
            Number = number;
            Name = name;
            mElevation = elevation;
        }
    }
}
