// Replacement for the IFC toolkit (own code written from the project's calls): the faces that slabs are made of.
// Faces and face sets are working geometry here; the slabs carry them into the file.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Geometry;

namespace ZenviNia.Ifc
{
    public static class IfcRepresentationItem
    {
        public class GeometryOptimizeOptions
        {
            public GeometryOptimizeOptions(double modelTolerance, double tolerance, double angleTolerance)
            {
            }
        }

        public class GeometryGenerateOptions
        {
            public bool Precise { get; set; }

            public GeometryGenerateOptions(double modelTolerance, double tolerance, double angleTolerance)
            {
            }
        }

        public class ConvertCurveOptions
        {
            public ConvertCurveOptions(DatabaseIfc db)
            {
            }
        }
    }

    public class IfcFace
    {
        internal List<Point3d> mLoop;

        public IfcFace(DatabaseIfc db, IEnumerable<Point3d> loop)
        {
            mLoop = loop.ToList();
            if (mLoop.Count > 1 && mLoop[0] == mLoop[mLoop.Count - 1])
                mLoop.RemoveAt(mLoop.Count - 1);
        }

        // Newell's normal of a loop: it points so that the loop runs anticlockwise
        internal static Vector3d normal(IList<Point3d> loop)
        {
            Vector3d n = Vector3d.Zero;
            for (int i = 1; i + 1 < loop.Count; i++)
                n += Vector3d.CrossProduct(loop[i] - loop[0], loop[i + 1] - loop[0]);
            n.Unitize();
            return n;
        }

        public Brep GetBrep(IfcRepresentationItem.GeometryGenerateOptions options)
        {
            if (mLoop.Count < 3)
                return null;
            return Brep.CreateTrimmedPlane(new Plane(mLoop[0], normal(mLoop)), new PolylineCurve(mLoop.Concat(new[] { mLoop[0] })));
        }
    }

    public class IfcConnectedFaceSet
    {
        public List<IfcFace> CfsFaces { get; } = new List<IfcFace>();

        public IfcConnectedFaceSet(DatabaseIfc db)
        {
        }

        public BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(CfsFaces.SelectMany(f => f.mLoop));

        // vertices within the octree's tolerance become one; faces left with fewer than 3 vertices go
        public void optimizeGeometry(IfcRepresentationItem.GeometryOptimizeOptions options, NodeOctree octree)
        {
            foreach (IfcFace face in CfsFaces)
            {
                List<Point3d> merged = new List<Point3d>();
                foreach (Point3d p in face.mLoop.Select(octree.Add))
                {
                    if (merged.Count == 0 || merged[merged.Count - 1] != p)
                        merged.Add(p);
                }
                if (merged.Count > 1 && merged[0] == merged[merged.Count - 1])
                    merged.RemoveAt(merged.Count - 1);
                face.mLoop = merged;
            }
            CfsFaces.RemoveAll(f => f.mLoop.Count < 3);
        }
    }

    public static class IfcStructuralSurfaceMember
    {
        // a storey and the slab faces gathered for it, keyed by 2D property number
        public class Storey
        {
            public IfcBuildingStorey IfcStorey { get; }
            public Dictionary<int, IfcConnectedFaceSet> Planes { get; } = new Dictionary<int, IfcConnectedFaceSet>();

            public Storey(IfcBuildingStorey storey)
            {
                IfcStorey = storey;
            }
        }
    }
}
