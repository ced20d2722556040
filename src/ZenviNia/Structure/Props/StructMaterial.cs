/*
 * Defines a beam material with stiffness, density and expansion values, and a plate property that
 * joins a thickness to a material number; both write themselves as text records through record().
 */
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Props
{
    public class StructMaterial : StructObj
    {
        public StructMaterial(int number, string name)
        {
            Number = number;
            Name = name;
        }

        public string Name { get; set; }
        public double E { get; set; }
        public double G { get; set; }
        public double mMaterialDensity;
        public double mAlpha;
        public bool IsCatalogue { get; set; }

        // One IfcMaterial per material and export, kept in the provider document.
        internal IfcMaterial createIfc(DatabaseIfc db, StructureModel.ProviderDocument prvDoc)
        {
            // Keyed by Number, so a second call within one provider document returns the first
            // IfcMaterial, even if Name has changed since.
            if (!prvDoc.mIfcMaterials.TryGetValue(Number, out IfcMaterial material))
                prvDoc.mIfcMaterials[Number] = material = new IfcMaterial(db, Name);
            return material;
        }

        public override string ToString()
        {
            return record(StringTable.Get(30211), Number, E, G, mMaterialDensity, mAlpha, Name);
        }
    }

    // Plate/slab property: thickness and material number.
    public class Struct2DProp : StructObj
    {
        public int ID => Number;
        public string Name { get; set; }
        public double mThickness;
        public int mMatIndex;

        public override string ToString()
        {
            return record(StringTable.Get(30215), Number, mThickness, mMatIndex, Name);
        }
    }
}
