/*
 * Keeps a structural model (nodes, elements, sections, groups, load cases and loads in mData) and
 * moves it between text, the Rhino document and IFC or DSTV databases. Text records go through
 * InterpretedInput into mData. bakeGeometry then draws the data as document objects tagged with a
 * user string under USER_STRING_KEY, and filterFirst and plotFromLayers later parse those tags to
 * show, hide or select objects. bakeModel writes mData back out as text records, and exportToIfc
 * and exportToSTEEL build exchange databases from the same collections. Shared state is mData, the
 * static mStructDocOptions, mStructureAnalysisLayers and the ggBasic.ni number format.
 * ReadInputAndCreateStructure fixes the import order: prepareModel, interpretOptions,
 * InterpretedInput, then bakeGeometry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;

using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;

using ZenviNia.GGRhino;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Underlying structural analysis model underpinning all structural objects
    /// </summary>
    public class StructureAnalysisModel : StructureModel
    {
        /// <summary>
        /// Model information for bake process
        /// </summary>
        public class ModelInformation
        {
            /// <summary>
            /// The backing fields start as empty strings rather than null, so dataHeader and
            /// exportToIfc can test them with IsNullOrEmpty and fall back to default text or names.
            /// </summary>
            private string mTitle = "";
            public string Title { get { return mTitle; } set { mTitle = value; } }
            private string mSubTitle = "";
            public string SubTitle { get { return mSubTitle; } set { mSubTitle = value; } }
            private string mJobNumber = "";
            public string JobNumber { get { return mJobNumber; } set { mJobNumber = value; } }
            private string mNotes = "";
            public string Notes { get { return mNotes; } set { mNotes = value; } }
        }

        /// <summary>
        /// Ifc conversion options
        /// </summary>
        public class ConvertToIfcOptions
        {
            internal bool parseTask;
            /// <summary>
            /// These switches are handed to node and element IFC creation in exportToIfc.
            /// GenerateStructureAnalysis is also read there to pick the model view and to decide
            /// whether the analysis model, loads, combinations and groups are created.
            /// </summary>
            public bool IgnoreDummyElements = true;
            public bool VerticalElementsAsColumns = true;
            public bool GenerateStructureAnalysis = true;
            public bool MergeAdjacentCurveElements = true;
            /// <summary>
            /// exportToIfc passes these two paths to loadDictionary. An empty or missing path
            /// yields an empty mapping, not an error.
            /// </summary>
            internal string taskPath = "";
            internal string taskSearchPath = "";
        }
        /// <summary>
        /// Maps a normalised source name to a replacement name. exportToIfc fills two of these from
        /// text files through loadDictionary, and inherit returns the replacement or the name it
        /// was given.
        /// </summary>
        internal class MaterialInherit
        {
            /// <summary>
            /// Keys are normalised names and values are the trimmed replacement text. Each key
            /// holds one value.
            /// </summary>
            private Dictionary<string, string> names = new Dictionary<string, string>();
            /// <summary>
            /// The indexer assignment overwrites, so a duplicate name read later in a file replaces
            /// the earlier value without raising an error.
            /// </summary>
            internal void add(string name, string inherited)
            {
                // Keys are stored lower-case, trimmed and converted to ASCII. Lookups apply the
                // same steps, so matching ignores case and outer spaces.
                names[ggBasic.ASCII(name.ToLower().Trim())] = inherited.Trim();
            }
            /// <summary>
            /// Because add and inherit normalise keys the same way, adding "S235 " and then looking
            /// up "s235" finds the same entry. A miss returns the caller's text as given, untrimmed
            /// and in its original case.
            /// </summary>
            internal string inherit(string name)
            {
                string key = ggBasic.ASCII(name.ToLower().Trim());
                // TryGetValue overwrites this initial value, so it only matters as the declared
                // default.
                string inherited = "";
                if (names.TryGetValue(key, out inherited))
                    return inherited;
                // A name with no entry is returned unchanged.
                return name;
            }
        }
        /// <summary>
        /// A new instance is made for each bakeModel call and passed to the writers that take a
        /// factory parameter.
        /// </summary>
        public class BakeFactory
        {
        }
        /// <summary>
        /// Holds the switches for one bakeModel run and two buffers. Output collects the text
        /// records and is null when no text is wanted. Summary collects the counts that are printed
        /// at the end.
        /// </summary>
        public class BakeOptions
        {
            /// <summary>
            /// When set, bakeModel copies Output to the clipboard. bakeModel's own options object
            /// is built with output enabled whenever this is set, so Output is not null at that
            /// point.
            /// </summary>
            public bool PlaceInClipboard;
            private bool mComBake;
            internal StringBuilder Output;
            public bool ComBake { get { return mComBake; } set { mComBake = value; } }
            /// <summary>
            /// When true, the writers include nodes, elements, lines, areas and properties whose
            /// status is not ACTIVE. When false, only ACTIVE items are written.
            /// </summary>
            public bool BakeAll = true;
            public bool NewFile = true;
            public string DocumentPath = "";
            public string TemplatePath = "";
            /// <summary>
            /// Each writer appends one entry to this buffer, starting with its own separator text.
            /// bakeModel later drops the first two characters before printing.
            /// </summary>
            internal StringBuilder Summary = new StringBuilder();

            /// <summary>
            /// Leaves Output null, so writers given these options count items but produce no text.
            /// </summary>
            public BakeOptions() { }
            /// <summary>
            /// The output flag alone decides whether Output exists. Every writer checks Output for
            /// null before appending, so counts in Summary are kept either way.
            /// </summary>
            internal BakeOptions(bool comBake, bool newFile, bool output, bool bakeAll) : this()
            {
                ComBake = comBake;
                NewFile = newFile;
                BakeAll = bakeAll;
                // bakeModel passes true here when the text goes to the clipboard or a file, which
                // is when Output is read afterwards.
                if (output)
                    Output = new StringBuilder();
                Summary = new StringBuilder();
            }
            /// <summary>
            /// Copies the switches and paths. Summary always starts empty, and Output is a new,
            /// empty buffer when the source had one.
            /// </summary>
            public BakeOptions(BakeOptions options)
            {
                ComBake = options.ComBake;
                PlaceInClipboard = options.PlaceInClipboard;
                NewFile = options.NewFile;
                BakeAll = options.BakeAll;
                // The copy starts with a fresh output buffer only if the source had one; text
                // already collected is not copied.
                if (options.Output != null)
                    Output = new StringBuilder();
                // Summary is never shared with the source options, so counts from one bake do not
                // leak into another.
                Summary = new StringBuilder();
                DocumentPath = options.DocumentPath;
                TemplatePath = options.TemplatePath;
            }
        }
        public class SolveOptions
        {
        }
        internal enum ModelState { Initial = 0, Partial = 1, Complete = 2 }

        /// <summary>
        /// ZENVINIA_LAYER_NAME and USER_STRING_KEY read the same string table entry, so the
        /// user-string key that tags baked objects equals this layer name.
        /// </summary>
        internal static string ZENVINIA_LAYER_NAME = StringTable.Get(21385);
        internal static string USER_STRING_KEY = StringTable.Get(21385);
        /// <summary>
        /// These fields are read once, when the class is first used, and are shared by every
        /// instance.
        /// </summary>
        internal static string USER_STRING_TYPE = StringTable.Get(21006);
        internal static string USER_STRING_ID = StringTable.Get(20992);
        internal static string USER_STRING_LAYER = StringTable.Get(21106);
        /// <summary>
        /// The file filter passed to DataImport.loadWithDialog when no path is given.
        /// </summary>
        internal static string FILE_FILTER = StringTable.Get(21095);
        internal bool mDeleteOnBake;
        /// <summary>
        /// Model information for bake process
        /// </summary>
        internal ModelInformation DataInfo = new ModelInformation();
        internal bool DivideByAmplifyFactor = true;
        internal int DocName = 1;

        /// <summary>
        /// Without an active document, the tolerance defaults to 0.001.
        /// </summary>
        internal StructureAnalysisModel() : this(RhinoDoc.ActiveDoc == null ? 0.001 : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) { }

        internal StructureAnalysisModel(double tol) : base(tol)
        {
            // The tolerance from the previous document options is kept, and then the options are
            // replaced with fresh defaults.
            if (StructureModel.mStructDocOptions != null)
                mModelTolerance = StructureModel.mStructDocOptions.Tolerance;
            // mStructDocOptions is static, so creating any model resets the options that every
            // other model sees. Only the tolerance carries over. On the very first construction
            // the tol argument is kept; after that the previous options' tolerance replaces it.
            StructureModel.mStructDocOptions = new StructDocOptions();
        }
        /// <summary>
        /// The copy shares the tolerance of the source data and receives its own copy of that data.
        /// </summary>
        internal StructureAnalysisModel(StructureAnalysisModel model) : this(model.mData.Tolerance) { mData = new StructureData(this, model.mData); }
        /// <summary>
        /// Pushes the data into the document through mData and always returns 0.
        /// selectableNodesElements is passed on unchanged.
        /// </summary>
        internal int sendModelToRhino(bool selectableNodesElements)
        {
            if (mData != null)
                mData.sendModelToRhino(selectableNodesElements);
            // The layer set is marked as not clean even when there is no data to send.
            mStructureAnalysisLayers.mCleanModel = false;
            return 0;
        }
        /// <summary>
        /// Reads a text file of two-field lines into a MaterialInherit. With toLower true, the
        /// first field is the key and the second the value; with false, the roles are swapped. An
        /// empty file name or a missing file gives an empty map rather than an error.
        /// </summary>
        internal static MaterialInherit loadDictionary(string fileName, bool toLower)
        {
            MaterialInherit dictionary = new MaterialInherit();
            if (!string.IsNullOrEmpty(fileName))
            {
                if (File.Exists(fileName))
                {
                    // The reader is closed after the last line. Lines are read one at a time, so
                    // only the current line is held in memory.
                    StreamReader reader = new StreamReader(fileName);
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        // Blank lines and lines starting with '#' are skipped. Only lines with
                        // exactly two fields are kept.
                        if (!string.IsNullOrEmpty(line) && !string.IsNullOrWhiteSpace(line))
                        {
                            line = line.Trim();
                            // Trimming happens after the whitespace check, so the trimmed line has
                            // at least one character and line[0] cannot throw.
                            if (line[0] != '#')
                            {
                                // Splitting happens on every separator character, so a line with
                                // more than one separator gives more than two parts and is dropped
                                // by the length test.
                                string[] pair = line.Split(StringTable.Get(13582).ToCharArray());
                                if (pair.Length == 2)
                                    dictionary.add(pair[toLower ? 0 : 1], pair[toLower ? 1 : 0]);
                            }
                        }
                        line = reader.ReadLine();
                    }
                    reader.Close();
                }
            }
            // The map is returned even when nothing was read, so callers never receive null.
            return dictionary;
        }
        #region Structural operations on model
        /// <summary>
        /// Draws the current model into the document in a fixed order: nodes, element numberings,
        /// element layers, lines, areas, polylines, then grids. Each stage runs only when its
        /// collection has entries and, for most stages, its option is on. The method always returns
        /// Success, and the results of the individual bake methods are not checked.
        /// </summary>
        internal Result bakeGeometry(RhinoDoc doc)
        {
            // The dot number format is used for the whole bake. The caller's format is put back at
            // the end.
            NumberFormatInfo initialNumberFormat = ggBasic.ni;
            // ggBasic.ni is shared formatting state, so every plot call made during the bake
            // formats numbers with the dot format rather than the caller's culture.
            ggBasic.ni = ggBasic.niDOT;
            // The modeless form is disabled while baking and re-enabled only if it was visible to
            // start with.
            bool enabled = false;
            if (GGRhinoUtil.Instance.mRhinoEtoFormModeless.em_Visible)
            {
                enabled = true;
                GGRhinoUtil.Instance.mRhinoEtoFormModeless.disableControl();
            }
            // Layers are initialised before anything is plotted, because the bake methods read
            // ElementsLayer, BeamsLayer and RootLayer from mStructureAnalysisLayers.
            mStructureAnalysisLayers.initialise(this, true, false);
            // Nodes are baked when there is at least one node or one load.
            if (mStructDocOptions.RenderNetworkLoad && mData.Nodes.Last + mData.LoadsN.Last > 0)
            {
                bakeNodes(doc);
                if (doc != null)
                    doc.Views.Redraw();
            }
            // The numbered collections run from 1 to Last, so Last above 0 means at least one slot
            // exists, though individual slots can still be null.
            if (mData.Elements.Last > 0)
            {
                // Numbering uses the element-number style from the options and the same sub-group
                // flag that decides whether sublayers are made.
                if (mStructDocOptions.BuildNumberings)
                {
                    // Sublayers are created before numbering so that property layers can be
                    // re-parented under them afterwards.
                    if (mStructDocOptions.RenderParentLayerInSubGroups)
                        createNumberingSubLayers();
                    bakeElemNumberings(mStructDocOptions.ElemNoType, mStructDocOptions.RenderParentLayerInSubGroups);
                    if (mStructDocOptions.RenderParentLayerInSubGroups)
                        setNumberingSubLayersParent();
                    if (doc != null)
                        doc.Views.Redraw();
                }
                // Unlike the numbering step, layer building always creates and re-parents the
                // numbering sublayers, whatever RenderParentLayerInSubGroups says.
                if (mStructDocOptions.BuildLayers)
                {
                    createNumberingSubLayers();
                    createElementLayers(doc);
                    setNumberingSubLayersParent();
                    if (doc != null)
                        doc.Views.Redraw();
                }
            }
            // Lines and areas each need their own render option. Polylines and grid lines below
            // are baked whenever they exist.
            if (mData.Lines.Last > 0 && mStructDocOptions.RenderLines)
                bakeLineElements(doc);
            if (mData.Areas.Last > 0 && mStructDocOptions.RenderAreas)
                bakeAreaElements(doc);
            // Polylines and grid lines have no option switch, so they are drawn on every bake that
            // has any.
            if (mData.PolyLines.Last > 0)
                bakePolyLineElements(doc);
            if (mData.GridLines.Last > 0)
                bakeGridElements(doc);
            // The form is re-enabled only on the path that disabled it. A form that was hidden at
            // the start stays as it was.
            if (enabled)
                GGRhinoUtil.Instance.mRhinoEtoFormModeless.enableControl(true);
            ggBasic.ni = initialNumberFormat;
            return Result.Success;
        }

        /// <summary>
        /// Draws nodes by one of three paths. Without a licence, it draws the first 150 non-null
        /// nodes in number order. When both excluded elements and unconnected nodes are shown, it
        /// draws every node. Otherwise it marks the nodes used by elements and links and draws them
        /// by the rule below. Every path returns true.
        /// </summary>
        internal bool bakeNodes(RhinoDoc doc)
        {
            // Node numbers run from 1 to Last, and the loops skip null slots.
            int iLast = mData.Nodes.Last;
            string message = "";
            if (LicenseManager.checkLicense(ref message) != LicenseManager.Status.Valid)
            {
                int baked = 0;
                // Without a valid licence, at most 150 nodes are drawn. Reaching the 151st prints
                // the limit message and stops the loop before it is drawn.
                int limit = 150;
                // Null slots do not count toward the limit, so gaps in node numbering do not use
                // up the 150 allowed nodes.
                for (int i = 1; i <= iLast; i++)
                {
                    StructNode structNode = mData.Nodes[i];
                    if (structNode != null)
                    {
                        baked++;
                        if (baked > limit)
                        {
                            ggBasic.printMessage(StringTable.Get(2879) + limit.ToString() + StringTable.Get(2285));
                            return true;
                        }
                        structNode.plotToRhGeometry(doc);
                    }
                }
                return true;
            }
            // With both display options on, every node would pass the final test anyway, so the
            // connection scan is skipped.
            if (mStructDocOptions.ShowExcludedElements && mStructDocOptions.ShowUnconnectedNodes)
            {
                for (int i = 1; i <= iLast; i++)
                {
                    StructNode structNode = mData.Nodes[i];
                    if (structNode != null)
                        structNode.plotToRhGeometry(doc);
                }
                return true;
            }
            // The scan below covers elements first and then links. Both only set flags, so the
            // order does not affect the result.
            int iLastElem = mData.Elements.Last;
            // The arrays are indexed by node number from 1 to iLast, so they are sized iLast + 1.
            bool[] connected = new bool[iLast + 1];
            bool[] excluded = new bool[iLast + 1];
            // Null element slots are skipped. The flag arrays keep their default false for nodes
            // no element touches.
            for (int i = 1; i <= iLastElem; i++)
            {
                StructElem structElem = mData.Elements[i];
                if (structElem == null)
                    continue;
                // Nodes of hidden excluded elements are marked separately from connected nodes.
                bool[] target = structElem.Excluded && !mStructDocOptions.ShowExcludedElements ? excluded : connected;
                // Every node index of the element is visited, so elements with more than two nodes
                // mark all of them.
                for (int j = 0; j <= structElem.NodeIndices.GetUpperBound(0); j++)
                {
                    int node = structElem.NodeIndices[j];
                    // Element node indices outside 0 to iLast are ignored.
                    if (node <= iLast && node >= 0)
                        target[node] = true;
                }
            }
            // Links are a 0-based list read by Count, unlike the 1-based numbered collections
            // above.
            int linkCount = mData.Links.Count;
            for (int i = 0; i < linkCount; i++)
            {
                StructLink link = mData.Links[i];
                if (link == null)
                    continue;
                // Link end nodes count as connected.
                int node = link.Node2;
                if (node >= 0 && node <= iLast)
                    connected[node] = true;
                node = link.Node1;
                if (node >= 0 && node <= iLast)
                    connected[node] = true;
            }
            // The options are read once into locals so that the per-node test below uses fixed
            // values.
            bool showUnconnected = mStructDocOptions.ShowUnconnectedNodes;
            bool showExcluded = mStructDocOptions.ShowExcludedElements;
            // For example, with unconnected nodes and excluded elements both hidden, a node used
            // only by a hidden excluded element has connected false and excluded true, so no
            // clause holds and it is skipped. A node used by that element and also by a normal
            // element is drawn, because connected is set.
            for (int i = 1; i <= iLast; i++)
            {
                StructNode structNode = mData.Nodes[i];
                if (structNode == null)
                    continue;
                // A node is drawn if it is connected, or excluded while excluded items are shown,
                // or unconnected while unconnected nodes are shown.
                if (connected[i] || (showExcluded && excluded[i]) || (!excluded[i] && showUnconnected))
                    structNode.plotToRhGeometry(doc);
            }
            return true;
        }
        /// <summary>
        /// Plots every element onto a layer, then redraws the active document. Returns false when
        /// the unlicensed limit stops it early and true otherwise. bakeGeometry ignores the result.
        /// </summary>
        internal bool bakeElemNumberings(bool type, bool bGroup)
        {
            int iLast = mData.Elements.Last;
            int limit = 150;
            // The licence status is read once, before the loop, so the limit check inside costs
            // nothing when licensed.
            bool licensed = LicenseManager.licenseStatus() == LicenseManager.Status.Valid;
            int count = 0;
            for (int i = 1; i <= iLast; i++)
            {
                StructElem structElem = mData.Elements[i];
                if (structElem == null)
                    continue;
                // The layer is chosen per element before the licence count, so it is worked out
                // even for the element that ends the loop.
                int layerIndex;
                // In group mode each element goes on its section's layer, or layer 0 if it has no
                // section. Otherwise it goes on the shared elements layer.
                if (bGroup)
                {
                    // The element's Prop number indexes the section collection directly.
                    StructPropSec structPropSec = mData.Props[structElem.Prop];
                    layerIndex = 0;
                    if (structPropSec != null)
                        layerIndex = structPropSec.get3DLayer();
                }
                else
                    layerIndex = mStructureAnalysisLayers.ElementsLayer.LayerIndex;
                // Only non-null elements are counted, so the limit counts elements actually
                // reached, not slot numbers.
                if (!licensed)
                {
                    count++;
                    // Without a licence, numbering stops before the 151st element and returns false.
                    if (count > limit)
                        return false;
                }
                // The same element may be plotted again later by createElementLayers through
                // plotToRhGeometryFinal, which is a separate call.
                structElem.plotToRhGeometry(layerIndex);
            }
            // The active document is redrawn here rather than a passed-in document, because this
            // method takes none.
            if (RhinoDoc.ActiveDoc != null)
                RhinoDoc.ActiveDoc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// Adds render geometry for each non-null line. doc is used for the redraw, so callers pass
        /// a live document. Always returns true.
        /// </summary>
        internal bool bakeLineElements(RhinoDoc doc)
        {
            int iLast = mData.Lines.Last;
            for (int i = 1; i <= iLast; i++)
            {
                StructLine structLine = mData.Lines[i];
                if (structLine != null)
                    structLine.addRenderGeometry();
            }
            doc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// Every polyline goes onto the beams layer of the structure layer set, whatever its own
        /// data. Always returns true.
        /// </summary>
        internal bool bakePolyLineElements(RhinoDoc doc)
        {
            int iLast = mData.PolyLines.Last;
            for (int i = 1; i <= iLast; i++)
            {
                StructPolyLine structPolyline = mData.PolyLines[i];
                if (structPolyline != null)
                    structPolyline.plotToRhGeometry(mStructureAnalysisLayers.BeamsLayer.LayerIndex);
            }
            doc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// Creates or updates one named construction plane per grid line. Grid lines whose curve
        /// cannot be built are skipped. Always returns true.
        /// </summary>
        internal bool bakeGridElements(RhinoDoc doc)
        {
            int iLast = mData.GridLines.Last;
            for (int i = 1; i <= iLast; i++)
            {
                StructGridLine structGridLine = mData.GridLines[i];
                if (structGridLine != null)
                {
                    // setCurve runs before getCurve, so the plane follows the grid line's current
                    // data. getCurve can still return null, and then no plane is made.
                    structGridLine.setCurve();
                    Curve c = structGridLine.getCurve(true);
                    if (c != null)
                    {
                        Point3d p = c.PointAtStart;
                        // The named plane starts at the curve's start, with X along the start
                        // tangent and Y toward global Z.
                        Rhino.Geometry.Plane cp = new Rhino.Geometry.Plane(p, p + c.TangentAt(c.Domain.Min), p + new Vector3d(0, 0, 1));
                        // The name is built from the label, so two grid lines with the same label
                        // share one named plane and the later one wins.
                        string locationName = "Location " + structGridLine.Label;
                        // An existing named plane with the same location name is updated, not
                        // duplicated.
                        int planeIndex = doc.NamedConstructionPlanes.Find(locationName);
                        // Find returns a negative index when no plane has that name, which is the
                        // signal to add one.
                        if (planeIndex < 0)
                            doc.NamedConstructionPlanes.Add("Location " + structGridLine.Label, cp);
                        else
                            doc.NamedConstructionPlanes[planeIndex].Plane = cp;
                    }
                }
            }
            doc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// Plots each non-null area in 3D, and also bakes final geometry when both options below
        /// are on. doc is used for the final bake and the redraw. Always returns true.
        /// </summary>
        internal bool bakeAreaElements(RhinoDoc doc)
        {
            int iLast = mData.Areas.Last;
            for (int i = 1; i <= iLast; i++)
            {
                StructArea element = mData.Areas[i];
                if (element != null)
                {
                    // The 3D plot runs for every area, whatever the layer options say.
                    element.plotToRhGeometry3D();
                    // Final area geometry is baked only when both layers and area geometry are
                    // enabled.
                    if (mStructDocOptions.BuildLayers && mStructDocOptions.BakeAreasGeom)
                        element.plotToRhGeometryFinal(doc);
                }
            }
            doc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// With a valid licence, bakes the final geometry of every element, skipping finite
        /// elements unless they are set to render. Contouring and the redraw run whether or not a
        /// licence is present. Always returns true.
        /// </summary>
        internal bool createElementLayers(RhinoDoc doc)
        {
            // Without a licence, no element geometry is baked here, but sublayer contouring below
            // still runs.
            if (LicenseManager.licenseStatus() == LicenseManager.Status.Valid)
            {
                int iLast = mData.Elements.Last;
                for (int i = 1; i <= iLast; i++)
                {
                    StructElem structElem = mData.Elements[i];
                    if (structElem == null)
                        continue;
                    // Finite elements are baked only when they are set to render; all other
                    // elements are always baked.
                    if (structElem.isFiniteElement())
                    {
                        if (mStructDocOptions.RenderFiniteElements)
                            structElem.plotToRhGeometryFinal(doc);
                    }
                    else
                        structElem.plotToRhGeometryFinal(doc);
                }
            }
            // Contouring works on the root layer of the structure layer set, so it covers the
            // layers created during this bake.
            if (mStructDocOptions.ContourSubLayers)
                GGRhino.GGRhino.contourSubLayers(mStructureAnalysisLayers.RootLayer, true, 0, 1);
            doc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// Makes one layer under the root for each group whose layer name carries the property tag,
        /// named after the name with the tag removed. Always returns true.
        /// </summary>
        internal bool createNumberingSubLayers()
        {
            int iLast = mData.Groups.Last;
            for (int i = 1; i <= iLast; i++)
            {
                StructList structList = mData.Groups[i];
                if (structList == null)
                    continue;
                // Groups whose names give an empty result after stripping get no sublayer.
                string layerName = stripPropertyTag(structList.layerName());
                if (layerName != "")
                    GGRhino.GGRhino.findLayer(layerName, mStructureAnalysisLayers.RootLayer, true);
            }
            return true;
        }
        private string stripPropertyTag(string name)
        {
            // The tag is cut out using a fixed five-character length. For example, a tag at index
            // 3 in "abcTTTTTdef" gives "abcdef".
            int index = name.IndexOf(StringTable.Get(4015), StringComparison.InvariantCultureIgnoreCase);
            if (index >= 0)
                return name.Substring(0, index) + name.Substring(index + 5, name.Length - index - 5);
            // A name without the tag gives an empty string, so that group gets no numbering
            // sublayer.
            return "";
        }
        /// <summary>
        /// For each tagged group, finds its sublayer and moves the 3D layer of every section the
        /// group lists under it. bakeGeometry calls it after createNumberingSubLayers and after the
        /// plotting step, so the parent layers already exist. Always returns true.
        /// </summary>
        internal bool setNumberingSubLayersParent()
        {
            int iLast = mData.Groups.Last;
            for (int i = 1; i <= iLast; i++)
            {
                StructList structList = mData.Groups[i];
                if (structList == null)
                    continue;
                string layerName = stripPropertyTag(structList.layerName());
                if (layerName == "")
                    continue;
                // itemString is given the whole group collection, so items that refer to other
                // groups are resolved before splitting.
                string[] items = StructList.splitItems(structList.itemString(mData.Groups));
                // findLayer is called with the same name and root as in createNumberingSubLayers,
                // so it returns the sublayer made there.
                Layer parent = GGRhino.GGRhino.findLayer(layerName, mStructureAnalysisLayers.RootLayer, true);
                for (int j = 0; j <= items.GetUpperBound(0); j++)
                {
                    string item = items[j];
                    // Only items starting with the property marker name sections. The rest is
                    // parsed as a property number.
                    if (item.Length >= 1 && item.Substring(0, 1) == StringTable.Get(3995))
                    {
                        // The text after the marker must be an integer. Anything else makes
                        // int.Parse throw, and nothing in this method catches it.
                        int propIndex = int.Parse(item.Substring(1));
                        // Property numbers above the last property are ignored.
                        if (propIndex <= mData.Props.Last)
                        {
                            StructPropSec structPropSec = mData.Props[propIndex];
                            if (structPropSec != null)
                            {
                                int layerIndex = structPropSec.get3DLayer();
                                // A negative index means the section has no 3D layer, so nothing
                                // is re-parented for it.
                                if (layerIndex >= 0)
                                {
                                    // The layer is read from and written back to the active
                                    // document by index. Modify with quiet true applies the new
                                    // parent without prompting.
                                    Layer layer = RhinoDoc.ActiveDoc.Layers[layerIndex];
                                    layer.ParentLayerId = parent.Id;
                                    RhinoDoc.ActiveDoc.Layers.Modify(layer, layerIndex, true);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the beam that continues from a node along direction x, within 45 degrees. A beam
        /// matches either at its start, by comparing its start tangent, or at its end, by comparing
        /// its chord, in which case it is marked for flipping. The smallest angle wins, and bFlip
        /// reports which end matched. Returns null when no beam qualifies.
        /// </summary>
        internal StructElem nearestCompatibleElement(Vector3d x, Point3d pt, int excludedElem, int node, bool bStart, ref bool bFlip)
        {
            StructElem nearest = null;
            // Only beams within 45 degrees of the given direction are candidates. Each closer
            // match narrows the limit.
            double dAngle = ggBasic.DEGREES_TO_RADIANS * 45;
            // Vector3d is a struct, so unitising changes only this copy and not the caller's
            // vector.
            x.Unitize();
            int iLast = mData.Elements.Last;
            for (int j = 1; j <= iLast; j++)
            {
                StructElem structElem = mData.Elements[j];
                if (structElem != null)
                {
                    // The element numbered excludedElem is left out of the search.
                    if (structElem.isBeam() && structElem.Number != excludedElem)
                    {
                        // Node index 0 is the start node. The position is also checked, because
                        // the node number alone does not prove the curve ends there after
                        // transformation.
                        if (structElem.NodeIndices[0] == node)
                        {
                            // The curve is transformed into CAD coordinates before its points are
                            // compared, so pt is expected in those coordinates.
                            Curve c = structElem.Curve;
                            c.Transform(GGRhino.GGRhino.mXformToCAD);
                            // The snap tolerance from the options is used for position, while
                            // direction equality uses the model's absolute tolerance.
                            if (c.PointAtStart.DistanceTo(pt) < mStructDocOptions.mSnapTol)
                            {
                                Vector3d xx = c.TangentAtStart;
                                xx.Unitize();
                                Vector3d diff = xx - x;
                                // A direction equal to the target within tolerance is an exact
                                // match, with angle 0.
                                if (diff.IsTiny(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                                {
                                    dAngle = 0;
                                    bFlip = false;
                                    nearest = structElem;
                                    // continue skips the end-node test for this element, so an
                                    // exact start match is not replaced by the same element's end.
                                    // A later exact match still replaces it, because the exact
                                    // branch assigns without comparing angles.
                                    continue;
                                }
                                else
                                {
                                    // Both vectors are unit length, so the dot product is the
                                    // cosine and Acos gives the angle in radians.
                                    double dA = Math.Acos(x * xx);
                                    if (dA < dAngle)
                                    {
                                        dAngle = dA;
                                        bFlip = false;
                                        nearest = structElem;
                                    }
                                }
                            }
                        }
                        // An element whose start and end both use the node is tested both ways.
                        // The end test can then replace a start result for the same element.
                        if (structElem.NodeIndices[1] == node)
                        {
                            Curve c = structElem.Curve;
                            c.Transform(GGRhino.GGRhino.mXformToCAD);
                            // The end point must also lie within snap tolerance of pt, as for the
                            // start.
                            if (c.PointAtEnd.DistanceTo(pt) < mStructDocOptions.mSnapTol)
                            {
                                // For an element ending at the node, the chord direction is used
                                // and the element is marked for flipping.
                                Vector3d xx = c.PointAtEnd - c.PointAtStart;
                                xx.Unitize();
                                if ((xx - x).IsTiny(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                                {
                                    dAngle = 0;
                                    bFlip = true;
                                    nearest = structElem;
                                }
                                else
                                {
                                    // After unitising, both lengths are 1, so this is the cosine.
                                    // For example, x = (1, 0, 0) and xx = (0.866, 0.5, 0) give
                                    // 0.866, and Acos gives about 0.524 radians, or 30 degrees.
                                    // That is below the 45-degree limit, so the element is chosen
                                    // and the limit drops to 0.524.
                                    double dA = Vector3d.Multiply(x, xx) / x.Length / xx.Length;
                                    dA = Math.Acos(dA);
                                    if (dA < dAngle)
                                    {
                                        dAngle = dA;
                                        bFlip = true;
                                        nearest = structElem;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Only the final chosen element is flipped, and only once.
            if (nearest != null && bFlip)
                nearest.flipElem();
            // A flipped element has already been reversed by the time it is returned, so the
            // caller sees it pointing away from the node.
            return nearest;
        }
        /// <summary>
        /// Shows every document object whose tagged user string parses as an element or a node,
        /// plus the render object of each parsed element that is stored in the model. Nothing is
        /// hidden. Always returns true.
        /// </summary>
        internal bool plotFromLayers()
        {
            // Lights and grips are left out. Hidden objects stay included, since the point is to
            // make them visible.
            ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings();
            settings.IncludeLights = false;
            settings.IncludeGrips = false;
            string sData = "";
            foreach (RhinoObject rhinoObject in RhinoDoc.ActiveDoc.Objects.GetObjectList(settings))
            {
                // Objects without the key return null and are skipped.
                sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                if (sData != null)
                {
                    // Only the part before the first separator identifies the item.
                    string key = sData.Split(StringTable.Get(4057).ToCharArray())[0];
                    // An element parse is tried first. The node parse runs only when the text is
                    // not an element.
                    StructElem structElem = StructElem.Parse(key, this);
                    if (structElem != null)
                    {
                        RhinoDoc.ActiveDoc.Objects.Show(rhinoObject, true);
                        // The render object of the stored element is shown too, when it exists.
                        StructElem stored = mData.Elements[structElem.Number];
                        if (stored != null)
                            RhinoDoc.ActiveDoc.Objects.Show(stored.RenderId, true);
                    }
                    else if (StructNode.Parse(this, key) != null)
                        RhinoDoc.ActiveDoc.Objects.Show(rhinoObject, true);
                }
            }
            return true;
        }

        /// <summary>
        /// Shows and hides, or selects, tagged document objects according to a group. With bSelect
        /// set, matching objects are selected and the rest left alone. Otherwise matches are shown
        /// and non-matches hidden, and then the other kind is adjusted too: elements touching shown
        /// nodes, or nodes of shown elements. With bHidden clear, hidden objects are left out of
        /// every pass.
        /// </summary>
        internal bool filterFirst(StructList group, bool bSelect, bool bHidden, StructList.ListCollection layerList)
        {
            // The key wraps the index in markers on both sides, so lists can match by number.
            string listKey(int index) => StringTable.Get(3454) + index.ToString() + StringTable.Get(3454);

            int count;
            // This tolerance is used when testing model items against a geometric group. Drawn
            // points that have moved use the snap tolerance instead.
            double tol = mStructDocOptions.Tolerance;
            int iLastNode = mData.Nodes.Last;
            int iLastElem = mData.Elements.Last;
            StructList.IndexFilter nodeFilter, elementFilter;
            // The filter for the list's own type is seeded with the group; the other filter starts
            // empty and collects related items.
            if (group.Type == StructListType.NODE)
            {
                nodeFilter = new StructList.IndexFilter(group, iLastNode);
                elementFilter = new StructList.IndexFilter(null, iLastElem);
                // count is the last number of the list's own type and bounds the loops that test
                // model items directly.
                count = iLastNode;
            }
            else
            {
                nodeFilter = new StructList.IndexFilter(null, iLastNode);
                elementFilter = new StructList.IndexFilter(group, iLastElem);
                count = iLastElem;
            }
            // match is reset before each object is tested, so a result from one object never
            // carries over to the next.
            StructList.MatchResult match = StructList.MatchResult.Unknown;
            string listString = group.listString(layerList);
            StructListType type = group.Type;
            string sData = "";
            ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings();
            settings.IncludeLights = false;
            settings.IncludeGrips = false;
            // Without hidden objects, a hidden match is neither selected nor shown, and a hidden
            // non-match is not touched.
            if (!bHidden)
                settings.HiddenObjects = false;
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            // Only the part of the user string before the first separator character is parsed, so
            // extra data after it does not affect matching.
            string separator = StringTable.Get(3602);

            // There are three ways to match. Index lists match numbers directly, geometric lists
            // test points within tolerance, and other lists match keys.
            if (group.isIndexList(mData.Groups))
            {
                // Each item must be an integer, since the items are passed to int.Parse and a
                // non-number throws.
                string[] items = StructList.splitItems(listString);
                int last = items.GetUpperBound(0);
                if (type == StructListType.NODE)
                {
                    // Every listed number is added to the filter before the document is scanned,
                    // so matching does not depend on object order.
                    for (int i = 0; i <= last; i++)
                        nodeFilter.add(int.Parse(items[i]));
                    // Each object is parsed as a node, and objects that are not nodes are skipped
                    // in this pass.
                    foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
                    {
                        sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                        if (sData == null)
                            continue;
                        sData = sData.Split(separator.ToCharArray())[0];
                        match = StructList.MatchResult.Unknown;
                        StructNode structNode = StructNode.Parse(this, sData);
                        if (structNode == null)
                            continue;
                        // The filter is asked with both the number and the wrapped key, so it can
                        // match by either.
                        match = nodeFilter.contains(structNode.Number, new string[] { listKey(structNode.Number) });
                        if (match == StructList.MatchResult.Matched)
                        {
                            // Select adds to the current selection. Objects that are already
                            // selected and do not match stay selected.
                            if (bSelect)
                                rhinoObject.Select(true);
                            else
                                doc.Objects.Show(rhinoObject, true);
                        }
                        else if (!bSelect)
                            doc.Objects.Hide(rhinoObject, true);
                    }
                    // In show mode, elements are shown only when they touch a shown node.
                    if (!bSelect)
                    {
                        // The second pass runs only after every node object has been handled, so
                        // nodeFilter already holds all matched nodes.
                        foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
                        {
                            sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                            if (sData == null)
                                continue;
                            sData = sData.Split(separator.ToCharArray())[0];
                            StructElem structElem = StructElem.Parse(sData, this);
                            match = StructList.MatchResult.Unknown;
                            if (structElem == null)
                                continue;
                            // The model's stored element, when present, replaces the parsed copy
                            // so that node indices and render IDs are current.
                            StructElem stored = mData.Elements[structElem.Number];
                            if (stored != null)
                                structElem = stored;
                            // Elements without node indices cannot touch a node and are left as
                            // they are, neither shown nor hidden.
                            if (structElem.NodeIndices == null)
                                continue;
                            // The first node of the element found in the filter shows it, and the
                            // loop stops there.
                            for (int i = 0; i <= structElem.NodeIndices.GetUpperBound(0); i++)
                            {
                                if (nodeFilter.contains(structElem.NodeIndices[i], null) == StructList.MatchResult.Matched)
                                {
                                    match = StructList.MatchResult.Matched;
                                    doc.Objects.Show(rhinoObject, true);
                                    doc.Objects.Show(structElem.RenderId, true);
                                    break;
                                }
                            }
                            // An element with no matching node is hidden together with its render
                            // object.
                            if (match != StructList.MatchResult.Matched)
                            {
                                doc.Objects.Hide(rhinoObject, true);
                                doc.Objects.Hide(structElem.RenderId, true);
                            }
                        }
                    }
                }
                else if (type == StructListType.ELEMENT)
                {
                    // Numbers are read into the element filter exactly as nodes are read in the
                    // node branch.
                    for (int i = 0; i <= last; i++)
                        elementFilter.add(int.Parse(items[i]));
                    foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
                    {
                        sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                        if (sData == null)
                            continue;
                        sData = sData.Split(separator.ToCharArray())[0];
                        StructElem structElem = StructElem.Parse(sData, this);
                        if (structElem == null)
                            continue;
                        StructElem stored = mData.Elements[structElem.Number];
                        if (stored != null)
                            structElem = stored;
                        // The stored element replaces the parsed one before matching, so its
                        // number, node indices and render ID come from the model.
                        match = elementFilter.contains(structElem.Number, new string[] { listKey(structElem.Number) });
                        if (match == StructList.MatchResult.Matched)
                        {
                            // Nodes of matched elements are gathered so their node objects can be
                            // shown afterwards.
                            for (int i = 0; i <= structElem.NodeIndices.GetUpperBound(0); i++)
                                nodeFilter.add(structElem.NodeIndices[i]);
                            // In select mode, node numbers are still gathered, but they are used
                            // only by the show pass below.
                            if (bSelect)
                                rhinoObject.Select(true);
                            else
                            {
                                doc.Objects.Show(rhinoObject, true);
                                doc.Objects.Show(structElem.RenderId, true);
                            }
                        }
                        else if (!bSelect)
                        {
                            doc.Objects.Hide(rhinoObject, true);
                            doc.Objects.Hide(structElem.RenderId, true);
                        }
                    }
                    // Nodes are handled only after every element object, so the filter holds the
                    // nodes of all matched elements.
                    if (!bSelect)
                    {
                        foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
                        {
                            sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                            // Both null and empty user strings are skipped in this pass.
                            if (string.IsNullOrEmpty(sData))
                                continue;
                            sData = sData.Split(separator.ToCharArray())[0];
                            StructNode structNode = StructNode.Parse(this, sData);
                            if (structNode == null)
                                continue;
                            if (nodeFilter.contains(structNode.Number, null) == StructList.MatchResult.Matched)
                                doc.Objects.Show(rhinoObject.Id, true);
                            else
                                doc.Objects.Hide(rhinoObject.Id, true);
                        }
                    }
                }
            }
            else
            {
                // The group is reset before contains() calls, because matching may carry state.
                group.reset();
                if (group.isGeometric(mData.Groups))
                {
                    if (type == StructListType.NODE)
                    {
                        // Every model node is tested against the group's geometry at its model
                        // position, and matches go into nodeFilter before the document is scanned.
                        for (int i = 1; i <= count; i++)
                        {
                            StructNode structNode = mData.Nodes[i];
                            if (structNode != null && group.contains(new string[] { listKey(i) }, new List<Point3d>() { structNode.Point }, tol) == StructList.MatchResult.Matched)
                                nodeFilter.add(i);
                        }
                        // Drawn node objects are then matched mainly against the filter, which
                        // reflects the model positions.
                        foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
                        {
                            sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                            if (sData == null)
                                continue;
                            sData = sData.Split(separator.ToCharArray())[0];
                            StructNode structNode = StructNode.Parse(this, sData);
                            if (structNode == null)
                                continue;
                            match = StructList.MatchResult.Unknown;
                            PointObject pointObject = rhinoObject as PointObject;
                            // A drawn point is trusted by number only if it lies within snap
                            // tolerance of the model node. Otherwise the group's geometric test
                            // decides.
                            if (structNode.Number > 0 && structNode.Number <= count)
                            {
                                // Objects that are not point objects cannot be checked for
                                // position and are matched on number alone.
                                if (pointObject == null)
                                    match = nodeFilter.contains(structNode.Number, null);
                                else
                                {
                                    Point3d location = pointObject.PointGeometry.Location;
                                    if (location.DistanceTo(mData.Nodes[structNode.Number].Point) < mStructDocOptions.mSnapTol)
                                        match = nodeFilter.contains(structNode.Number, null);
                                }
                            }
                            // Nodes outside the numbered range, or moved away from their node,
                            // fall back to the group's geometric test.
                            if (match == StructList.MatchResult.Unknown)
                            {
                                Point3d point = structNode.Point;
                                // The fallback test uses the drawn node's parsed point and the
                                // snap tolerance, not the model tolerance.
                                match = group.contains(new string[] { listKey(structNode.Number) }, new List<Point3d>() { point }, mStructDocOptions.mSnapTol);
                            }
                            if (match == StructList.MatchResult.Matched)
                            {
                                if (bSelect)
                                    rhinoObject.Select(true);
                                else
                                    doc.Objects.Show(rhinoObject, true);
                            }
                            else if (!bSelect)
                                doc.Objects.Hide(rhinoObject, true);
                        }
                        // In show mode, elements follow their nodes: one is shown when any of its
                        // nodes matched.
                        if (!bSelect)
                            showElementsOfNodes(doc, settings, nodeFilter);
                    }
                    else if (type == StructListType.ELEMENT)
                    {
                        // Each element is tested with its own keys and points, and matched
                        // elements go into the filter by their number.
                        for (int i = 1; i <= count; i++)
                        {
                            StructElem structElem = mData.Elements[i];
                            if (structElem != null && group.contains(structElem.getKeys(), structElem.getPoints(), tol) == StructList.MatchResult.Matched)
                                elementFilter.add(structElem.Number);
                        }
                        // Drawn elements are matched only by number against the prepared filter,
                        // so their drawn geometry plays no part.
                        foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
                        {
                            sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                            if (sData == null)
                                continue;
                            sData = sData.Split(separator.ToCharArray())[0];
                            match = StructList.MatchResult.Unknown;
                            StructElem structElem = StructElem.Parse(sData, this);
                            if (structElem == null)
                                continue;
                            StructElem stored = mData.Elements[structElem.Number];
                            if (stored != null)
                                structElem = stored;
                            // The keys are not passed again here, since the group was already
                            // asked about each stored element above.
                            match = elementFilter.contains(structElem.Number, null);
                            if (match == StructList.MatchResult.Matched)
                            {
                                for (int i = 0; i <= structElem.NodeIndices.GetUpperBound(0); i++)
                                    nodeFilter.add(structElem.NodeIndices[i]);
                                if (bSelect)
                                    rhinoObject.Select(true);
                                else
                                {
                                    doc.Objects.Show(rhinoObject, true);
                                    doc.Objects.Show(structElem.RenderId, true);
                                }
                            }
                            else if (!bSelect)
                            {
                                doc.Objects.Hide(rhinoObject, true);
                                doc.Objects.Hide(structElem.RenderId, true);
                            }
                        }
                        // Nodes of matched elements are shown, and empty user strings are skipped
                        // in this mode.
                        if (!bSelect)
                            showNodesOfFilter(doc, settings, nodeFilter, true);
                    }
                }
                else if (type == StructListType.NODE)
                {
                    // Node lists that are neither index lists nor geometric lists are matched on
                    // the wrapped node key alone.
                    for (int i = 1; i <= count; i++)
                    {
                        if (mData.Nodes[i] != null && group.contains(new string[] { listKey(i) }) == StructList.MatchResult.Matched)
                            nodeFilter.add(i);
                    }
                    foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
                    {
                        sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                        if (string.IsNullOrEmpty(sData))
                            continue;
                        sData = sData.Split(separator.ToCharArray())[0];
                        match = StructList.MatchResult.Unknown;
                        StructNode structNode = StructNode.Parse(this, sData);
                        if (structNode == null)
                            continue;
                        match = nodeFilter.contains(structNode.Number, new string[] { listKey(structNode.Number) });
                        if (match == StructList.MatchResult.Matched)
                        {
                            if (bSelect)
                                rhinoObject.Select(true);
                            else
                                doc.Objects.Show(rhinoObject, true);
                        }
                        else if (!bSelect)
                            doc.Objects.Hide(rhinoObject, true);
                    }
                    if (!bSelect)
                        showElementsOfNodes(doc, settings, nodeFilter);
                }
                else if (type == StructListType.ELEMENT)
                {
                    // Element key lists fill no filter in advance. Each drawn element is asked
                    // about directly through its own keys.
                    foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
                    {
                        sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                        if (sData == null)
                            continue;
                        sData = sData.Split(separator.ToCharArray())[0];
                        match = StructList.MatchResult.Unknown;
                        StructElem structElem = StructElem.Parse(sData, this);
                        if (structElem == null)
                            continue;
                        StructElem stored = mData.Elements[structElem.Number];
                        if (stored != null)
                            structElem = stored;
                        // The stored element's keys are used when it exists, so keys reflect the
                        // model's data rather than the text that was parsed.
                        match = group.contains(structElem.getKeys());
                        if (match == StructList.MatchResult.Matched)
                        {
                            for (int i = 0; i <= structElem.NodeIndices.GetUpperBound(0); i++)
                                nodeFilter.add(structElem.NodeIndices[i]);
                            if (bSelect)
                                rhinoObject.Select(true);
                            else
                            {
                                doc.Objects.Show(rhinoObject, true);
                                doc.Objects.Show(structElem.RenderId, true);
                            }
                        }
                        else if (!bSelect)
                        {
                            doc.Objects.Hide(rhinoObject, true);
                            doc.Objects.Hide(structElem.RenderId, true);
                        }
                    }
                    // Null user strings are skipped, while empty ones are passed on to be parsed.
                    if (!bSelect)
                        showNodesOfFilter(doc, settings, nodeFilter, false);
                }
            }
            // The message is printed once at the end, whichever branch ran.
            ggBasic.printMessage(StringTable.Get(3561));
            doc.Views.Redraw();
            // Every path reaches this return, so callers receive true.
            return true;
        }

        /// <summary>
        /// Shows each tagged element, and its render object when one is found, if any of its nodes
        /// is in nodeFilter. Otherwise both are hidden.
        /// </summary>
        private void showElementsOfNodes(RhinoDoc doc, ObjectEnumeratorSettings settings, StructList.IndexFilter nodeFilter)
        {
            foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
            {
                string sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                if (string.IsNullOrEmpty(sData))
                    continue;
                sData = sData.Split(StringTable.Get(3602).ToCharArray())[0];
                StructElem structElem = StructElem.Parse(sData, this);
                StructList.MatchResult match = StructList.MatchResult.Unknown;
                if (structElem == null)
                    continue;
                StructElem stored = mData.Elements[structElem.Number];
                if (stored != null)
                    structElem = stored;
                for (int i = 0; i <= structElem.NodeIndices.GetUpperBound(0); i++)
                {
                    // NodeIndices is read without a null check in this helper.
                    if (nodeFilter.contains(structElem.NodeIndices[i], null) == StructList.MatchResult.Matched)
                    {
                        match = StructList.MatchResult.Matched;
                        doc.Objects.Show(rhinoObject.Id, true);
                        // The render object is looked up first, so Show is only called with the ID
                        // of an object that exists.
                        RhinoObject render = doc.Objects.Find(structElem.RenderId);
                        if (render != null)
                            doc.Objects.Show(render.Id, true);
                        // One matching node is enough to show the element.
                        break;
                    }
                }
                if (match != StructList.MatchResult.Matched)
                {
                    doc.Objects.Hide(rhinoObject.Id, true);
                    RhinoObject render = doc.Objects.Find(structElem.RenderId);
                    if (render != null)
                        doc.Objects.Hide(render.Id, true);
                }
            }
        }

        /// <summary>
        /// Shows each tagged node object whose number is in nodeFilter and hides every other node
        /// object. skipEmpty picks how missing user strings are treated, as the comment below
        /// describes.
        /// </summary>
        private void showNodesOfFilter(RhinoDoc doc, ObjectEnumeratorSettings settings, StructList.IndexFilter nodeFilter, bool skipEmpty)
        {
            foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(settings))
            {
                string sData = rhinoObject.Attributes.GetUserString(USER_STRING_KEY);
                // Geometric mode skips empty user strings; key mode parses them.
                if (skipEmpty ? string.IsNullOrEmpty(sData) : sData == null)
                    continue;
                sData = sData.Split(StringTable.Get(3602).ToCharArray())[0];
                StructNode structNode = StructNode.Parse(this, sData);
                if (structNode == null)
                    continue;
                // Visibility is changed by object ID rather than by object reference.
                if (nodeFilter.contains(structNode.Number, null) == StructList.MatchResult.Matched)
                    doc.Objects.Show(rhinoObject.Id, true);
                else
                    doc.Objects.Hide(rhinoObject.Id, true);
            }
        }

        /// <summary>
        /// Resolves a group by name, or by asking the user when the name is empty, and applies
        /// filterFirst to it. The group names offered are only those of the requested type.
        /// </summary>
        internal DialogResult select(StructListType type, bool bSelect, bool bHidden, string groupName)
        {
            // names holds only groups of the requested type, so a name of another type is treated
            // as unmatched below.
            string[] names = mData.Groups.names(type);
            // An empty name asks the user to pick a group. Cancelling returns the dialog result
            // unchanged.
            if (groupName == "")
            {
                // The same list dialog serves both modes. Its title and button text depend on
                // bSelect.
                ListDlg nameList = new ListDlg(names, bSelect ? "Select items of..." : "Show items of", StringTable.Get(1134), bSelect ? StringTable.Get(1097) : StringTable.Get(1120), true);
                DialogResult result = nameList.ShowDialog();
                if (result != DialogResult.OK)
                    return result;
                groupName = nameList.selectedName;
            }
            // The loop below leaves i at last + 1 when nothing matches. For example, with names
            // ["A", "B"] and groupName "c", i ends at 2, which is above last (1).
            int last = names.GetUpperBound(0);
            int i = 0;
            // The loop only finds the index. The group itself is then fetched by name.
            for (; i <= last; i++)
            {
                // Group names match ignoring case.
                if (string.Compare(names[i], groupName, true) == 0)
                    break;
            }
            // Either branch assigns group, and reset runs before filtering so the group starts
            // from a clean matching state.
            StructList group;
            // A name that matches no group becomes a temporary list of the requested type built
            // from that name.
            if (i > last)
                group = new StructList(0, StringTable.Get(1157), type, groupName, null);
            else
                group = mData.Groups.getByName(groupName);
            // The group is reset here, and filterFirst resets it again on its non-index path.
            group.reset();
            // The model's full group collection is passed, so lists that refer to other groups can
            // be expanded.
            if (filterFirst(group, bSelect, bHidden, mData.Groups))
                return DialogResult.OK;
            else
                return DialogResult.Abort;
        }
        #endregion

        /// <summary>
        /// Loads model lines from filePath, or from a file picked in a dialog when filePath is
        /// empty, and interprets them into mData without baking. Returns false when unlicensed or
        /// when loading yields null, and true otherwise. Warnings are collected into a local list.
        /// </summary>
        internal bool parseTask(string filePath)
        {
            if (LicenseManager.licenseStatus() != LicenseManager.Status.Valid)
                return false;
            // This status message is written directly, unlike the import path below, which takes
            // its message from the string table.
            ggBasic.printMessage("\nLoading model\n");
            List<string> rawLines = new List<string>();
            List<string> warnings = new List<string>();
            string sFullPath = filePath;
            // The dialog reports the chosen path through sFullPath, which then names the model.
            if (string.IsNullOrEmpty(filePath))
                rawLines = DataImport.loadWithDialog(FILE_FILTER, out sFullPath);
            else
            {
                rawLines = DataImport.load(filePath);
                sFullPath = filePath;
            }
            // The file path and model name are set before the lines are checked. A failed load
            // still records them.
            mData.FilePath = sFullPath;
            mData.ModelName = Path.GetFileNameWithoutExtension(sFullPath);

            if (rawLines == null)
                return false;
            // Records are added as ACTIVE items, in the same way as an interactive import.
            InterpretedInput(rawLines, StructObj.STATUS.ACTIVE, true, ref warnings);
            // The result of InterpretedInput is not used in deciding what this returns.
            return true;
        }
        /// <summary>
        /// Reads model text from a file or from the clipboard, prepares the document, confirms the
        /// options, interprets the lines and bakes them. Returns false at the first step that
        /// fails, and true only when the bake succeeds.
        /// </summary>
        internal bool ReadInputAndCreateStructure(RhinoDoc doc, bool fromFile, bool useDialog, string path)
        {
            string sFullPath = "";
            if (LicenseManager.licenseStatus() != LicenseManager.Status.Valid)
                return false;
            ggBasic.printMessage(StringTable.Get(6785));
            List<string> rawLines = new List<string>();
            // With fromFile set but useDialog clear, no file is read here. rawLines stays the
            // empty list, so interpretation adds nothing.
            if (fromFile)
            {
                if (useDialog)
                {
                    if (path == "")
                        rawLines = DataImport.loadWithDialog(FILE_FILTER, out sFullPath);
                    else
                    {
                        rawLines = DataImport.load(path);
                        sFullPath = path;
                    }
                    mData.FilePath = sFullPath;
                    mData.ModelName = Path.GetFileNameWithoutExtension(sFullPath);
                    if (rawLines == null)
                        return false;
                }
            }
            else
            {
                // Clipboard text is parsed with the current culture's number format.
                ggBasic.ni = NumberFormatInfo.CurrentInfo;
                // The check comes after the number format is changed, so the culture format stays
                // in effect even when the clipboard has no text.
                if (!Clipboard.ContainsText())
                {
                    MessageBox.Show("Text Format Storage not available on Clipboard. Copy from other Model First", "Text not found!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                // bakeGeometry later restores ggBasic.ni to the value it finds on entry, which on
                // this path is the culture format set above.
                rawLines = DataImport.loadFromClipboard();
            }
            // The model is prepared, and the options confirmed, before any input is interpreted.
            prepareModel();
            // Cancelling the options leaves the model already prepared by prepareModel but adds no
            // new data.
            if (!interpretOptions(useDialog, fromFile))
                return false;

            List<string> warnings = new List<string>();
            // InterpretedInput adds to the existing data rather than replacing it.
            if (!InterpretedInput(rawLines, StructObj.STATUS.ACTIVE, true, ref warnings))
                return false;

            // The bake runs with the options chosen above, since they are stored in
            // mStructDocOptions.
            if (bakeGeometry(doc) == Result.Success)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Returns true when the user accepts and false on cancel. With a dialog, only the dialog's
        /// result counts. On the command line, each toggle click is written into mStructDocOptions
        /// at once, so changes made before a cancel stay applied.
        /// </summary>
        internal bool interpretOptions(bool useDialog, bool fromFile)
        {
            if (useDialog)
            {
                // fromFile is passed to the dialog's constructor.
                InterpretOptions dialog = new InterpretOptions(fromFile);
                dialog.ShowDialog();
                return dialog.DialogResult == DialogResult.OK;
            }
            // Enter with no option chosen is accepted, which is what lets Nothing mean "keep these
            // settings".
            GetOption getOption = new GetOption();
            getOption.SetCommandPrompt(StringTable.Get(4355));
            getOption.AcceptNothing(true);
            // Each toggle starts from the current option value. All five use the same pair of
            // labels for their two states.
            OptionToggle nodes = new OptionToggle(mStructDocOptions.RenderNetworkLoad, StringTable.Get(5978), StringTable.Get(6080));
            OptionToggle numberings = new OptionToggle(mStructDocOptions.BuildNumberings, StringTable.Get(5978), StringTable.Get(6080));
            OptionToggle subGroups = new OptionToggle(mStructDocOptions.RenderParentLayerInSubGroups, StringTable.Get(5978), StringTable.Get(6080));
            OptionToggle layers = new OptionToggle(mStructDocOptions.BuildLayers, StringTable.Get(5978), StringTable.Get(6080));
            OptionToggle labels = new OptionToggle(mStructDocOptions.RenderLabels, StringTable.Get(5978), StringTable.Get(6080));
            // The loop repeats after every toggle click and ends only on a non-option result.
            while (true)
            {
                // Options are cleared and added again on every pass so that the toggles show their
                // current values.
                getOption.ClearCommandOptions();
                int nodesIndex = getOption.AddOptionToggle(StringTable.Get(5661), ref nodes);
                int numberingsIndex = getOption.AddOptionToggle(StringTable.Get(5633), ref numberings);
                int subGroupsIndex = getOption.AddOptionToggle(StringTable.Get(5754), ref subGroups);
                int layersIndex = getOption.AddOptionToggle(StringTable.Get(5748), ref layers);
                int labelsIndex = getOption.AddOptionToggle(StringTable.Get(5735), ref labels);
                // Get blocks until the user clicks an option, presses Enter or cancels.
                GetResult result = getOption.Get();
                // Pressing Enter accepts the current settings. Any other non-option result
                // cancels.
                if (result == GetResult.Nothing)
                    return true;
                if (result == GetResult.Cancel)
                    return false;
                // Other results, such as a typed value, also end the prompt with false.
                if (result != GetResult.Option)
                    return false;
                // Option indices are given again on each pass, so they are compared with this
                // pass's values.
                int index = getOption.Option().Index;
                if (index == nodesIndex)
                    mStructDocOptions.RenderNetworkLoad = nodes.CurrentValue;
                if (index == numberingsIndex)
                    mStructDocOptions.BuildNumberings = numberings.CurrentValue;
                if (index == subGroupsIndex)
                    mStructDocOptions.RenderParentLayerInSubGroups = subGroups.CurrentValue;
                if (index == layersIndex)
                    mStructDocOptions.BuildLayers = layers.CurrentValue;
                if (index == labelsIndex)
                    mStructDocOptions.RenderLabels = labels.CurrentValue;
            }
        }
        /// <summary>
        /// Fills the caller's typed lists with the non-null items of each collection and returns
        /// lists of their ToString text in a fixed order. Beams and finite elements are both
        /// StructElem, split by isBeam and isFiniteElement.
        /// </summary>
        internal List<List<string>> getModelData(List<StructNode> nodes, List<IStructBeam> beams, List<IStructFiniteElement> finiteElements, List<StructMaterial> materials, List<StructPropSec> sections, List<Struct2DProp> props2D, List<StructList> groups, List<StructLoadCase> loadCases, List<StructLoadCaseCombination> combinations)
        {
            int iLast = mData.Nodes.Last;
            // Each inner list matches, in position, the items added to the corresponding typed
            // list.
            List<List<string>> result = new List<List<string>>();
            List<string> strings = new List<string>(iLast + 1);
            for (int i = 1; i <= iLast; i++)
            {
                StructNode structNode = mData.Nodes[i];
                if (structNode != null)
                {
                    // Nodes are added in number order, so list positions are not node numbers when
                    // there are gaps.
                    nodes.Add(structNode);
                    strings.Add(structNode.ToString());
                }
            }
            // The result holds, in order: nodes, sections, 2D properties, beams, finite elements,
            // groups and load cases.
            result.Add(strings);
            iLast = mData.Props.Last;
            strings = new List<string>(iLast + 1);
            for (int i = 1; i <= iLast; i++)
            {
                StructPropSec structPropSec = mData.Props[i];
                if (structPropSec != null)
                {
                    sections.Add(structPropSec);
                    strings.Add(structPropSec.ToString());
                }
            }
            result.Add(strings);
            strings = new List<string>();
            // Materials are gathered into the materials list. The text list used here is replaced
            // before it is added to the result.
            iLast = mData.Materials.Last;
            for (int i = 1; i <= iLast; i++)
            {
                StructMaterial structMaterial = mData.Materials[i];
                if (structMaterial != null)
                {
                    materials.Add(structMaterial);
                    strings.Add(structMaterial.ToString());
                }
            }
            iLast = mData.Props2D.Last;
            strings = new List<string>(iLast + 1);
            for (int i = 1; i <= iLast; i++)
            {
                Struct2DProp prop = mData.Props2D[i];
                if (prop != null)
                {
                    props2D.Add(prop);
                    strings.Add(prop.ToString());
                }
            }
            result.Add(strings);
            // A single pass splits elements into beams and finite elements by their own type
            // tests.
            iLast = mData.Elements.Last;
            strings = new List<string>(iLast + 1);
            List<string> finiteStrings = new List<string>(iLast);
            for (int i = 1; i <= iLast; i++)
            {
                StructElem structElem = mData.Elements[i];
                if (structElem == null)
                    continue;
                // isBeam is tested first, so an element that is both goes only to the beam lists.
                if (structElem.isBeam())
                {
                    // Elements that are neither beams nor finite elements appear in no list.
                    beams.Add(structElem);
                    strings.Add(structElem.ToString());
                }
                else if (structElem.isFiniteElement())
                {
                    finiteElements.Add(structElem);
                    finiteStrings.Add(structElem.ToString());
                }
            }
            result.Add(strings);
            result.Add(finiteStrings);
            iLast = mData.Groups.Last;
            strings = new List<string>(iLast + 1);
            for (int i = 1; i <= iLast; i++)
            {
                StructList structList = mData.Groups[i];
                if (structList != null)
                {
                    groups.Add(structList);
                    strings.Add(structList.ToString());
                }
            }
            result.Add(strings);
            iLast = mData.LoadCases.Last;
            strings = new List<string>(iLast + 1);
            for (int i = 1; i <= iLast; i++)
            {
                StructLoadCase structLoadCase = mData.LoadCases[i];
                if (structLoadCase != null)
                {
                    loadCases.Add(structLoadCase);
                    strings.Add(structLoadCase.ToString());
                }
            }
            result.Add(strings);
            return result;
        }
        /// <summary>
        /// Writes mData as text records, in a fixed section order, to the clipboard, a file or
        /// both, then prints the counts. Returns false when unlicensed or when an exception escapes
        /// the writers or the file write, after printing its message and stack trace.
        /// </summary>
        internal bool bakeModel(BakeOptions options)
        {
            // An empty path means no file is written.
            string documentPath = options.DocumentPath;
            // Text output is collected only when it goes to the clipboard or to a file. Otherwise
            // the writers only count items.
            BakeOptions bakeOptions = new BakeOptions(options.ComBake, options.NewFile, options.PlaceInClipboard || !string.IsNullOrEmpty(documentPath), options.BakeAll);
            string message = "";
            if (LicenseManager.checkLicense(ref message) != LicenseManager.Status.Valid)
            {
                ggBasic.printMessage(message);
                return false;
            }
            try
            {
                // One factory is shared by every writer in this call.
                BakeFactory factory = new BakeFactory();
                // Sections are written in a fixed order: materials, sections, nodes, elements, and
                // so on. Later records refer to earlier ones by number.
                if (bakeOptions.Output != null)
                    bakeOptions.Output.Append(dataHeader() + StringTable.Get(5700));
                // The writers append to the same buffers in call order, so records of one kind are
                // never interleaved with another.
                writeMaterials(bakeOptions, factory);
                writeSections(bakeOptions, factory);
                writeStories(bakeOptions, factory);
                writeNodes(bakeOptions);
                writeElements(bakeOptions, factory);
                writeLinesAndAreas(bakeOptions);
                writeGrids(bakeOptions, factory);
                writeLayers(bakeOptions);
                writeRestraints(bakeOptions, factory);
                writeLoadCases(bakeOptions, factory);
                writeCombinations(bakeOptions);
                if (bakeOptions.Output != null)
                    bakeOptions.Output.Append(dataFooter());
                // warningsOLE(true) runs here and again after the try block, so on success it is
                // called twice.
                ggBasic.warningsOLE(true);
                // Output exists whenever PlaceInClipboard is set, because the options above were
                // built with output enabled in that case.
                if (options.PlaceInClipboard)
                    Clipboard.SetText(bakeOptions.Output.ToString());
                if (!string.IsNullOrEmpty(documentPath))
                {
                    // An existing file is deleted first, and the file is checked afterwards to
                    // confirm the write took place.
                    if (File.Exists(documentPath))
                        File.Delete(documentPath);
                    // append is false, so the file is created fresh. The encoding is looked up by
                    // a name taken from the string table.
                    using (StreamWriter writer = new StreamWriter(documentPath, false, Encoding.GetEncoding(StringTable.Get(5820))))
                        writer.Write(bakeOptions.Output.ToString());
                    if (!File.Exists(documentPath))
                        throw new Exception(StringTable.Get(5807) + ZENVINIA_LAYER_NAME + StringTable.Get(5790));
                }
                // The first two characters of the summary are dropped. The materials writer always
                // appends a summary entry before this point.
                ggBasic.printMessage(bakeOptions.Summary.ToString().Substring(2));
            }
            catch (Exception e)
            {
                // The text is sent to the command line and the caller gets false. A partly written
                // clipboard or file is not undone.
                ggBasic.printMessage(e.Message + StringTable.Get(5868) + e.StackTrace + StringTable.Get(5868));
                return false;
            }
            ggBasic.warningsOLE(true);
            return true;
        }
        /// <summary>
        /// Writes every non-catalogue material that gives non-empty text and always adds a count to
        /// the summary, even when it is zero. An exception inside is printed here and not passed
        /// on, so bakeModel carries on with sections.
        /// </summary>
        private void writeMaterials(BakeOptions options, BakeFactory factory)
        {
            try
            {
                // count includes only materials actually written, so skipped catalogue entries do
                // not inflate the summary.
                int count = 0;
                // The end bound is exclusive, so items 1 to Last are covered.
                int iLast = mData.Materials.Last + 1;
                // Materials are written regardless of status or BakeAll.
                for (int i = 1; i < iLast; i++)
                {
                    StructMaterial structMaterial = mData.Materials[i];
                    // Catalogue materials and empty strings are not written and not counted.
                    if (structMaterial == null || structMaterial.IsCatalogue)
                        continue;
                    // ToString gives the whole record. An empty string means there is nothing to
                    // write.
                    string s = structMaterial.ToString();
                    if (s == "")
                        continue;
                    count++;
                    if (options.Output != null)
                        options.Output.Append(s + StringTable.Get(5631));
                }
                // This is the first summary entry in every bake, which is why bakeModel can drop a
                // fixed leading prefix.
                options.Summary.Append(StringTable.Get(5628) + count.ToString());
            }
            catch (Exception e)
            {
                // Only the message is printed here, not the stack trace, unlike the catch in
                // bakeModel.
                ggBasic.printMessage(StringTable.Get(5601) + e.Message);
            }
        }
        /// <summary>
        /// Writes 1D sections, then 2D properties, each followed by a summary count only when at
        /// least one was written. Errors are printed here and stop only this writer.
        /// </summary>
        private void writeSections(BakeOptions options, BakeFactory factory)
        {
            try
            {
                int count = 0;
                int iLast = mData.Props.Last + 1;
                for (int i = 1; i < iLast; i++)
                {
                    StructPropSec structPropSec = mData.Props[i];
                    if (structPropSec == null)
                        continue;
                    // BakeAll lets non-ACTIVE sections through this first test, but the next test
                    // still removes excluded and external ones.
                    if (options.BakeAll || structPropSec.Status == StructObj.STATUS.ACTIVE)
                    {
                        // Excluded and external sections are never written, even when BakeAll is
                        // set.
                        if (!structPropSec.Excluded && structPropSec.Status != StructObj.STATUS.EXTERNAL)
                        {
                            // The section is initialised before ToString, so the written record
                            // reflects its computed properties.
                            structPropSec.initSection(false);
                            string s = structPropSec.ToString();
                            if (s != "")
                            {
                                count++;
                                if (options.Output != null)
                                    options.Output.Append(s + StringTable.Get(5582));
                            }
                        }
                    }
                }
                // Unlike materials, a zero count adds nothing to the summary.
                if (count > 0)
                    options.Summary.Append(StringTable.Get(5571) + count.ToString());
                count = 0;
                // The count is reset so the 2D property total is reported on its own.
                iLast = mData.Props2D.Last + 1;
                for (int i = 1; i < iLast; i++)
                {
                    Struct2DProp prop = mData.Props2D[i];
                    if (prop == null)
                        continue;
                    // 2D properties use only the status filter. They have no excluded or external
                    // checks.
                    if (options.BakeAll || prop.Status == StructObj.STATUS.ACTIVE)
                    {
                        string s = prop.ToString();
                        if (s != "")
                        {
                            count++;
                            if (options.Output != null)
                                options.Output.Append(s + StringTable.Get(5582));
                        }
                    }
                }
                if (count > 0)
                    options.Summary.Append(StringTable.Get(5161) + count.ToString());
            }
            catch (Exception e)
            {
                ggBasic.printMessage(StringTable.Get(5148) + e.Message);
            }
        }
        private void writeStories(BakeOptions options, BakeFactory factory)
        {
        }
        /// <summary>
        /// Writes each node that passes the status filter and adds the count to the summary.
        /// Because &amp;&amp; binds tighter than ||, a node is skipped when it is null, or when it
        /// is not ACTIVE and BakeAll is off. For example, an inactive node with BakeAll on is
        /// written.
        /// </summary>
        private void writeNodes(BakeOptions options)
        {
            // The count is always appended, even when it is zero.
            int count = 0;
            int iLast = mData.Nodes.Last + 1;
            for (int i = 1; i < iLast; i++)
            {
                StructNode structNode = mData.Nodes[i];
                // Inactive nodes are written only when BakeAll is set.
                if (structNode == null || structNode.Status != StructObj.STATUS.ACTIVE && !options.BakeAll)
                    continue;
                // Unlike materials and sections, empty node text is still counted and appended.
                count++;
                string s = structNode.ToString();
                if (options.Output != null)
                    options.Output.Append(s + StringTable.Get(5229));
            }
            options.Summary.Append(StringTable.Get(5220) + count.ToString());
        }
        private void writeRestraints(BakeOptions options, BakeFactory factory)
        {
        }
        /// <summary>
        /// Uses the same status rule as writeNodes. Elements are written in number order, each
        /// followed by its own terminator text.
        /// </summary>
        private void writeElements(BakeOptions options, BakeFactory factory)
        {
            int count = 0;
            int iLast = mData.Elements.Last + 1;
            for (int i = 1; i < iLast; i++)
            {
                StructElem structElem = mData.Elements[i];
                // && binds tighter than ||, so only null slots, and inactive ones when BakeAll is
                // off, are skipped.
                if (structElem == null || structElem.Status != StructObj.STATUS.ACTIVE && !options.BakeAll)
                    continue;
                count++;
                string s = structElem.ToString();
                if (options.Output != null)
                    options.Output.Append(s + StringTable.Get(27587));
            }
            options.Summary.Append(StringTable.Get(27179) + count.ToString());
        }
        private void writeGrids(BakeOptions options, BakeFactory factory)
        {
        }
        /// <summary>
        /// Writes lines and then areas with the same status rule. Each kind adds a summary count
        /// only when it wrote at least one record.
        /// </summary>
        private void writeLinesAndAreas(BakeOptions options)
        {
            // Lines and areas share one terminator text but keep separate counts.
            int count = 0;
            int iLast = mData.Lines.Last + 1;
            for (int i = 1; i < iLast; i++)
            {
                StructLine structLine = mData.Lines[i];
                if (structLine != null && (structLine.Status == StructObj.STATUS.ACTIVE || options.BakeAll))
                {
                    count++;
                    string s = structLine.ToString();
                    if (options.Output != null)
                        options.Output.Append(s + StringTable.Get(27155));
                }
            }
            if (count > 0)
                options.Summary.Append(StringTable.Get(27243) + count.ToString());
            // The count restarts so the area total is reported separately from lines.
            count = 0;
            iLast = mData.Areas.Last + 1;
            for (int i = 1; i < iLast; i++)
            {
                StructArea structArea = mData.Areas[i];
                if (structArea != null && (structArea.Status == StructObj.STATUS.ACTIVE || options.BakeAll))
                {
                    count++;
                    string s = structArea.ToString();
                    if (options.Output != null)
                        options.Output.Append(s + StringTable.Get(27155));
                }
            }
            if (count > 0)
                options.Summary.Append(StringTable.Get(27228) + count.ToString());
        }
        private void writeLayers(BakeOptions options)
        {
        }
        private void writeCombinations(BakeOptions options)
        {
        }
        /// <summary>
        /// Writes each load case that is not excluded and has text, with that case's loads right
        /// after it. Loads of excluded cases are not written. The summary counts cases only.
        /// </summary>
        private void writeLoadCases(BakeOptions options, BakeFactory factory)
        {
            int count = 0;
            // Cases are enumerated through the collection itself, not by number, and null entries
            // are skipped.
            foreach (StructLoadCase structLoadCase in mData.LoadCases)
            {
                // Excluded cases are skipped whatever BakeAll says.
                if (structLoadCase == null || structLoadCase.Excluded)
                    continue;
                string s = structLoadCase.ToString();
                if (string.IsNullOrEmpty(s))
                    continue;
                count++;
                if (options.Output != null)
                    options.Output.Append(s + StringTable.Get(27322));
                // Loads are matched to the case by its Number, so a load whose case number matches
                // no written case is never written.
                int iLast = mData.LoadsN.Last;
                for (int i = 1; i <= iLast; i++)
                {
                    StructLoad structLoad = mData.LoadsN[i];
                    // Each case's loads follow directly after its case line. Loads are found by a
                    // full scan per case, so cost grows as cases times loads.
                    if (structLoad != null && structLoad.Case == structLoadCase.Number && options.Output != null)
                        options.Output.Append(structLoad.ToString() + StringTable.Get(27322));
                }
            }
            // Loads do not add to the count, and nothing is added when no case was written.
            if (count > 0)
                options.Summary.Append(StringTable.Get(27314) + count.ToString());
        }
        /// <summary>
        /// Gets the document ready before new data is interpreted, in one of three ways chosen by
        /// the refresh and selection options. Always returns true.
        /// </summary>
        internal bool prepareModel()
        {
            // A refresh resends the model with selection off and, if asked, selects the selection
            // layer afterwards.
            if (mStructDocOptions.RefreshRhinoModel)
            {
                // false means nodes and elements are sent without being made selectable on this
                // path.
                sendModelToRhino(false);
                if (mStructDocOptions.SelectBakedObjects)
                {
                    // The selection layer is selected only after a fresh send, and only if that
                    // layer exists.
                    if (mStructureAnalysisLayers.SelectionLayer != null)
                        StructSelection.selectLayer(this, mStructureAnalysisLayers.SelectionLayer);
                }
            }
            else if (mStructDocOptions.SelectBakedObjects)
                sendModelToRhino(true);
            else
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                // Without an active document there is nothing to select, and the method still
                // succeeds.
                if (doc != null)
                {
                    foreach (RhinoObject rhinoObject in doc.Objects.GetObjectList(new ObjectEnumeratorSettings()))
                    {
                        // Without a refresh or selection option, objects that already carry
                        // structural user data are selected.
                        if (!string.IsNullOrEmpty(rhinoObject.Attributes.GetUserString(USER_STRING_KEY)))
                            doc.Objects.Select(rhinoObject.Id);
                    }
                }
            }
            // No path reports failure, so ReadInputAndCreateStructure always goes on to the
            // options step.
            return true;
        }
        /// <summary>
        /// Redraws the whole model with the form disabled and the selection cleared, then refreshes
        /// render data and prints status. Always returns true. Unlike bakeGeometry, the form is
        /// disabled whether or not it was visible.
        /// </summary>
        internal bool refreshModel(RhinoDoc doc)
        {
            // The form's visibility is recorded before disabling it, so it is re-enabled only if
            // it was showing.
            bool visible = GGRhinoUtil.Instance.mRhinoEtoFormModeless.em_Visible;
            // bakeGeometry checks visibility again inside, finds the form disabled and visible,
            // and re-enables it at its own end.
            GGRhinoUtil.Instance.mRhinoEtoFormModeless.disableControl();
            // Selection is cleared first, so objects selected during the bake are the only ones
            // left selected.
            doc.Objects.UnselectAll();
            bakeGeometry(doc);
            if (visible)
                GGRhinoUtil.Instance.mRhinoEtoFormModeless.enableControl(true);
            // Render data is refreshed after the bake, so it reflects the objects just created.
            mData.refreshRender();
            if (!mStructDocOptions.SelectBakedObjects)
                ggBasic.printMessage(StringTable.Get(27274));
            ggBasic.printMessage(StringTable.Get(26924));
            return true;
        }

        /// <summary>
        /// Builds an IFC database from mData: building, project and grid, storeys sorted by
        /// elevation, materials, an optional analysis model with nodes, element analysis and
        /// physical elements, slabs for the 2D planes collected per storey, and, when analysis is
        /// on, load cases, loads, combinations and groups. Per-face slab failures and per-load
        /// failures are printed and skipped.
        /// </summary>
        internal ZenviNia.Ifc.DatabaseIfc exportToIfc(ZenviNia.Ifc.ModelView mvt, ConvertToIfcOptions cto)
        {
            // Material mapping dictionaries are reloaded on every export. An empty or missing path
            // yields an empty map.
            taskMaterialInherit = loadDictionary(cto.taskPath, true);
            taskMaterialSearch = loadDictionary(cto.taskSearchPath, true);
            // prvDoc is shared by every create call in this export. The slab type cache below is
            // one of the things it holds.
            StructureModel.ProviderDocument prvDoc = new StructureModel.ProviderDocument();
            ZenviNia.Ifc.ModelView mv = mvt;
            // The view is adjusted before the database is created, because the database is built
            // with the chosen view.
            if (cto.GenerateStructureAnalysis)
            {
                // When an analysis model is generated, the coordination view is changed to the
                // not-assigned view of the same schema. Other views below the IFC2x3 not-assigned
                // view move to the IFC4 not-assigned view.
                if (mv == ZenviNia.Ifc.ModelView.Ifc2x3Coordination)
                    mv = ZenviNia.Ifc.ModelView.Ifc2x3NotAssigned;
                else if (mv < ZenviNia.Ifc.ModelView.Ifc2x3NotAssigned)
                    mv = ZenviNia.Ifc.ModelView.Ifc4NotAssigned;
            }
            // Later tolerances read from dbIfc come from the defaults of the chosen view.
            ZenviNia.Ifc.DatabaseIfc dbIfc = new ZenviNia.Ifc.DatabaseIfc(mv);
            // Owner history is not generated for this export.
            dbIfc.Factory.Options.GenerateOwnerHistory = false;
            string imageFilePath = "";
            // These defaults give the building and project names when DataInfo has no title. The
            // description stays fixed.
            string buildingName = "Structure", projectName = "Structure", buildingDescr = "Structural Analysis Model";
            if (DataInfo != null && !string.IsNullOrEmpty(DataInfo.Title))
            {
                projectName = DataInfo.Title;
                buildingName = DataInfo.Title;
            }
            ZenviNia.Ifc.IfcBuilding building = new ZenviNia.Ifc.IfcBuilding(dbIfc, buildingName) { Description = buildingDescr };
            // Lengths are declared in metres, both when the project is created and again through
            // UnitsInContext.
            ZenviNia.Ifc.IfcProject project = new ZenviNia.Ifc.IfcProject(building, projectName, ZenviNia.Ifc.IfcUnitAssignment.Length.Metre);
            project.UnitsInContext.setMetre();
            // Collection loops in this method use an exclusive bound of Last + 1, so items 1 to
            // Last are covered.
            int iLast = mData.GridLines.Last + 1;
            List<ZenviNia.Ifc.IfcGridAxis> horizontal = new List<ZenviNia.Ifc.IfcGridAxis>(), vertical = new List<ZenviNia.Ifc.IfcGridAxis>();
            for (int iGrid = 1; iGrid < iLast; iGrid++)
            {
                StructGridLine gridLine = mData.GridLines[iGrid];
                if (gridLine != null)
                {
                    // A grid line that cannot make an axis returns null and is left out of both
                    // lists.
                    ZenviNia.Ifc.IfcGridAxis ifcGridAxis = gridLine.CreateGridAxis(dbIfc);
                    if (ifcGridAxis != null)
                    {
                        // Grid axes whose names contain a digit go in the first list; all other
                        // axes go in the second.
                        if (gridLine.Name.Any(char.IsDigit))
                            horizontal.Add(ifcGridAxis);
                        else
                            vertical.Add(ifcGridAxis);
                    }
                }
            }
            // The grid is created only when at least one axis exists, so a model without grid
            // lines gets no IfcGrid.
            if (horizontal.Count > 0 || vertical.Count > 0)
                new ZenviNia.Ifc.IfcGrid(building, horizontal, vertical, null, new List<int>());
            // Grid planes and stories are merged into one storey list that stays sorted by
            // elevation.
            iLast = mData.GridPlanes.Last + 1;
            List<ZenviNia.Ifc.IfcBuildingStorey> storeys = new List<ZenviNia.Ifc.IfcBuildingStorey>();
            for (int iGrid = 1; iGrid < iLast; iGrid++)
            {
                StructGridPlane gridPlane = mData.GridPlanes[iGrid];
                // Grid planes without planes do not produce storeys.
                if (gridPlane == null || !gridPlane.mHasPlanes)
                    continue;
                // j ends at the first storey above the new elevation, or at Count when none is
                // above, which appends.
                int j = 0;
                for (; j < storeys.Count; j++)
                {
                    // Storeys are kept sorted by elevation with an insertion scan. The comparison
                    // is strict, so a storey with the same elevation goes after the existing ones.
                    // For example, inserting 3 into [0, 3, 6] gives [0, 3, 3(new), 6].
                    if (storeys[j].Elevation > gridPlane.Elevation)
                        break;
                }
                storeys.Insert(j, new ZenviNia.Ifc.IfcBuildingStorey(building, gridPlane.Name, gridPlane.Elevation));
            }
            // Stories with no plane flag are all used, since only null slots are skipped.
            iLast = mData.Stories.Last + 1;
            for (int iGrid = 1; iGrid < iLast; iGrid++)
            {
                BuildingStory story = mData.Stories[iGrid];
                if (story == null)
                    continue;
                int j = 0;
                for (; j < storeys.Count; j++)
                {
                    if (storeys[j].Elevation > story.mElevation)
                        break;
                }
                // Building stories join the same sorted list, so grid plane storeys and story
                // storeys are interleaved by elevation.
                storeys.Insert(j, new ZenviNia.Ifc.IfcBuildingStorey(building, story.Name, story.mElevation));
            }

            // Each material is created up front. Slabs call createIfc again later for their own
            // material, with the same prvDoc.
            for (int iM = 1, icM = mData.Materials.Last + 1; iM < icM; iM++)
            {
                StructMaterial material = mData.Materials[iM];
                if (material != null)
                    material.createIfc(dbIfc, prvDoc);
            }
            ZenviNia.Ifc.IfcStructuralAnalysisModel ifcSAM = null;
            // Without analysis, ifcSAM stays null, and that null is passed to each element's
            // createIfcAnalysis below.
            if (cto.GenerateStructureAnalysis)
            {
                ifcSAM = new ZenviNia.Ifc.IfcStructuralAnalysisModel(building, "", ZenviNia.Ifc.IfcAnalysisModelTypeEnum.LOADING_3D);
                // Every non-null node becomes an analysis node, and each call gets its own fresh
                // list.
                iLast = mData.Nodes.Last + 1;
                for (int iN = 1; iN < iLast; iN++)
                {
                    StructNode structNode = mData.Nodes[iN];
                    if (structNode != null)
                        structNode.createIfc(ifcSAM, cto, new List<int>());
                }
            }
            // The slab loop further down reads the Planes of these levels after the element pass,
            // which receives this same list.
            List<ZenviNia.Ifc.IfcStructuralSurfaceMember.Storey> ifcLevels = storeys.ConvertAll(x => new ZenviNia.Ifc.IfcStructuralSurfaceMember.Storey(x));
            // When there are no storeys, one storey at elevation 0 is created so that slabs still
            // have a level.
            if (storeys.Count == 0)
                ifcLevels.Add(new ZenviNia.Ifc.IfcStructuralSurfaceMember.Storey(new ZenviNia.Ifc.IfcBuildingStorey(building, StringTable.Get(27102), 0)));
            iLast = mData.Elements.Last + 1;
            List<StructElem> elementsIFC = new List<StructElem>();
            // Analysis runs for every element first. The physical pass follows as a separate loop,
            // so it starts only after all analysis items exist.
            for (int iElem = 1; iElem < iLast; iElem++)
            {
                StructElem elem = mData.Elements[iElem];
                if (elem != null)
                {
                    // The element's area data is cleared before the IFC analysis is created.
                    elem.AreaVoids = null;
                    elem.Areas = null;
                    // ifcSAM may be null here when no analysis model is generated.
                    elem.createIfcAnalysis(ifcSAM, cto, prvDoc);
                    // Elements that serve the floor above are analysed but do not become physical
                    // elements.
                    if (!elem.mPlanelServesFloorAbove)
                        elementsIFC.Add(elem);
                }
            }

            // Only elements kept in the list above become physical IFC elements. Each receives the
            // storey levels for placement.
            for (int i = 0; i < elementsIFC.Count; i++)
                elementsIFC[i].createIfc(building, cto, prvDoc, ifcLevels);

            // Each level's planes become slabs contained in that level, or in the building when
            // exactly one storey exists.
            foreach (ZenviNia.Ifc.IfcStructuralSurfaceMember.Storey level in ifcLevels)
            {
                ZenviNia.Ifc.IfcSpatialElement container = level.IfcStorey;
                // With exactly one storey, slabs are placed in the building rather than in the
                // storey.
                if (storeys.Count == 1)
                    container = building;
                // With no storeys, Count is 0, so slabs go into the default storey added above
                // rather than into the building.
                foreach (KeyValuePair<int, ZenviNia.Ifc.IfcConnectedFaceSet> planeItem in level.Planes)
                {
                    // The plane's key is a 2D property number, and that property's mMatIndex gives
                    // the material directly.
                    Struct2DProp prop = mData.Props2D[planeItem.Key];
                    // Planes whose 2D property or material is missing produce no slab.
                    StructMaterial material = prop == null ? null : mData.Materials[prop.mMatIndex];
                    if (material != null)
                    {
                        // The material is created for this slab through the same prvDoc used for
                        // the material loop above.
                        ZenviNia.Ifc.IfcMaterial ifcMaterial = material.createIfc(dbIfc, prvDoc);
                        ZenviNia.Ifc.IfcSlabType ifcSlabType = null;
                        // Slab types are cached by property ID, so every plane using one property
                        // shares one type.
                        if (!prvDoc.mIfcSlabTypePropertyStore.TryGetValue(prop.ID, out ifcSlabType))
                        {
                            if (ifcSlabType == null)
                            {
                                ifcSlabType = new ZenviNia.Ifc.IfcSlabType(prop.Name, new ZenviNia.Ifc.IfcMaterialLayerSet(new ZenviNia.Ifc.IfcMaterialLayer(ifcMaterial, prop.mThickness, ""), prop.Name), ZenviNia.Ifc.IfcSlabTypeEnum.FLOOR);
                                prvDoc.mIfcSlabTypePropertyStore[prop.ID] = ifcSlabType;
                            }
                        }
                        // The layer set's total thickness sets how far the slab extrudes.
                        ZenviNia.Ifc.IfcMaterialLayerSet ifcMaterialLayerSet = ifcSlabType.getMaterialLayerSet();
                        // The octree is limited to this plane's bounding box and is used to merge
                        // coincident vertices while the geometry is optimised.
                        ZenviNia.Geometry.NodeOctree octree = new ZenviNia.Geometry.NodeOctree(mData.Tolerance, planeItem.Value.GetBoundingBox(false));
                        // The geometry is optimised once per plane, before its faces are turned
                        // into breps.
                        planeItem.Value.optimizeGeometry(new ZenviNia.Ifc.IfcRepresentationItem.GeometryOptimizeOptions(mData.Tolerance, dbIfc.Tolerance, dbIfc.ToleranceAngleRadians), octree);
                        // Each face becomes its own slab, so a plane with several faces yields
                        // several slabs sharing one slab type.
                        foreach (ZenviNia.Ifc.IfcFace geometry in planeItem.Value.CfsFaces)
                        {
                            // Precise generation is requested for each face. A face that gives no
                            // brep is skipped without a message.
                            Rhino.Geometry.Brep brep = geometry.GetBrep(new ZenviNia.Ifc.IfcRepresentationItem.GeometryGenerateOptions(mData.Tolerance, dbIfc.Tolerance, dbIfc.ToleranceAngleRadians) { Precise = true });
                            if (brep != null)
                            {
                                try
                                {
                                    // The curve options are built from the database, so curves
                                    // follow the database's settings.
                                    ZenviNia.Ifc.IfcRepresentationItem.ConvertCurveOptions cco = new ZenviNia.Ifc.IfcRepresentationItem.ConvertCurveOptions(dbIfc);
                                    // The slab is extruded by the negated total layer thickness,
                                    // so it hangs below its face. A face that fails is reported,
                                    // and the remaining faces are still written.
                                    new ZenviNia.Ifc.IfcSlabStandardCase(container, ifcSlabType, brep, -ifcMaterialLayerSet.TotalThickness, true, null, cco, new List<int>());
                                }
                                catch (Exception e) { ggBasic.printMessage(e.Message); }
                            }
                        }
                    }
                }
            }

            // Loads, combinations and groups need ifcSAM, so they are exported only when the
            // analysis model exists.
            if (cto.GenerateStructureAnalysis)
            {
                // Load cases are created before the loads so that each load finds its case's load
                // group.
                iLast = mData.LoadCases.Last + 1;
                for (int lc = 1; lc < iLast; lc++)
                {
                    StructLoadCase structLoadCase = mData.LoadCases[lc];
                    if (structLoadCase != null)
                        structLoadCase.createIfc(ifcSAM);
                }
                iLast = mData.LoadsN.Last + 1;
                // Loads are exported in number order, each into its own case's load group.
                for (int i = 1; i < iLast; ++i)
                {
                    StructLoad load = mData.LoadsN[i];
                    if (load != null)
                    {
                        try
                        {
                            // Loads whose case is missing or has no IFC load group are skipped.
                            // A load that fails is reported, and the other loads are still exported.
                            StructLoadCase lc = mData.LoadCases[load.Case];
                            if (lc != null && lc.ifcLoadGroup != null)
                                load.CreateIfc(ifcSAM, lc.ifcLoadGroup);
                        }
                        catch (Exception e)
                        {
                            ggBasic.printMessage("Load " + load.Number + " was not exported: " + e.Message);
                        }
                    }
                }
                // Combinations are exported after cases, so the cases they refer to already exist.
                iLast = mData.LoadCombinations.Last + 1;
                for (int lc = 1; lc < iLast; lc++)
                {
                    StructLoadCaseCombination combination = mData.LoadCombinations[lc];
                    if (combination != null)
                        combination.createIfc(ifcSAM, new List<int>());
                }
                // Groups are exported last, after the items they may refer to.
                iLast = mData.Groups.Last + 1;
                for (int lc = 1; lc < iLast; lc++)
                {
                    StructList group = mData.Groups[lc];
                    if (group != null)
                        group.createIfc(ifcSAM);
                }
            }
            if (imageFilePath != "")
                Clipboard.SetText(imageFilePath);

            return dbIfc;
        }
        /// <summary>
        /// Builds a DSTV database: one material per model material, named as in the model; one
        /// three-dimensional substructure; a vertex, node and boundary condition for each
        /// structural node, numbered as in the model; cross sections keyed by section ID; then one
        /// element per structural element whose section converted.
        /// </summary>
        internal ZenviNia.DSTV.DatabaseDSTV exportToSTEEL()
        {
            ZenviNia.DSTV.DatabaseDSTV dbDSTV = new ZenviNia.DSTV.DatabaseDSTV();
            // Materials are written first so elements can find them by name below.
            int iLast = mData.Materials.Last + 1;
            for (int iM = 1; iM < iLast; iM++)
            {
                StructMaterial material = mData.Materials[iM];
                if (material != null)
                {
                    ZenviNia.DSTV.Material steelMaterial = new ZenviNia.DSTV.Material(dbDSTV, material.Name);
                    steelMaterial.E = material.E;
                    steelMaterial.G = material.G;
                    steelMaterial.RHO = material.mMaterialDensity;
                    steelMaterial.ALPHA_T = material.mAlpha;
                }
            }
            // These three vertices define the axes of the single three-dimensional substructure.
            ZenviNia.DSTV.Vertex v1 = new ZenviNia.DSTV.Vertex(dbDSTV, 0, 0, 0); ZenviNia.DSTV.Vertex v2 = new ZenviNia.DSTV.Vertex(dbDSTV, 1, 0, 0); ZenviNia.DSTV.Vertex v3 = new ZenviNia.DSTV.Vertex(dbDSTV, 0, 0, 1);
            // Every node is attached to this one substructure, so the export has a single
            // substructure.
            ZenviNia.DSTV.SubStructure sub = new ZenviNia.DSTV.SubStructure(dbDSTV, 1, ZenviNia.DSTV.SubStructureTypeEnum.THREE_DIM, StringTable.Get(27698), v1, v2, v3);
            iLast = mData.Nodes.Last + 1;
            for (int iN = 1; iN < iLast; iN++)
            {
                StructNode structNode = mData.Nodes[iN];
                if (structNode != null)
                {
                    // Vertex and node take the model node number, which is what elements match on
                    // through NR below.
                    ZenviNia.DSTV.Vertex v0 = new ZenviNia.DSTV.Vertex(dbDSTV, structNode.Number, structNode.Point.X, structNode.Point.Y, structNode.Point.Z);
                    ZenviNia.DSTV.Node node = new ZenviNia.DSTV.Node(dbDSTV, structNode.Number, sub, v0);
                    // The boundary condition is built from the structural node's own data and
                    // attached to the DSTV node just made.
                    ZenviNia.DSTV.Boundary_Condition.create(dbDSTV, structNode, node);
                }
            }
            // Sections are keyed by ID, and elements look them up by their Prop value, so an
            // element is exported only when its Prop equals the ID of a converted section.
            Dictionary<int, ZenviNia.DSTV.Cross_Section> crossSections = new Dictionary<int, ZenviNia.DSTV.Cross_Section>();
            for (int i = 1, icS = mData.Props.Last + 1; i < icS; i++)
            {
                StructPropSec section = mData.Props[i];
                if (section != null)
                {
                    ZenviNia.DSTV.Cross_Section crossSection = ZenviNia.DSTV.Cross_Section.createCS(dbDSTV, section);
                    if (crossSection != null)
                        crossSections[section.ID] = crossSection;
                }
            }
            // Elements are processed in number order after all nodes and sections exist.
            iLast = mData.Elements.Last + 1;
            for (int iElem = 1; iElem < iLast; iElem++)
            {
                StructElem elem = mData.Elements[iElem];
                if (elem == null)
                    continue;
                // Each lookup below scans the whole database, so cost grows with the number of
                // elements times the number of objects.
                int[] nodes = elem.NodeIndices;
                // Only the first two node indices are used. A node number that matches no node
                // gives a null entry.
                List<ZenviNia.DSTV.Node> elemNodes = new List<ZenviNia.DSTV.Node>() { dbDSTV.OfType<ZenviNia.DSTV.Node>().FirstOrDefault(n => n.NR == nodes[0]), dbDSTV.OfType<ZenviNia.DSTV.Node>().FirstOrDefault(n => n.NR == nodes[1]) };
                // The material is looked up at index MaterialIndex + 1 and matched to the steel
                // material by name.
                ZenviNia.DSTV.Material steelMaterial = dbDSTV.OfType<ZenviNia.DSTV.Material>().FirstOrDefault(m => m.BEZ == mData.Materials[elem.MaterialIndex + 1].Name);
                // Elements whose section could not be converted are left out of the export.
                if (crossSections.TryGetValue(elem.Prop, out ZenviNia.DSTV.Cross_Section crossSection))
                {
                    new ZenviNia.DSTV.Element(dbDSTV, elem.Number, elem.getBeta(), elemNodes, crossSection, crossSection, steelMaterial);
                }
            }
            return dbDSTV;
        }

        /// <summary>
        /// Turns each curve into a two-node element, merging nearby end points into shared nodes.
        /// Element numbers start at 1 on every call and advance only for curves that become
        /// elements, so skipped curves use no number. Always returns true.
        /// </summary>
        internal bool createElementsFromCurves(List<Curve> curves, bool skipConnected, double minLength)
        {
            // A negative minimum length means the merge tolerance is 2.1 times the document
            // tolerance, or 0.001 with no document. Every curve then passes the length check.
            double tol = minLength;
            if (tol < 0)
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                if (doc != null)
                    tol = doc.ModelAbsoluteTolerance * 2.1;
                else
                    tol = 0.001;
            }
            // With a positive minLength, for example 0.5, a curve of length 0.3 is skipped and
            // ends within 0.5 of each other merge into one node.
            int count = curves.Count;
            int nodeIndex = 1;
            int elementIndex = 1;
            // Curves are handled in list order, so earlier curves decide which nodes later curves
            // reuse.
            for (int i = 0; i < count; i++)
            {
                Curve curve = curves[i];
                // Ends are snapped only for curves that pass this length check.
                if (curve.GetLength() < minLength)
                    continue;
                bool existing;
                Point3d point = curve.PointAtStart;
                // Curve ends within tolerance reuse an existing node, so touching curves share
                // nodes.
                StructNode startNode = mData.findOrAddNode(point, ref nodeIndex, tol, out existing);
                point = curve.PointAtEnd;
                StructNode endNode = mData.findOrAddNode(point, ref nodeIndex, tol, out existing);
                // With skipConnected set, a second element between the same pair of nodes is not
                // created.
                if (skipConnected && startNode.connectedElement(endNode.Number) != null)
                    continue;
                // The curve itself becomes the element's axis. It is stored by reference, not
                // copied here.
                StructElem structElem = StructElem.create(elementIndex++);
                structElem.NodeIndices = new int[] { startNode.Number, endNode.Number };
                structElem.mAxisCurve = curve;
                mData.addElement(structElem);
            }
            return true;
        }

        /// <summary>
        /// Shows a message box only when the licence is not valid and does nothing otherwise.
        /// </summary>
        internal void checkTaskRunning()
        {
            if (LicenseManager.licenseStatus() != LicenseManager.Status.Valid)
                MessageBox.Show(StringTable.Get(27652) + AppInfo.ProductName + StringTable.Get(25309), StringTable.Get(24893), MessageBoxButtons.OK);
        }

        /// <summary>
        /// Turns text records into model data, dispatching on the first field of each line. Some
        /// records read following lines themselves and advance i, and references by number are
        /// applied after the loop. Always returns true. Malformed numbers make int.Parse or
        /// double.Parse throw out of the method, except inside dimensioned section blocks, where
        /// they are caught.
        /// </summary>
        internal bool InterpretedInput(List<string> lines, StructObj.STATUS status, bool interactive, ref List<string> warnings)
        {
            // Coordinate swapping is on until a record matched at the bottom of the loop turns it
            // off. Records read before that record use the swapped axes. The deferred supports are
            // read after the loop, so they use the final value.
            bool swapYZ = true;
            // Offsets, member types and supports refer to elements and nodes by number. They are
            // gathered here and applied after the loop, so every node and element already exists
            // whatever order the lines come in.
            List<List<string>> offsets = new List<List<string>>();
            List<List<string>> memberTypes = new List<List<string>>();
            List<List<string>> supports = new List<List<string>>();
            // Load numbers run across all load cases in one sequence, starting at 1 in the order
            // the loads are read.
            int loadNumber = 1;
            // tol is used only for the trapezoid-to-uniform test on beam loads.
            double tol = 0.001;
            // Records that read further lines advance i themselves, and the loop's own increment
            // then moves past the last line they used.
            for (int i = 0; i < lines.Count; i++)
            {
                // Lines with fewer than two fields carry no usable record and are skipped.
                List<string> fields = StructObj.getFields(lines[i]);
                if (fields == null || fields.Count < 2)
                    continue;
                // Keywords are compared ignoring case. A node record carries its number in field
                // 1, coordinates in fields 2 to 4 and an optional restraint in field 5.
                if (string.Compare(fields[0], StringTable.Get(24854), true) == 0)
                {
                    // With swapYZ set, the file's third coordinate becomes Z and its fourth
                    // becomes negated Y. For example, fields 1, 2, 3 give the point (1, -3, 2).
                    // With swapYZ clear, the fields are taken in order.
                    StructNode structNode = new StructNode(int.Parse(fields[1], ggBasic.niDOT), new Point3d(double.Parse(fields[2], ggBasic.niDOT), double.Parse(fields[swapYZ ? 4 : 3], ggBasic.niDOT) * (swapYZ ? -1 : 1), double.Parse(fields[swapYZ ? 3 : 4], ggBasic.niDOT)));
                    // The node is stored before its restraint is set, and the restraint is set on
                    // the same object.
                    mData.addNode(structNode);
                    if (fields.Count > 5 && !string.IsNullOrEmpty(fields[5]))
                    {
                        // For example, with swapYZ set, the restraint text 110000 fixes X and Z
                        // and leaves Y free, because the second character goes to Z and the third
                        // to Y. Rotations follow the same swap with the fifth and sixth
                        // characters.
                        string restraint = fields[5];
                        // A restraint string needs at least six characters, and each '1' fixes one
                        // freedom. When swapping, characters 1 and 2 trade places, and so do
                        // characters 4 and 5, to match the swapped coordinate axes.
                        if (string.Compare(StringTable.Get(24838), restraint, true) != 0)
                            structNode.Restraint = new StructNodeRestraint(restraint[0] == '1', restraint[swapYZ ? 2 : 1] == '1', restraint[swapYZ ? 1 : 2] == '1', restraint[3] == '1', restraint[swapYZ ? 5 : 4] == '1', restraint[swapYZ ? 4 : 5] == '1');
                    }
                }
                else if (string.Compare(fields[0], StringTable.Get(24899), true) == 0)
                {
                    // The constructor receives fields 1, 5, 2 and 3, in that order. Field 6 is the
                    // material index and field 4 is the orientation.
                    StructElem structElem = new StructElem(int.Parse(fields[1]), int.Parse(fields[5]), int.Parse(fields[2]), int.Parse(fields[3])) { MaterialIndex = int.Parse(fields[6]) };
                    // The orientation text is read before the element is stored, and the vector or
                    // node is set on the element object itself.
                    string orientation = fields[4];
                    int orientNode = 0;
                    // A numeric orientation names an orientation node. Otherwise the keyword picks
                    // a global axis vector, and the Y and Z choices are remapped when swapping.
                    if (int.TryParse(orientation, out orientNode))
                        structElem.OrientNode = orientNode;
                    else if (string.Compare(orientation, StringTable.Get(25022), true) == 0)
                        structElem.OrientVector = Vector3d.XAxis;
                    else if (string.Compare(orientation, StringTable.Get(25020), true) == 0)
                        structElem.OrientVector = swapYZ ? Vector3d.ZAxis : Vector3d.YAxis;
                    else if (string.Compare(orientation, StringTable.Get(25006), true) == 0)
                        structElem.OrientVector = swapYZ ? -Vector3d.YAxis : Vector3d.ZAxis;
                    else if (string.Compare(orientation, StringTable.Get(25076), true) == 0)
                        structElem.OrientVector = -Vector3d.XAxis;
                    else if (string.Compare(orientation, StringTable.Get(25915), true) == 0)
                        structElem.OrientVector = swapYZ ? -Vector3d.ZAxis : -Vector3d.YAxis;
                    else if (string.Compare(orientation, StringTable.Get(25907), true) == 0)
                        structElem.OrientVector = swapYZ ? Vector3d.YAxis : -Vector3d.ZAxis;
                    // Text matching neither a number nor any keyword leaves both orientation
                    // settings unchanged.
                    mData.addElement(structElem);
                }
                else if (string.Compare(fields[0], StringTable.Get(25859), true) == 0)
                    offsets.Add(fields);
                else if (string.Compare(fields[0], StringTable.Get(32139), true) == 0)
                    memberTypes.Add(fields);
                else if (string.Compare(fields[0], StringTable.Get(29076), true) == 0)
                    supports.Add(fields);
                else if (string.Compare(fields[0], StringTable.Get(29071), true) == 0)
                {
                    // The group name is every field after the keyword, joined back together, so
                    // names containing separators survive.
                    string groupName = string.Join(StringTable.Get(29179), fields.ToList().Skip(1));
                    // The group record takes its list from the very next line, and that line is
                    // consumed here.
                    fields = StructObj.getFields(lines[++i]);
                    // The next line must start with the list keyword. Otherwise no group is added,
                    // although that line is still consumed. Group numbers are Count + 1, so they
                    // follow reading order.
                    if (string.Compare(fields[0], StringTable.Get(29180), true) == 0)
                        mData.Groups.Add(new StructList(mData.Groups.Count + 1, groupName, StructListType.MEMBER, fields[1].Replace(StringTable.Get(29163), StringTable.Get(29161)).Replace(StringTable.Get(29137), StringTable.Get(29179))));
                }
                else if (string.Compare(fields[0], StringTable.Get(28926), true) == 0)
                {
                    // Field 1 is the case number, shared by a plain load case and a combination
                    // alike.
                    int caseNumber = int.Parse(fields[1]);
                    // The name is every field from field 2 on, joined back together, in the same
                    // way as group names.
                    string caseName = string.Join(StringTable.Get(29179), fields.ToList().Skip(2));
                    // The line after a load case header decides what kind of case it is. A
                    // combination line starts a factor list; anything else starts plain loads.
                    fields = StructObj.getFields(lines.ElementAtOrDefault(++i));
                    // When the header is the last line, or is followed by a line with no fields,
                    // no case or combination is created.
                    if (fields == null || fields.Count == 0)
                        continue;
                    // The combination keyword is compared on the line that follows the header, not
                    // on the header itself.
                    if (string.Compare(StringTable.Get(28909), fields[0], true) == 0)
                    {
                        List<double> factors = new List<double>();
                        List<int> cases = new List<int>();
                        // Combination entries continue until a line yields no fields. The blank
                        // line ends the block.
                        while (fields != null && fields.Count > 0)
                        {
                            // Each combination line gives the case number in field 1 and its
                            // factor in field 2.
                            factors.Add(double.Parse(fields[2], ggBasic.niDOT));
                            cases.Add(int.Parse(fields[1]));
                            fields = StructObj.getFields(lines.ElementAtOrDefault(++i));
                        }
                        // The combination keeps the header's number and name and pairs each case
                        // with its factor, in reading order.
                        mData.LoadCombinations.Add(new StructLoadCaseCombination(caseNumber, caseName, cases, factors));
                    }
                    else
                    {
                        // Plain load cases are created with an undefined type.
                        StructLoadCase structLoadCase = new StructLoadCase(caseNumber, caseName, StructLoadCase.TYPE.UNDEF, false);
                        mData.LoadCases.Add(structLoadCase);
                        // Load lines whose first field matches none of the load keywords are
                        // consumed without effect.
                        while (fields != null && fields.Count > 0)
                        {
                            if (string.Compare(fields[0], StringTable.Get(28883), true) == 0)
                            {
                                // Gravity components are divided by 9.81, so an input of 9.81
                                // becomes 1.0 in that direction.
                                StructLoadGravity gravity = new StructLoadGravity(StringTable.Get(28876), caseNumber, new Vector3d(double.Parse(fields[1], ggBasic.niDOT) / 9.81, double.Parse(fields[swapYZ ? 3 : 2], ggBasic.niDOT) * (swapYZ ? -1 : 1) / 9.81, double.Parse(fields[swapYZ ? 2 : 3], ggBasic.niDOT) / 9.81)) { Number = loadNumber++ };
                                // For example, with swapYZ set, fields 0, -9.81 and 0 give the
                                // vector (0, 0, -1).
                                mData.LoadsN.Add(gravity);
                            }
                            else if (string.Compare(fields[0], StringTable.Get(30490), true) == 0)
                            {
                                // Field 1 is the beam number. Each beam load records it as text.
                                int beam = int.Parse(fields[1]);
                                // A temperature line reads three components from fields 3, 4 and
                                // 5.
                                if (string.Compare(fields[2], StringTable.Get(30474), true) == 0)
                                {
                                    double temperature = double.Parse(fields[3], ggBasic.niDOT);
                                    // Temperature components with magnitude 0.001 or less produce
                                    // no load. Each of the three components becomes its own load
                                    // with its own number.
                                    if (Math.Abs(temperature) > 0.001)
                                        mData.LoadsN.Add(new StructLoadBeamTemp(beam.ToString(), caseNumber, StructLoadBeamTemp.TYPE.CONS, temperature) { Number = loadNumber++ });
                                    // The second and third components become DY and DZ loads. They
                                    // are not swapped by swapYZ.
                                    temperature = double.Parse(fields[4], ggBasic.niDOT);
                                    if (Math.Abs(temperature) > 0.001)
                                        mData.LoadsN.Add(new StructLoadBeamTemp(beam.ToString(), caseNumber, StructLoadBeamTemp.TYPE.DY, temperature) { Number = loadNumber++ });
                                    temperature = double.Parse(fields[5], ggBasic.niDOT);
                                    if (Math.Abs(temperature) > 0.001)
                                        mData.LoadsN.Add(new StructLoadBeamTemp(beam.ToString(), caseNumber, StructLoadBeamTemp.TYPE.DZ, temperature) { Number = loadNumber++ });
                                }
                                else
                                {
                                    // The marker text is removed first. If the remainder starts
                                    // with the second marker, only its second character is kept,
                                    // repeated twice.
                                    string directionText = fields[3].Replace(StringTable.Get(30641), "");
                                    if (directionText.StartsWith(StringTable.Get(30647)))
                                        directionText = new string(directionText[1], 2);
                                    // The cleaned text is parsed as a DIRECTION member name.
                                    // Enum.TryParse in this form is case-sensitive.
                                    DIRECTION direction = DIRECTION.Z;
                                    Enum.TryParse<DIRECTION>(directionText, out direction);
                                    // Only the exact local marker gives a local axis; any other
                                    // text in field 4 means global.
                                    AxisReference axis = fields[4] != StringTable.Get(30624) ? AxisReference.Global : AxisReference.Local;
                                    // A uniform load reads its value from field 5. The other beam
                                    // load kinds read theirs from field 6.
                                    if (string.Compare(fields[2], StringTable.Get(30645), true) == 0)
                                    {
                                        double load = double.Parse(fields[5], ggBasic.niDOT);
                                        mData.LoadsN.Add(new StructLoadBeamUDL(beam.ToString(), caseNumber, axis, false, direction, load) { Number = loadNumber++ });
                                    }
                                    else
                                    {
                                        // Point and trapezoidal loads both take their first load
                                        // value from field 6.
                                        double load = double.Parse(fields[6], ggBasic.niDOT);
                                        // For a point load, field 5 decides whether the position
                                        // in field 7 is negated.
                                        if (string.Compare(fields[2], StringTable.Get(30049), true) == 0)
                                            mData.LoadsN.Add(new StructLoadBeamPoint(beam.ToString(), caseNumber, axis, false, direction, (fields[5] == StringTable.Get(30029) ? -1 : 1) * double.Parse(fields[7], ggBasic.niDOT), load) { Number = loadNumber++ });
                                        else if (string.Compare(fields[2], StringTable.Get(30141), true) == 0)
                                        {
                                            double loadEnd = double.Parse(fields[8], ggBasic.niDOT);
                                            double start = double.Parse(fields[7], ggBasic.niDOT);
                                            // The trapezoid fields are start position 7, start
                                            // value 6, end value 8 and end position 9.
                                            double end = double.Parse(fields[9], ggBasic.niDOT);
                                            // For trapezoidal loads, field 5 also negates the
                                            // start and end positions.
                                            double factor = fields[5] == StringTable.Get(30029) ? -1 : 1;
                                            // A trapezoid with equal end values spanning the full
                                            // length from 0 to 1 is stored as a uniform load
                                            // instead. For example, loads 5 and 5 from 0 to 1 give
                                            // a single uniform load of 5.
                                            if (Math.Abs(loadEnd - load) < tol && fields[5] == StringTable.Get(30029) && Math.Abs(start) < tol && Math.Abs(end - 1) < tol)
                                                mData.LoadsN.Add(new StructLoadBeamUDL(beam.ToString(), caseNumber, axis, false, direction, load) { Number = loadNumber++ });
                                            else
                                                mData.LoadsN.Add(new StructLoadBeamTrapezoidal(beam.ToString(), caseNumber, axis, false, direction, factor * start, load, factor * end, loadEnd) { Number = loadNumber++ });
                                        }
                                    }
                                }
                            }
                            else if (string.Compare(fields[0], StringTable.Get(30088), true) == 0)
                            {
                                // Node forces and moments use the same Y/Z swap as node
                                // coordinates, with the same negation.
                                Vector3d force = new Vector3d(double.Parse(fields[2], ggBasic.niDOT), double.Parse(fields[swapYZ ? 4 : 3], ggBasic.niDOT) * (swapYZ ? -1 : 1), double.Parse(fields[swapYZ ? 3 : 4], ggBasic.niDOT));
                                // Moments read fields 5 to 7, with the same swap and negation as
                                // the forces in fields 2 to 4.
                                Vector3d moment = new Vector3d(double.Parse(fields[5], ggBasic.niDOT), double.Parse(fields[swapYZ ? 7 : 6], ggBasic.niDOT) * (swapYZ ? -1 : 1), double.Parse(fields[swapYZ ? 6 : 7], ggBasic.niDOT));
                                // Field 1 is the node number. Each node load takes the next number
                                // in the shared load sequence.
                                mData.LoadsN.Add(new StructLoadNode(int.Parse(fields[1]), caseNumber, 0, force, moment) { Number = loadNumber++ });
                            }
                            // Load lines are read until one yields no fields, which ends the load
                            // case.
                            fields = StructObj.getFields(lines.ElementAtOrDefault(++i));
                        }
                    }
                }
                else if (string.Compare(fields[0], StringTable.Get(30205), true) == 0)
                {
                    // A section record without a fifth field has an empty name. For some shapes a
                    // name is then built from the dimensions.
                    string sectionName = fields.Count < 5 ? "" : fields[4];
                    // The section number comes from field 1. The section is added whether or not
                    // its properties are parsed.
                    StructPropSec section = new StructPropSec(int.Parse(fields[1]), sectionName);
                    // Field 2 picks how properties are read: from a dimensions line or from a
                    // catalogue name.
                    if (string.Compare(fields[2], StringTable.Get(19154), true) == 0)
                    {
                        // Dimensioned sections read their sizes from the next line. This is
                        // skipped when there is no next line.
                        if (i + 1 < lines.Count)
                        {
                            // The dimensions line is consumed even when the shape keyword in field
                            // 3 matches no known shape.
                            List<string> dims = StructObj.getFields(lines[++i]);
                            // The separator comes from the same string table entry as the X-axis
                            // orientation keyword.
                            string separator = StringTable.Get(25022);
                            if (string.Compare(fields[3], StringTable.Get(19139), true) == 0)
                            {
                                try
                                {
                                    double depth = double.Parse(dims[0], ggBasic.niDOT);
                                    double width = double.Parse(dims[2], ggBasic.niDOT);
                                    double webThickness = double.Parse(dims[1], ggBasic.niDOT);
                                    double flangeThickness = double.Parse(dims[3], ggBasic.niDOT);
                                    section.Properties = new StructRHSProperties(sectionName, depth, width, webThickness, flangeThickness);
                                    // Generated names give dimensions times 1000. For example,
                                    // depth 0.3 and width 0.15 appear as 300 and 150.
                                    if (string.IsNullOrEmpty(sectionName))
                                        section.Name = section.Properties.Title = string.Concat(StringTable.Get(19139), (depth * 1000).ToString(), separator, (width * 1000).ToString(), separator, (webThickness * 1000).ToString(), separator, (flangeThickness * 1000).ToString());
                                    // A parse failure in this block leaves Properties and
                                    // IsDefault as they were. The catch below discards the error.
                                    section.IsDefault = false;
                                }
                                catch (Exception) { }
                            }
                            else if (string.Compare(fields[3], StringTable.Get(20372), true) == 0)
                            {
                                try
                                {
                                    double depth = double.Parse(dims[0], ggBasic.niDOT);
                                    double width = double.Parse(dims[2], ggBasic.niDOT);
                                    double webThickness = double.Parse(dims[1], ggBasic.niDOT);
                                    double flangeThickness = double.Parse(dims[3], ggBasic.niDOT);
                                    section.Properties = new StructIProperties(sectionName, depth, width, webThickness, flangeThickness, 0);
                                    if (string.IsNullOrEmpty(sectionName))
                                        section.Name = section.Properties.Title = string.Concat(StringTable.Get(20372), (depth * 1000).ToString(), separator, (width * 1000).ToString(), separator, (webThickness * 1000).ToString(), separator, (flangeThickness * 1000).ToString());
                                    section.IsDefault = false;
                                }
                                catch (Exception) { }
                            }
                            else if (string.Compare(fields[3], StringTable.Get(20421), true) == 0)
                            {
                                try
                                {
                                    // The generated name uses a different string table entry as
                                    // its prefix from the one matched in field 3.
                                    double diameter = double.Parse(dims[0], ggBasic.niDOT);
                                    double inner = double.Parse(dims[2], ggBasic.niDOT);
                                    // The second size passed here is the diameter less the dims[2]
                                    // value. For example, 0.2 and 0.01 give 0.19.
                                    section.Properties = new StructCHSProperties(sectionName, diameter, diameter - inner);
                                    if (string.IsNullOrEmpty(sectionName))
                                        section.Name = section.Properties.Title = string.Concat(StringTable.Get(20051), (diameter * 1000).ToString(), separator, ((diameter - inner) * 1000).ToString());
                                    section.IsDefault = false;
                                }
                                catch (Exception) { }
                            }
                            else if (string.Compare(fields[3], StringTable.Get(20155), true) == 0)
                            {
                                try
                                {
                                    double diameter = double.Parse(dims[0], ggBasic.niDOT);
                                    // A circular section reads only the first dimension.
                                    section.Properties = new StructCircProperties(sectionName, diameter);
                                    if (string.IsNullOrEmpty(sectionName))
                                        section.Name = section.Properties.Title = string.Concat(StringTable.Get(20148), (diameter * 1000).ToString());
                                    section.IsDefault = false;
                                }
                                catch (Exception) { }
                            }
                            else if (string.Compare(fields[3], StringTable.Get(20141), true) == 0)
                            {
                                try
                                {
                                    double depth = double.Parse(dims[0], ggBasic.niDOT);
                                    double width = double.Parse(dims[2], ggBasic.niDOT);
                                    // A rectangle reads depth from the first dimension and width
                                    // from the third. The second is not read.
                                    section.Properties = new StructRectProperties(sectionName, depth, width);
                                    if (string.IsNullOrEmpty(sectionName))
                                        section.Name = section.Properties.Title = string.Concat(StringTable.Get(20134), (depth * 1000).ToString(), separator, (width * 1000).ToString());
                                    section.IsDefault = false;
                                }
                                catch (Exception) { }
                            }
                            else if (string.Compare(fields[3], StringTable.Get(20117), true) == 0)
                            {
                                try
                                {
                                    double area = double.Parse(dims[0], ggBasic.niDOT);
                                    double second = double.Parse(dims[1], ggBasic.niDOT);
                                    double third = double.Parse(dims[2], ggBasic.niDOT);
                                    double fourth = double.Parse(dims[3], ggBasic.niDOT);
                                    double fifth = double.Parse(dims[4], ggBasic.niDOT);
                                    double sixth = double.Parse(dims[5], ggBasic.niDOT);
                                    // The six values are passed in the order area, fifth, sixth,
                                    // fourth, second, third, not in the order they were read.
                                    section.Properties = new StructBaseProperties(sectionName, area, fifth, sixth, fourth, second, third);
                                    section.IsDefault = false;
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                    else if (string.Compare(fields[2], StringTable.Get(20222), true) == 0)
                    {
                        // The catalogue name gives the properties. A name that gives no properties
                        // is still stored with the section.
                        section.Properties = StructBaseProperties.Parse(sectionName);
                        // Catalogue sections are built from the name, and the following line is
                        // skipped.
                        i++;
                    }
                    // Sections are added in reading order, including ones whose dimensions failed
                    // to parse.
                    mData.Props.Add(section);
                }
                else if (string.Compare(fields[0], StringTable.Get(20192), true) == 0)
                    swapYZ = fields[1] == StringTable.Get(19788);
            }
            // Supports are applied after every node exists, using the swapYZ value in force at the
            // end of the file.
            for (int i = 0; i < supports.Count; i++)
            {
                List<string> fields = supports[i];
                // For example, with swapYZ set, translation stiffnesses 10, 20 and 30 in fields 2
                // to 4 become (10, 30, 20).
                int nodeNumber = int.Parse(fields[1]);
                StructNode structNode = mData.Nodes[nodeNumber];
                // Support stiffnesses swap the Y and Z values, for both translation and rotation,
                // without negation.
                if (structNode != null)
                    structNode.Support = new StructNodeSupport(double.Parse(fields[2], ggBasic.niDOT), double.Parse(fields[swapYZ ? 4 : 3], ggBasic.niDOT), double.Parse(fields[swapYZ ? 3 : 4], ggBasic.niDOT), double.Parse(fields[5], ggBasic.niDOT), double.Parse(fields[swapYZ ? 7 : 6], ggBasic.niDOT), double.Parse(fields[swapYZ ? 6 : 7], ggBasic.niDOT));
            }
            for (int i = 0; i < offsets.Count; i++)
            {
                List<string> fields = offsets[i];
                // A number with no stored element is skipped without a warning.
                int elementNumber = int.Parse(fields[1]);
                StructElem structElem = mData.Elements[elementNumber];
                if (structElem != null)
                {
                    // Fields 3 to 5 are the start offset and fields 6 to 8 the end offset.
                    Vector3d startOffset = new Vector3d(double.Parse(fields[3], ggBasic.niDOT), double.Parse(fields[4], ggBasic.niDOT), double.Parse(fields[5], ggBasic.niDOT));
                    Vector3d endOffset = new Vector3d(double.Parse(fields[6], ggBasic.niDOT), double.Parse(fields[7], ggBasic.niDOT), double.Parse(fields[8], ggBasic.niDOT));
                    // Offsets are taken in file order without the Y/Z swap.
                    structElem.Offsets = new Vector3d[] { startOffset, endOffset };
                }
            }
            // Member types are applied last, and only to elements that exist.
            for (int i = 0; i < memberTypes.Count; i++)
            {
                List<string> fields = memberTypes[i];
                int elementNumber = int.Parse(fields[1]);
                StructElem structElem = mData.Elements[elementNumber];
                if (structElem == null)
                    continue;
                // A type text matching none of the three keywords leaves the member type
                // unchanged.
                if (string.Compare(fields[2], StringTable.Get(19840), true) == 0)
                    structElem.CurveMemberType = ZenviNia.Ifc.IfcStructuralCurveMemberTypeEnum.TENSION_MEMBER;
                else if (string.Compare(fields[2], StringTable.Get(19967), true) == 0)
                    structElem.CurveMemberType = ZenviNia.Ifc.IfcStructuralCurveMemberTypeEnum.COMPRESSION_MEMBER;
                else if (string.Compare(fields[2], StringTable.Get(19958), true) == 0)
                    structElem.CurveMemberType = ZenviNia.Ifc.IfcStructuralCurveMemberTypeEnum.CABLE;
            }
            // Every record path ends here with true. Parse errors end the method with an exception
            // instead.
            return true;
        }

        /// <summary>
        /// Uses the format taken from the string table for the header.
        /// </summary>
        internal string dataHeader()
        {
            return dataHeader(StringTable.Get(16840));
        }
        /// <summary>
        /// Builds the header text from the model information. Each missing value is replaced by its
        /// default text.
        /// </summary>
        internal virtual string dataHeader(string format)
        {
            // Missing title, subtitle or notes are replaced with default text in the header.
            string title = string.IsNullOrEmpty(DataInfo.Title) ? StringTable.Get(16388) : DataInfo.Title;
            string subTitle = string.IsNullOrEmpty(DataInfo.SubTitle) ? StringTable.Get(16482) : DataInfo.SubTitle;
            string notes = !string.IsNullOrEmpty(DataInfo.Notes) ? DataInfo.Notes : StringTable.Get(17819);
            // Title, subtitle and notes are joined in that order between fixed table texts.
            return StringTable.Get(24466) + title + StringTable.Get(24451) + subTitle + StringTable.Get(24451) + notes + StringTable.Get(24565);
        }
        /// <summary>
        /// Strings to be written to clipboard for placement of line elements and nodes into GH
        /// </summary>
        /// <returns></returns>
        internal virtual string dataFooter()
        {
            // Returns empty text here. Being virtual, a derived model can supply its own closing
            // text, which bakeModel appends after all records.
            return "";
        }
    }
}
