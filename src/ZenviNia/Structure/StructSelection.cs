using System.Linq;
using Rhino;
using Rhino.DocObjects;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Selection of model objects in the active document
    /// </summary>
    internal static class StructSelection
    {
        // Selects the objects on the layer.
        internal static void selectLayer(StructureAnalysisModel model, Layer layer)
        {
            foreach (RhinoObject rhinoObject in RhinoDoc.ActiveDoc.Objects.Where(o => o.Attributes.LayerIndex == layer.Index).ToList())
                rhinoObject.Select(true);
        }
    }
}
