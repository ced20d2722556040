/*
 * Holds the bake and tolerance settings as plain public fields, with the defaults shown here;
 * every flag without an initialiser is false.
 */
namespace ZenviNia.Structure
{
    /// <summary>
    /// Document options: what a bake draws, and the tolerances
    /// </summary>
    public class StructDocOptions
    {
        public double Tolerance = 0.001;
        /// <summary>
        /// Snap tolerance, ten times the general Tolerance by default.
        /// </summary>
        public double mSnapTol = 0.01;
        public bool RenderNetworkLoad = true, BuildNumberings = true, BuildLayers = true;
        public bool RenderLines = true, RenderAreas = true, ShowUnconnectedNodes = true;
        public bool RenderParentLayerInSubGroups, ElemNoType, ShowExcludedElements, BakeAreasGeom, RenderFiniteElements;
        public bool ContourSubLayers, RefreshRhinoModel, SelectBakedObjects, RenderLabels;
    }
}
