using System.Collections.Generic;
using ZenviNia.Ifc;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Base of the structural analysis model: its data, the document options and the layers
    /// </summary>
    public class StructureModel
    {
        /// <summary>
        /// IFC items shared while one model is written to IFC
        /// </summary>
        public class ProviderDocument
        {
            internal Dictionary<int, IfcSlabType> mIfcSlabTypePropertyStore = new Dictionary<int, IfcSlabType>();
            // Keyed by material number.
            internal Dictionary<int, IfcMaterial> mIfcMaterials = new Dictionary<int, IfcMaterial>();
        }
        internal StructureData mData;
        internal static StructDocOptions mStructDocOptions;
        internal double mModelTolerance;
        internal StructLayers mStructureAnalysisLayers = new StructLayers();
        internal StructureAnalysisModel.MaterialInherit taskMaterialInherit, taskMaterialSearch;

        internal StructureModel(double tol)
        {
            mModelTolerance = tol;
            mData = new StructureData(this, null);
        }
    }
}
