/*
 * StructCollection keeps model objects in a sorted dictionary keyed by number and stamps each
 * added item with the StructureData that owns it. StructureData builds one such collection per
 * kind of object, either empty or filled from a source, so copied items end up pointing at the new
 * data. findOrAddNode merges points into existing nodes by distance and numbers new nodes from a
 * counter that the caller owns. sendModelToRhino sets up the layers, draws nodes and then
 * elements, and uses an Id snapshot taken before drawing to select only what it added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Model objects keyed by their number; enumerated by number
    /// </summary>
    public class StructCollection<T> : IEnumerable<T> where T : StructObj
    {
        /// <summary>
        /// A sorted dictionary makes enumeration run in ascending number order, whatever the
        /// insertion order: adding 5, 2, 9 enumerates 2, 5, 9.
        /// </summary>
        private readonly SortedDictionary<int, T> mItems = new SortedDictionary<int, T>();
        private readonly StructureData mData;
        /// <summary>
        /// Add only ever raises this value. Adding 3 after 9 leaves it at 9.
        /// </summary>
        private int mLast;

        internal StructCollection(StructureData data) { mData = data; }
        // The item with that number, or null.
        public T this[int number] => mItems.TryGetValue(number, out T item) ? item : null;
        // The highest number, 0 when empty.
        public int Last => mLast;
        public int Count => mItems.Count;
        // An item with the number of an earlier one replaces it.
        public void Add(T item)
        {
            // Reassigning Data here is what moves ownership in the copy constructor: an item
            // copied into new data then refers to the new data, not the source.
            item.Data = mData;
            // The indexer assignment overwrites on a duplicate number instead of throwing, so
            // Count does not change and the earlier item drops out of the collection.
            mItems[item.Number] = item;
            // For example, with Last 9, adding number 12 gives 12, while adding 4 keeps 9.
            mLast = Math.Max(mLast, item.Number);
        }
        public IEnumerator<T> GetEnumerator() => mItems.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The data of a structural model: its objects, lists and loads
    /// </summary>
    public class StructureData
    {
        internal StructureModel Model;
        internal double Tolerance;
        internal string FilePath = "", ModelName = "";
        internal readonly StructCollection<StructNode> Nodes;
        internal readonly StructCollection<StructElem> Elements;
        internal readonly StructCollection<StructLine> Lines;
        internal readonly StructCollection<StructArea> Areas;
        internal readonly StructCollection<StructPolyLine> PolyLines;
        internal readonly StructCollection<StructGridLine> GridLines;
        internal readonly StructCollection<StructGridPlane> GridPlanes;
        internal readonly StructCollection<BuildingStory> Stories;
        internal readonly StructCollection<StructPropSec> Props;
        internal readonly StructCollection<Struct2DProp> Props2D;
        internal readonly StructCollection<StructMaterial> Materials;
        internal readonly StructList.ListCollection Groups;
        internal readonly StructCollection<StructLoadCase> LoadCases;
        internal readonly StructCollection<StructLoad> LoadsN;
        internal readonly StructCollection<StructLoadCaseCombination> LoadCombinations;
        internal readonly List<StructLink> Links = new List<StructLink>();

        /// <summary>
        /// Empty data with the model's tolerance, or a copy of the source's values and items
        /// (the items then belong to the copy)
        /// </summary>
        internal StructureData(StructureModel model, StructureData source)
        {
            Model = model;
            // A copy keeps the source's tolerance, even if the model's mModelTolerance differs.
            Tolerance = source == null ? model.mModelTolerance : source.Tolerance;
            Nodes = collection(source?.Nodes);
            Elements = collection(source?.Elements);
            Lines = collection(source?.Lines);
            Areas = collection(source?.Areas);
            PolyLines = collection(source?.PolyLines);
            GridLines = collection(source?.GridLines);
            GridPlanes = collection(source?.GridPlanes);
            Stories = collection(source?.Stories);
            Props = collection(source?.Props);
            Props2D = collection(source?.Props2D);
            Materials = collection(source?.Materials);
            LoadCases = collection(source?.LoadCases);
            LoadsN = collection(source?.LoadsN);
            LoadCombinations = collection(source?.LoadCombinations);
            // Groups are created after all other collections and bound to this data. For a copy,
            // the source's lists are then added one by one.
            Groups = new StructList.ListCollection(this);
            if (source == null)
                return;
            FilePath = source.FilePath;
            ModelName = source.ModelName;
            foreach (StructList list in source.Groups)
                Groups.Add(list);
            // Links gets a new list holding the source's entries as they stand.
            Links.AddRange(source.Links);
        }
        private StructCollection<T> collection<T>(StructCollection<T> source) where T : StructObj
        {
            // The new collection is bound to this data, so each item added from the source has its
            // Data set to the copy.
            StructCollection<T> items = new StructCollection<T>(this);
            if (source != null)
                foreach (T item in source)
                    items.Add(item);
            return items;
        }

        internal void addNode(StructNode node) { Nodes.Add(node); }
        internal void addElement(StructElem element) { Elements.Add(element); }

        // A node within tol of the point, else a new node numbered nextNumber (which then counts on).
        internal StructNode findOrAddNode(Point3d point, ref int nextNumber, double tol, out bool existing)
        {
            // This is a linear scan in number order, so when several nodes lie within tol the
            // lowest-numbered one is returned, and a distance exactly equal to tol counts as a
            // match. For example, with node 3 at (0,0,0), node 7 at (0.001,0,0), point
            // (0.0005,0,0) and tol 0.001, the result is node 3.
            StructNode node = Nodes.FirstOrDefault(n => n.Point.DistanceTo(point) <= tol);
            existing = node != null;
            if (!existing)
                addNode(node = new StructNode(nextNumber++, point));
            return node;
        }

        // Draws the nodes and elements into the active document; selects what was drawn when selectable.
        internal void sendModelToRhino(bool selectable)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            StructLayers layers = Model.mStructureAnalysisLayers;
            // Model must be a StructureAnalysisModel, or this cast throws.
            layers.initialise((StructureAnalysisModel)Model, true, false);
            // The snapshot of existing Ids is what lets the selection step below pick out only the
            // objects that the plotting added.
            HashSet<Guid> before = new HashSet<Guid>(doc.Objects.Select(o => o.Id));
            foreach (StructNode node in Nodes)
                node.plotToRhGeometry(doc);
            foreach (StructElem element in Elements)
                element.plotToRhGeometry(layers.ElementsLayer.Index);
            if (selectable)
                foreach (RhinoObject rhinoObject in doc.Objects.Where(o => !before.Contains(o.Id)).ToList())
                    rhinoObject.Select(true);
            // The redraw runs whether or not anything was selected.
            doc.Views.Redraw();
        }
        internal void refreshRender()
        {
            RhinoDoc.ActiveDoc.Views.Redraw();
        }
    }
}
