using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLists
{
    public enum StructListType { NODE, ELEMENT, MEMBER }

    /// <summary>
    /// A named list of model items: node or element numbers, ranges "a-b" or names
    /// </summary>
    public class StructList : StructObj
    {
        public enum MatchResult { Unknown, Matched, NotMatched }

        /// <summary>
        /// The lists of a model
        /// </summary>
        public class ListCollection : StructCollection<StructList>
        {
            internal ListCollection(StructureData data) : base(data) { }
            internal string[] names(StructListType type) => this.Where(l => l.Type == type).Select(l => l.Name).ToArray();
            // Names match ignoring case.
            internal StructList getByName(string name) => this.FirstOrDefault(l => string.Compare(l.Name, name, true) == 0);
        }

        /// <summary>
        /// Flags for the numbers 0..last, seeded with the integer items of a list
        /// </summary>
        public class IndexFilter
        {
            private readonly bool[] mFlags;
            internal IndexFilter(StructList group, int last)
            {
                mFlags = new bool[last + 1];
                if (group != null)
                    foreach (string item in group.mItems)
                        if (int.TryParse(item, out int number))
                            add(number);
            }
            // Numbers outside 0..last are ignored.
            internal void add(int number)
            {
                if (number >= 0 && number < mFlags.Length)
                    mFlags[number] = true;
            }
            internal MatchResult contains(int number, string[] keys)
            {
                return number >= 0 && number < mFlags.Length && mFlags[number] ? MatchResult.Matched : MatchResult.NotMatched;
            }
        }

        public string Name { get; set; }
        public StructListType Type { get; set; }
        // The items, with ranges expanded.
        private readonly string[] mItems;
        // Item keys, built by the first contains() after a reset().
        private HashSet<string> mKeys;

        public StructList(int number, string name, StructListType type, string list, ListCollection owner = null)
        {
            Number = number;
            Name = name;
            Type = type;
            mItems = splitItems(list).SelectMany(expand).ToArray();
        }
        private static IEnumerable<string> expand(string item)
        {
            Match range = Regex.Match(item, @"^(\d+)-(\d+)$");
            if (!range.Success)
                return new string[] { item };
            int first = int.Parse(range.Groups[1].Value);
            return Enumerable.Range(first, Math.Max(0, int.Parse(range.Groups[2].Value) - first + 1)).Select(i => i.ToString());
        }
        internal static string[] splitItems(string list)
        {
            return list.Split(new char[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal string layerName() => Name;
        internal string itemString(ListCollection owner) => string.Join(" ", mItems);
        internal string listString(ListCollection owner) => itemString(owner);
        internal bool isIndexList(ListCollection owner) => mItems.All(item => int.TryParse(item, out int _));
        internal bool isGeometric(ListCollection owner) => false;
        internal void reset() { mKeys = null; }

        // Matched when a key is an item, or an item wrapped as the model's list keys are.
        internal MatchResult contains(string[] keys)
        {
            if (mKeys == null)
                mKeys = new HashSet<string>(mItems.Concat(mItems.Select(item => StringTable.Get(3454) + item + StringTable.Get(3454))));
            return keys.Any(mKeys.Contains) ? MatchResult.Matched : MatchResult.NotMatched;
        }
        internal MatchResult contains(string[] keys, List<Point3d> points, double tol) => contains(keys);

        // A group of the IFC items of the numbered members; none when no member has one.
        internal IfcGroup createIfc(IfcStructuralAnalysisModel model)
        {
            List<IfcStructuralItem> items = new List<IfcStructuralItem>();
            foreach (string item in mItems)
                if (int.TryParse(item, out int n))
                    items.Add(Type == StructListType.NODE ? (IfcStructuralItem)Data.Nodes[n]?.mIfcConnection : Data.Elements[n]?.mIfcMember);
            items.RemoveAll(i => i == null);
            return items.Count == 0 ? null : new IfcGroup(model, Name, items);
        }
    }
}
