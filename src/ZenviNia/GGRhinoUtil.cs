/*
 * Connects the plug-in to the structural model. The constructor publishes itself as Instance, and
 * init then makes the first model and the modeless window and hooks document close, which drops
 * the model. unload saves the settings and unhooks that handler. Every model assigned to mModel
 * comes from newModel, directly or through readIfc, so each one gets the five persisted toggles.
 * SaveAppSettings writes back exactly the same five names, so the two lists must stay in step. The
 * command methods read or replace mModel, and mModel can be null after a document was closed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using ZenviNia.Forms;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;

namespace ZenviNia
{
    /// <summary>
    /// The glue between the plug-in, its commands and the model; the constructor sets Instance.
    /// </summary>
    class GGRhinoUtil
    {
        /// <summary>
        /// Set by the constructor, so a second GGRhinoUtil replaces the first as Instance.
        /// </summary>
        internal static GGRhinoUtil Instance;
        internal ggPluginAssembly mPlugIn;
        internal StructureAnalysisModel mModel;
        internal RhinoEtoFormModeless mRhinoEtoFormModeless;

        internal GGRhinoUtil(ggPluginAssembly plugIn)
        {
            mPlugIn = plugIn;
            Instance = this;
        }
        internal void init()
        {
            mModel = newModel();
            mRhinoEtoFormModeless = new RhinoEtoFormModeless();
            // CloseDocument is a static event, so it keeps this instance reachable until
            // disableEventWatcher removes the handler in unload.
            RhinoDoc.CloseDocument += onCloseDocument;
        }
        internal void unload()
        {
            SaveAppSettings();
            disableEventWatcher();
        }
        /// <summary>
        /// After a close, mModel stays null until the next openModel, ReadDocument or
        /// convertFromIFC; writeDoc, ConvertToIFC and extractNodes check for that.
        /// </summary>
        void onCloseDocument(object sender, DocumentEventArgs e) { mModel = null; }
        internal void disableEventWatcher() { RhinoDoc.CloseDocument -= onCloseDocument; }

        /// <summary>
        /// The model constructor resets the document options, so each new model gets the saved
        /// toggles again (the fresh options give the defaults).
        /// </summary>
        StructureAnalysisModel newModel()
        {
            StructureAnalysisModel model = new StructureAnalysisModel();
            StructDocOptions o = StructureModel.mStructDocOptions;
            PersistentSettings s = mPlugIn.Settings;
            // GetBool returns the saved value, or the second argument when nothing is saved yet.
            // On a first run each toggle therefore keeps the value the fresh options gave it.
            o.RenderNetworkLoad = s.GetBool(nameof(o.RenderNetworkLoad), o.RenderNetworkLoad);
            o.BuildNumberings = s.GetBool(nameof(o.BuildNumberings), o.BuildNumberings);
            o.RenderParentLayerInSubGroups = s.GetBool(nameof(o.RenderParentLayerInSubGroups), o.RenderParentLayerInSubGroups);
            o.BuildLayers = s.GetBool(nameof(o.BuildLayers), o.BuildLayers);
            o.RenderLabels = s.GetBool(nameof(o.RenderLabels), o.RenderLabels);
            return model;
        }
        internal void SaveAppSettings()
        {
            StructDocOptions o = StructureModel.mStructDocOptions;
            PersistentSettings s = mPlugIn.Settings;
            // Keys are the property names through nameof, matching the keys newModel reads.
            s.SetBool(nameof(o.RenderNetworkLoad), o.RenderNetworkLoad);
            s.SetBool(nameof(o.BuildNumberings), o.BuildNumberings);
            s.SetBool(nameof(o.RenderParentLayerInSubGroups), o.RenderParentLayerInSubGroups);
            s.SetBool(nameof(o.BuildLayers), o.BuildLayers);
            s.SetBool(nameof(o.RenderLabels), o.RenderLabels);
            mPlugIn.SaveSettings();
        }

        /// <summary>
        /// With a path the file is parsed and drawn without prompts; without one the input comes
        /// from a file chosen in the dialog (fromFile) or from the clipboard.
        /// </summary>
        internal bool openModel(RhinoDoc doc, string path, bool fromFile, bool interactive)
        {
            mModel = newModel();
            // Without a path, ReadInputAndCreateStructure gets interactive || fromFile, so that
            // argument is true whenever the input is a file. With a path, the && stops after a
            // failed parseTask, and bakeGeometry runs only on a parsed model.
            bool rc = string.IsNullOrEmpty(path) ? mModel.ReadInputAndCreateStructure(doc, fromFile, interactive || fromFile, path)
                : mModel.parseTask(path) && mModel.bakeGeometry(doc) == Result.Success;
            string message = "";
            // The licence is asked for only when opening failed, and its message is printed only
            // if the check does not return Valid. A failed open with a valid licence prints
            // nothing here.
            if (!rc && LicenseManager.checkLicense(ref message) != LicenseManager.Status.Valid)
                ggBasic.printMessage(message);
            return rc;
        }
        /// <summary>
        /// Gives "" both when there is no model and when the model has no path.
        /// </summary>
        internal string writeDoc() { return mModel?.mData.FilePath ?? ""; }
        internal void ReadDocument(string path)
        {
            mModel = newModel();
            // The new, unread model stays in mModel even when parsing fails.
            if (!mModel.parseTask(path))
                ggBasic.printMessage("The model " + path + " was not read.");
        }
        internal string AddFileType(ref string descr)
        {
            descr = ggPluginAssembly.fileDesc;
            return ggPluginAssembly.mExt;
        }

        internal Result getSummary()
        {
            int selected = 0, nodes = 0, elements = 0;
            // The two false arguments leave selected lights and grips out of the count.
            foreach (RhinoObject rhinoObject in RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false))
            {
                selected++;
                string key = rhinoObject.Attributes.GetUserString(StructureAnalysisModel.USER_STRING_KEY);
                // The key is tried as a node first, so an object counts as a node or an element,
                // never both. An object matching neither is counted only in selected. For example,
                // 3 selected objects with one node key, one element key and one without a key
                // print "3 selected: 1 nodes, 1 elements".
                if (StructNode.Parse(mModel, key) != null)
                    nodes++;
                else if (StructElem.Parse(key, mModel) != null)
                    elements++;
            }
            // With nothing selected the command reports Nothing and prints no message.
            if (selected == 0)
                return Result.Nothing;
            ggBasic.printMessage(selected + " selected: " + nodes + " nodes, " + elements + " elements");
            return Result.Success;
        }

        internal Result requestLicense()
        {
            string message = "";
            return licenseAnswer(LicenseManager.requestLicense(ref message), message);
        }
        internal Result updateLicense()
        {
            string message = "";
            return licenseAnswer(LicenseManager.updateLicense(ref message), message);
        }
        Result licenseAnswer(LicenseManager.Status status, string message)
        {
            // The server's message is printed whether the licence was granted or refused.
            ggBasic.printMessage(message);
            return status == LicenseManager.Status.Valid ? Result.Success : Result.Failure;
        }

        /// <summary>
        /// Writes the model as IFC beside its file, with the extension .ifc.
        /// </summary>
        internal bool ConvertToIFC()
        {
            if (mModel == null || string.IsNullOrEmpty(mModel.mData.FilePath))
            {
                ggBasic.printMessage("No model file to convert to IFC.");
                return false;
            }
            // Path.ChangeExtension replaces only the last extension, so frame.arc becomes
            // frame.ifc.
            string path = Path.ChangeExtension(mModel.mData.FilePath, ".ifc");
            mModel.exportToIfc(Ifc.ModelView.Ifc2x3Coordination, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(path);
            ggBasic.printMessage("IFC written to " + path);
            return true;
        }
        /// <summary>
        /// Reads a chosen IFC file into a new model and bakes it to the .arc file of the same name.
        /// </summary>
        internal bool convertFromIFC()
        {
            string path;
            // loadWithDialog reads all lines of the chosen file only to test for a cancel. Those
            // lines are dropped, and readIfc parses the file again.
            if (DataImport.loadWithDialog("IFC (*.ifc)|*.ifc", out path) == null)
                return false;
            mModel = readIfc(path);
            // The IFC path's extension is swapped in the same way, so frame.ifc bakes to
            // frame.arc. The command's result is whatever bakeModel returns.
            return mModel.bakeModel(new StructureAnalysisModel.BakeOptions { DocumentPath = Path.ChangeExtension(path, ".arc"), PlaceInClipboard = true });
        }
        /// <summary>
        /// Materials are numbered from 1 in file order, and so are the distinct profile names, which
        /// become the sections; point connections and curve members carry their numbers as names.
        /// </summary>
        internal StructureAnalysisModel readIfc(string path)
        {
            StructureAnalysisModel model = newModel();
            StructureData data = model.mData;
            Ifc.DatabaseIfc db = Ifc.DatabaseIfc.ParseFile(path);
            Dictionary<Ifc.IfcMaterial, int> materials = new Dictionary<Ifc.IfcMaterial, int>();
            foreach (Ifc.IfcMaterial material in db.OfType<Ifc.IfcMaterial>())
            {
                // Numbers come from the dictionary size after each insert, so the first material
                // gets 1 and the second gets 2. The same numbers are used as the StructMaterial
                // indices.
                materials[material] = materials.Count + 1;
                data.Materials.Add(new StructMaterial(materials.Count, material.Name));
            }
            foreach (Ifc.IfcStructuralPointConnection connection in db.OfType<Ifc.IfcStructuralPointConnection>())
                data.addNode(new StructNode(int.Parse(connection.Name), connection.Point));
            Dictionary<string, int> props = new Dictionary<string, int>();
            foreach (Ifc.IfcStructuralCurveMember member in db.OfType<Ifc.IfcStructuralCurveMember>())
            {
                // prop stays 0 for a member without a profile name. For a name seen before,
                // TryGetValue supplies its number. For example, profiles IPE200, HEA100, IPE200
                // give 1, 2, 1 and add only two sections.
                int prop = 0;
                if (member.ProfileName != null && !props.TryGetValue(member.ProfileName, out prop))
                {
                    props[member.ProfileName] = prop = props.Count + 1;
                    data.Props.Add(new StructPropSec(prop, member.ProfileName) { Properties = StructBaseProperties.Parse(member.ProfileName) });
                }
                // Member and end-connection names are parsed as integers like the nodes. A member
                // without a material gets MaterialIndex 0.
                data.addElement(new StructElem(int.Parse(member.Name), prop, int.Parse(member.StartConnection.Name), int.Parse(member.EndConnection.Name))
                    { MaterialIndex = member.Material == null ? 0 : materials[member.Material] });
            }
            data.FilePath = path;
            data.ModelName = Path.GetFileNameWithoutExtension(path);
            return model;
        }

        /// <summary>
        /// Copies "number x y z" of every node, one line each, to the clipboard.
        /// </summary>
        internal Result extractNodes()
        {
            // No model, or a model without nodes, copies nothing and reports Nothing.
            if (mModel == null || mModel.mData.Nodes.Count == 0)
                return Result.Nothing;
            StringBuilder sb = new StringBuilder();
            foreach (StructNode node in mModel.mData.Nodes)
                sb.AppendLine(string.Format(ggBasic.niDOT, "{0} {1} {2} {3}", node.Number, node.Point.X, node.Point.Y, node.Point.Z));
            System.Windows.Forms.Clipboard.SetText(sb.ToString());
            ggBasic.printMessage(mModel.mData.Nodes.Count + " nodes copied to the clipboard.");
            return Result.Success;
        }
    }
}
