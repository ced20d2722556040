/*
 * Tests for the plug-in host: loading and the EULA gate, commands run by name, settings
 * persistence, document-event watching, selection and export output, and the modeless form. Each
 * test works through members inherited from HostTest. Capture collects console text, Run executes
 * a command by its name, Read loads Model, and Util, PlugIn and Doc hold the live instances.
 * Several tests rely on state that is shared across calls, such as
 * StructureModel.mStructDocOptions and the plug-in settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Xunit;
using ZenviNia.Forms;
using ZenviNia.Structure;

namespace ZenviNia.Tests
{
    public class PlugInTests : HostTest
    {
        [Fact]
        public void LoadShowsTheEulaAndIsRefusedWithoutAcceptance()
        {
            // Starting at Success means the ErrorUnknown check can only pass if the lambda really
            // assigned the load result.
            LoadPlugInResult result = LoadPlugInResult.Success;
            string output = Capture(() => result = Rhino.PlugIns.PlugIn.LoadPlugIn(typeof(ggPluginAssembly).Assembly.Location, out Guid id));
            Assert.Equal(LoadPlugInResult.ErrorUnknown, result);
            Assert.Contains("End User License Agreement", output);
            // A refused load must leave no plug-in object registered under the plug-in ID.
            Assert.Null(RhinoApp.GetPlugInObject(ggPluginAssembly.mPlugInID));
        }

        [Fact]
        public void EulaAcceptFollowsTheCheckBox()
        {
            EulaForm form = new EulaForm();
            // Single throws unless the form has exactly one CheckBox child, so this line also pins
            // the form's layout.
            CheckBox box = form.Children.OfType<CheckBox>().Single();
            Assert.False(form.DefaultButton.Enabled);
            box.Checked = true;
            Assert.True(form.DefaultButton.Enabled);
            box.Checked = false;
            Assert.False(form.DefaultButton.Enabled);
        }

        [Fact]
        public void VersionCommandPrintsAssemblyNameAndVersion()
        {
            string output = Capture(() => Assert.Equal(Result.Success, Run("ggMicrostranVersion")));
            // Concatenating an AssemblyName uses its ToString, which gives the full display name,
            // not only the simple name.
            Assert.Contains(typeof(ggPluginAssembly).Assembly.GetName() + " Version " + ggPluginAssembly.mVersion, output);
        }

        [Fact]
        public void PlugInObjectIsTheTranslatorInstance()
        {
            Assert.Same(Util, RhinoApp.GetPlugInObject(ggPluginAssembly.mPlugInID));
        }

        [Fact]
        public void SavedSettingsAreAppliedByTheNextUtil()
        {
            // The test stores the opposite of the persisted value, so the final assertion cannot
            // pass by coincidence.
            bool saved = PlugIn.Settings.GetBool("RenderLabels", false);
            StructureModel.mStructDocOptions.RenderLabels = !saved;
            Assert.Equal(Result.Success, Run("ggMicrostranSaveSettings"));
            // A fresh GGRhinoUtil's init must read the saved settings back into the shared options
            // object.
            new GGRhinoUtil(PlugIn).init();
            Assert.Equal(!saved, StructureModel.mStructDocOptions.RenderLabels);
        }

        [Fact]
        public void ShutdownSavesSettingsAndStopsTheWatcher()
        {
            bool saved = PlugIn.Settings.GetBool("RenderLabels", false);
            StructureModel.mStructDocOptions.RenderLabels = !saved;
            // OnShutdown is non-public, so it is reached by reflection. If the method were
            // renamed, GetMethod would return null and Invoke would throw.
            typeof(ggPluginAssembly).GetMethod("OnShutdown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(PlugIn, null);
            Assert.Equal(!saved, PlugIn.Settings.GetBool("RenderLabels", false));
            // Disposing the document after shutdown must leave Util.mModel in place, because the
            // watcher has stopped.
            Doc.Dispose();
            Assert.NotNull(Util.mModel);
        }

        [Fact]
        public void ClosingTheDocumentDropsTheModelUntilTheWatcherIsDisabled()
        {
            // Disposing even a separately created document clears Util.mModel, so close events
            // reach the watcher.
            RhinoDoc.Create(null).Dispose();
            Assert.Null(Util.mModel);
            GGRhinoUtil util = new GGRhinoUtil(PlugIn);
            util.init();
            // With the watcher disabled, closing Doc no longer drops the model of the newly
            // initialised util.
            Assert.Equal(Result.Success, Run("ggMicrostranDisableEventWatcher"));
            Doc.Dispose();
            Assert.NotNull(util.mModel);
        }

        [Fact]
        public void SummaryCountsSelectedNodesAndElements()
        {
            // With nothing selected and no model read, the command returns Nothing.
            Assert.Equal(Result.Nothing, Run("ggMicrostranGetSelectSummary"));
            Read(Model).bakeGeometry(Doc);
            foreach (RhinoObject rhinoObject in Doc.Objects.OfType<PointObject>().Take(2).Concat<RhinoObject>(Doc.Objects.OfType<CurveObject>().Take(1)))
                rhinoObject.Select(true);
            // This stray point is counted in the total but is not a node, so the expected summary
            // is 2 + 1 + 1 = 4 selected, with 2 nodes and 1 element.
            Doc.Objects.Select(Doc.Objects.AddPoint(new Rhino.Geometry.Point3d(9, 9, 9), new ObjectAttributes()));
            string output = Capture(() => Assert.Equal(Result.Success, Run("ggMicrostranGetSelectSummary")));
            Assert.Contains("4 selected: 2 nodes, 1 elements", output);
        }

        [Fact]
        public void ExportPointsCopiesOneLinePerNode()
        {
            Assert.Equal(Result.Nothing, Run("ggMicrostranExportPoints"));
            Read(Model);
            Assert.Equal(Result.Success, Run("ggMicrostranExportPoints"));
            // Splitting on both '\r' and '\n' and dropping empty entries keeps the check
            // independent of line-ending style.
            string[] lines = System.Windows.Forms.Clipboard.GetText().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "1 0 0 0", "2 4.5 0 0", "3 4.5 -3 0", "4 0 -3 0" }, lines);
        }

        [Fact]
        public void SavedDocumentHandsTheModelPathToReadDocument()
        {
            string file = Path.Combine(Path.GetTempPath(), "zenvinia-doc.3dm");
            Util.mModel.mData.FilePath = "/models/frame.arc";
            Assert.True(Doc.SaveAs(file));
            string output = Capture(() => RhinoDoc.Open(file, out bool wasOpen));
            Assert.Contains("/models/frame.arc", output);
            // After opening, the stored path is printed, and the model held afterward has no
            // nodes.
            Assert.Equal(0, Util.mModel.mData.Nodes.Count);
        }

        [Fact]
        public void ModelessFormIsEnabledAfterBakeOnlyWhenVisible()
        {
            RhinoEtoFormModeless form = Util.mRhinoEtoFormModeless;
            form.Enabled = false;
            Read(Model).bakeGeometry(Doc);
            // While the form is hidden, baking does not re-enable it.
            Assert.False(form.Enabled);
            form.Show();
            // The second bake runs after Show, which is the only difference from the first.
            Util.mModel.bakeGeometry(Doc);
            Assert.True(form.Enabled);
        }
    }
}
