namespace ZenviNia.Structure.Props
{
    // Beam section: a catalogue/named section (IsDefault) or one dimensioned by the input.
    public class StructPropSec : StructObj
    {
        public StructPropSec(int id, string name)
        {
            Number = id;
            Name = name;
        }

        public int ID => Number;
        public string Name { get; set; }
        public StructBaseProperties Properties { get; set; }
        public bool IsDefault { get; set; } = true;
        public bool Excluded { get; set; }

        internal void initSection(bool force)
        {
            if (Properties == null || force)
                Properties = StructBaseProperties.Parse(Name);
        }

        // Index of the section's layer below the model's root layer (created when missing).
        internal int get3DLayer()
        {
            return GGRhino.GGRhino.findLayer(Name, Data.Model.mStructureAnalysisLayers.RootLayer, true).Index;
        }

        // Section record and its dimension line (empty for a named section), as InterpretedInput reads them.
        public override string ToString()
        {
            if (IsDefault)
                return record(StringTable.Get(30205), Number, StringTable.Get(20222), StringTable.Get(Properties?.ShapeId ?? 20117), Name) + "\n";
            return record(StringTable.Get(30205), Number, StringTable.Get(19154), StringTable.Get(Properties.ShapeId), Name) + "\n" + record(Properties.Dims);
        }
    }
}
