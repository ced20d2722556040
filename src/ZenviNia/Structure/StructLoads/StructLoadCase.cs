using System.Collections.Generic;
using System.Linq;

using ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadCase : StructObj
    {
        public enum TYPE { UNDEF }

        public StructLoadCase(int number, string name, TYPE type, bool excluded)
        {
            Number = number;
            Name = name;
            Type = type;
            Excluded = excluded;
        }

        public string Name { get; set; }
        public TYPE Type { get; set; }
        public bool Excluded { get; set; }
        // Load group of the last IFC export; the loads of this case are placed in it.
        internal IfcStructuralLoadGroup ifcLoadGroup;

        internal void createIfc(IfcStructuralAnalysisModel sam)
        {
            ifcLoadGroup = new IfcStructuralLoadGroup(sam, Name, IfcLoadGroupTypeEnum.LOAD_CASE);
        }

        public override string ToString()
        {
            return record(StringTable.Get(28926), Number, Name);
        }
    }

    // Factored sum of load cases.
    public class StructLoadCaseCombination : StructObj
    {
        public StructLoadCaseCombination(int number, string name, List<int> cases, List<double> factors)
        {
            Number = number;
            Name = name;
            Cases = cases;
            Factors = factors;
        }

        public string Name { get; set; }
        public List<int> Cases { get; }
        public List<double> Factors { get; }

        // Groups the IFC load groups of its cases (those exported) under one combination.
        internal void createIfc(IfcStructuralAnalysisModel sam, List<int> ids)
        {
            new IfcStructuralLoadGroup(sam, Name, IfcLoadGroupTypeEnum.LOAD_COMBINATION).Assign(Cases.Select(c => Data.LoadCases[c]?.ifcLoadGroup).Where(g => g != null));
        }
    }
}
