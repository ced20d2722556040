// Replacement for the IFC toolkit (own code written from the project's calls): an octree of points that merges
// points closer than a tolerance.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Geometry
{
    public class NodeOctree
    {
        readonly double mTolerance;
        readonly BoundingBox mBox;
        readonly List<Point3d> mPoints = new List<Point3d>();
        NodeOctree[] mChildren;

        public NodeOctree(double tolerance, BoundingBox box)
        {
            mTolerance = tolerance;
            mBox = box;
        }

        // the stored point within tolerance of p, else p after storing it
        public Point3d Add(Point3d p) => find(p) ?? insert(p);

        Point3d? find(Point3d p)
        {
            foreach (Point3d q in mPoints)
            {
                if (q.DistanceTo(p) <= mTolerance)
                    return q;
            }
            BoundingBox near = mBox;
            near.Inflate(mTolerance);
            return near.Contains(p) ? mChildren?.Select(c => c.find(p)).FirstOrDefault(q => q != null) : null;
        }

        Point3d insert(Point3d p)
        {
            NodeOctree child = mChildren?.FirstOrDefault(c => c.mBox.Contains(p));
            if (child != null)
                return child.insert(p);
            mPoints.Add(p);
            if (mChildren == null && mPoints.Count > 8 && mBox.Diagonal.Length > 4 * mTolerance)
            {
                // split into eight octants and hand the points down
                mChildren = mBox.GetCorners().Select(corner => new NodeOctree(mTolerance, new BoundingBox(new[] { mBox.Center, corner }))).ToArray();
                List<Point3d> points = mPoints.ToList();
                mPoints.Clear();
                points.ForEach(q => insert(q));
            }
            return p;
        }
    }
}
