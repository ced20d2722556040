using Rhino.DocObjects;

namespace ZenviNia.Structure
{
    /// <summary>
    /// The model's layers in the active document: a root layer with sub-layers for nodes,
    /// elements, beams and selection
    /// </summary>
    public class StructLayers
    {
        internal bool mCleanModel;
        internal Layer RootLayer, NodesLayer, ElementsLayer, BeamsLayer, SelectionLayer;

        // A top-level layer of the active document.
        internal Layer Layer(string name, bool create)
        {
            return GGRhino.GGRhino.findLayer(name, null, create);
        }
        internal void initialise(StructureAnalysisModel model, bool create, bool clean)
        {
            mCleanModel = clean;
            RootLayer = Layer(StructureAnalysisModel.ZENVINIA_LAYER_NAME, create);
            NodesLayer = GGRhino.GGRhino.findLayer("Nodes", RootLayer, create);
            ElementsLayer = GGRhino.GGRhino.findLayer("Elements", RootLayer, create);
            BeamsLayer = GGRhino.GGRhino.findLayer("Beams", RootLayer, create);
            SelectionLayer = GGRhino.GGRhino.findLayer("Selection", RootLayer, create);
        }
    }
}
