using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// Node of the structural model
    /// </summary>
    public class StructNode : StructObj
    {
        public Point3d Point { get; set; }
        public StructNodeRestraint Restraint { get; set; }
        public StructNodeSupport Support { get; set; }
        internal Guid RenderId;
        internal IfcStructuralPointConnection mIfcConnection;

        public StructNode(int number, Point3d point)
        {
            Number = number;
            Point = point;
        }
        internal string Key => "N" + Number;

        // The model's node whose key this is, else null.
        internal static StructNode Parse(StructureAnalysisModel model, string key)
        {
            return model != null && key?.StartsWith("N") == true && int.TryParse(key.Substring(1), out int number) ? model.mData.Nodes[number] : null;
        }
        // Attributes of a drawn item: its layer and, when given, its key.
        internal static ObjectAttributes attributes(int layerIndex, string key = null)
        {
            ObjectAttributes attributes = new ObjectAttributes { LayerIndex = layerIndex };
            if (key != null)
                attributes.SetUserString(StructureAnalysisModel.USER_STRING_KEY, key);
            return attributes;
        }
        internal static List<Point3d> points(StructureData data, int[] nodes)
        {
            return nodes.Select(n => data.Nodes[n].Point).ToList();
        }
        internal void plotToRhGeometry(RhinoDoc doc)
        {
            RenderId = doc.Objects.AddPoint(Point, attributes(Data.Model.mStructureAnalysisLayers.NodesLayer.Index, Key));
        }
        internal IfcStructuralPointConnection createIfc(IfcStructuralAnalysisModel sam, StructureAnalysisModel.ConvertToIfcOptions cto, List<int> ids)
        {
            return mIfcConnection = new IfcStructuralPointConnection(sam, Number.ToString(), Point);
        }
        // The element joining this node and the other one, else null.
        internal StructElem connectedElement(int other)
        {
            return Data.Elements.FirstOrDefault(e => e.NodeIndices.Contains(Number) && e.NodeIndices.Contains(other));
        }
        // Written with the reader's default axes (swapYZ): X, Z, -Y (0 - y writes no "-0");
        // restraint characters 1/2 and 4/5 swapped.
        public override string ToString()
        {
            string s = record(StringTable.Get(24854), Number, Point.X, Point.Z, 0 - Point.Y);
            if (Restraint == null)
                return s;
            StructNodeRestraint r = Restraint;
            return record(s, string.Concat(new[] { r.X, r.Z, r.Y, r.XX, r.ZZ, r.YY }.Select(b => b ? '1' : '0')));
        }
    }
}
