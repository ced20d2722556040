using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Base of every numbered model object (nodes, elements, sections, materials, loads, lists)
    /// </summary>
    public class StructObj
    {
        public enum STATUS { ACTIVE, INACTIVE, EXTERNAL }
        public int Number { get; set; }
        public STATUS Status { get; set; } = STATUS.ACTIVE;
        // The data that holds the object; set by the collection on Add.
        internal StructureData Data;

        /// <summary>
        /// Whitespace-separated fields of a record line: null for null, empty for a blank line
        /// </summary>
        public static List<string> getFields(string line)
        {
            return line?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
        // Record text: the fields joined by one space, doubles written round-trip with a dot.
        internal static string record(params object[] fields)
        {
            return string.Join(" ", fields.Select(f => f is double d ? d.ToString("R", ggBasic.niDOT) : Convert.ToString(f, ggBasic.niDOT)));
        }
    }
}
