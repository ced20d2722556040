// Part of the stand-in for the Rhino host program (not rebuilt: a plain stand-in that lets the plug-in run).
namespace Rhino.Geometry
{
    public static class CurveLengthExtensions
    {
        // Exact for lines and polylines; otherwise the sum of chords over a fine sampling of the domain.
        public static double GetLength(this Curve curve)
        {
            if (curve.TryGetPolyline(out Polyline polyline))
                return polyline.Length;
            const int n = 4096;
            double length = 0;
            Point3d last = curve.PointAtStart;
            for (int i = 1; i <= n; i++)
            {
                Point3d p = curve.PointAt(curve.Domain.ParameterAt((double)i / n));
                length += last.DistanceTo(p);
                last = p;
            }
            return length;
        }
    }
}
