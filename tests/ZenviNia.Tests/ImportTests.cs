/*
 * Drives the import path from file text to baked Rhino objects. One test shows that every import
 * route stops at the licence check. The other tests get past it by calling the model directly:
 * they read records, check fields including the swap of the file's vertical Y into Z, and bake
 * onto layers, with a timer answering the modal dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;
using WinForms = System.Windows.Forms;

namespace ZenviNia.Tests
{
    public class ImportTests : HostTest
    {
        [Fact]
        public void ImportStopsAtTheLicenceCheck()
        {
            string file = Path.Combine(Path.GetTempPath(), "zenvinia-import.arc");
            File.WriteAllLines(file, Model);
            string output = Capture(() =>
            {
                Assert.Equal(Result.Failure, Run("ggImportMicrostran Input=File Enter"));
                Assert.Equal(Result.Failure, Run("ggImportMicrostran Input=Clipboard Enter"));
                Assert.False(Doc.Import(file));
            });
            // The file command, the clipboard command and Doc.Import each print one refusal line,
            // making three in all, and none of them adds an object.
            Assert.Equal(3, output.Split('\n').Count(l => l.Contains("refused")));
            Assert.Equal(0, Doc.Objects.Count);
        }

        [Fact]
        public void ModelIsReadAndBakedOnLayers()
        {
            StructureData data = Read(Model).mData;
            // COMB is read as a combination, not a load case; the two loads are the node load and
            // the beam load of DEAD.
            Assert.Equal(new[] { 4, 3, 2, 1, 2, 1 }, new[] { data.Nodes.Count, data.Elements.Count, data.Props.Count, data.LoadCases.Count, data.LoadsN.Count, data.LoadCombinations.Count });
            Assert.Equal(new Point3d(4.5, -3, 0), data.Nodes[3].Point);
            // The support values 1e6 2e6 3e6 come back as X 1e6, Y 3e6 and Z 2e6: the file's Y and
            // Z stiffnesses trade places with no change of sign.
            Assert.Equal(new[] { 1e6, 3e6, 2e6 }, new[] { data.Nodes[1].Support.X, data.Nodes[1].Support.Y, data.Nodes[1].Support.Z });
            Assert.True(data.Nodes[1].Restraint.X && data.Nodes[1].Restraint.ZZ);
            // Node 3's record ends in a keyword instead of a six-digit code, and the node gets no
            // restraint at all.
            Assert.Null(data.Nodes[3].Restraint);
            // Element 2's record has 4 where the other elements have a keyword, so node 4 orients
            // element 2.
            Assert.Equal(4, data.Elements[2].OrientNode);
            Assert.Equal(new[] { 2, 3 }, data.Elements[2].NodeIndices);
            Assert.IsType<StructRHSProperties>(data.Props[1].Properties);
            Assert.Equal("RHS1", data.Props[1].Name);
            Assert.Equal(0.00521, data.Props[2].Properties.Area);
            Assert.IsType<StructLoadNode>(data.LoadsN[1]);
            Assert.Equal(DIRECTION.Z, ((StructLoadBeamUDL)data.LoadsN[2]).Direction);
            Assert.Equal(AxisReference.Local, ((StructLoadBeamUDL)data.LoadsN[2]).Axis);
            // Element 2 starts at node 2 and runs on along -Y: the continuation, not flipped.
            bool flip = true;
            Assert.Same(data.Elements[2], Util.mModel.nearestCompatibleElement(-Vector3d.YAxis, data.Nodes[2].Point, 1, 2, true, ref flip));
            Assert.False(flip);

            Assert.Equal(Result.Success, Util.mModel.bakeGeometry(Doc));
            RhinoObject[] points = Doc.Objects.OfType<PointObject>().ToArray(), curves = Doc.Objects.OfType<CurveObject>().ToArray();
            Assert.Equal(4, points.Length);
            Assert.Equal(3, curves.Length);
            foreach (RhinoObject rhinoObject in points.Concat(curves))
            {
                Assert.NotNull(rhinoObject.Attributes.GetUserString(StructureAnalysisModel.USER_STRING_KEY));
                // Every baked point and curve keeps its record in a user string and lies on a
                // layer past index 0.
                Assert.True(rhinoObject.Attributes.LayerIndex > 0);
            }
            Assert.Same(data.Elements[3], StructElem.Parse(curves[2].Attributes.GetUserString(StructureAnalysisModel.USER_STRING_KEY), Util.mModel));
            // curves[2] is element 3, which runs from node 3 at (4.5, -3, 0) to node 4 at (0, -3,
            // 0).
            Assert.Equal(new Point3d(0, -3, 0), ((CurveObject)curves[2]).CurveGeometry.PointAtEnd);
        }

        [Fact]
        public void FileIsChosenInTheDialogThenReadAndBaked()
        {
            // Past the licence check, as ReadInputAndCreateStructure goes: the open dialog with the hidden
            // FILE_FILTER, the options dialog, then the records are read and baked.
            string file = Path.Combine(Path.GetTempPath(), "zenvinia-dialog.arc"), title = null;
            File.WriteAllLines(file, Model);
            Answer(dialog =>
            {
                // The editable combo box is the open dialog's file name box. Typing the path there
                // and accepting makes the dialog return that file.
                dialog.Controls.OfType<WinForms.ComboBox>().Single(c => c.DropDownStyle == WinForms.ComboBoxStyle.DropDown).Text = file;
                dialog.AcceptButton.PerformClick();
            });
            List<string> lines = DataImport.loadWithDialog(StructureAnalysisModel.FILE_FILTER, out string path);
            Assert.Equal(file, path);
            Answer(dialog => { title = dialog.Text; dialog.AcceptButton.PerformClick(); });
            Assert.True(Util.mModel.interpretOptions(true, true));
            Assert.Equal("Import from file", title);
            Read(lines);
            Assert.Equal(Result.Success, Util.mModel.bakeGeometry(Doc));
            Assert.Equal(4, Doc.Objects.OfType<PointObject>().Count());
            Assert.Equal(3, Doc.Objects.OfType<CurveObject>().Count());

            Answer(dialog => dialog.CancelButton.PerformClick());
            Assert.Null(DataImport.loadWithDialog(StructureAnalysisModel.FILE_FILTER, out path));
            Assert.Equal("", path);
        }

        // The dialogs are modal: a timer answers the next one shown, as a user would.
        static void Answer(Action<WinForms.Form> answer)
        {
            // The WinForms timer ticks on the UI thread, which the modal loop keeps pumping. The
            // timer stops before answering, so it answers only the first dialog it finds open.
            WinForms.Timer timer = new WinForms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                if (WinForms.Application.OpenForms.Count == 0)
                    return;
                timer.Stop();
                answer(WinForms.Application.OpenForms[0]);
            };
            timer.Start();
        }

        [Fact]
        public void VerticalAxisRecordSwitchesTheSwapAndShortLinesAreSkipped()
        {
            // Node 1 is read with the swap on. The bare #24854 line is too short and is skipped.
            // The first #20192 record keeps the swap, and the one with Z turns it off for every
            // record after it.
            StructureData data = Read(new[]
            {
                "#24854 1 1 2 3",
                "#24854",
                "#24899 1 1 2 #25020 1 1",
                "#28926 1 L",
                "#30088 1 1 2 3 4 5 6",
                "#28883 0 0 9.81",
                "",
                "#20192 #19788",
                "#24854 2 1 2 3 110100",
                "#20192 Z",
                "",
                "#24854 3 1 2 3 110100",
                "#24899 2 2 3 #25020 1 1",
                "#24899 3 2 3 #25907 1 1",
                "#28926 2 M",
                "#30088 3 1 2 3 4 5 6",
            }).mData;
            Assert.Equal(3, data.Nodes.Count);
            Assert.Equal(new Point3d(1, -3, 2), data.Nodes[1].Point);
            Assert.Equal(new Point3d(1, -3, 2), data.Nodes[2].Point);
            Assert.Equal(new Point3d(1, 2, 3), data.Nodes[3].Point);
            // Node 2's code 110100 lists x, y, z, xx, yy, zz in file order. The swap trades Y with
            // Z and YY with ZZ, giving 1 0 1 1 0 0; unswapped node 3 keeps 1 1 0 1 0 0.
            Assert.Equal(new[] { true, false, true, true, false, false }, Flags(data.Nodes[2].Restraint));
            Assert.Equal(new[] { true, true, false, true, false, false }, Flags(data.Nodes[3].Restraint));
            Assert.Equal(Vector3d.ZAxis, data.Elements[1].OrientVector);
            Assert.Equal(Vector3d.YAxis, data.Elements[2].OrientVector);
            // The same keyword gives +Z with the swap on and +Y with it off; element 3's other
            // keyword gives -Z.
            Assert.Equal(-Vector3d.ZAxis, data.Elements[3].OrientVector);
            // Loads turn with the node coordinates; the last load case needs no blank line after it.
            StructLoadNode swapped = (StructLoadNode)data.LoadsN[1], plain = (StructLoadNode)data.LoadsN[3];
            // The node load 1 2 3 / 4 5 6 becomes (1, -3, 2) and (4, -6, 5), and gravity 0 0 9.81
            // becomes (0, -1, 0).
            Assert.Equal(new[] { new Vector3d(1, -3, 2), new Vector3d(4, -6, 5), new Vector3d(0, -1, 0) }, new[] { swapped.Force, swapped.Moment, ((StructLoadGravity)data.LoadsN[2]).Gravity });
            Assert.Equal(new[] { new Vector3d(1, 2, 3), new Vector3d(4, 5, 6) }, new[] { plain.Force, plain.Moment });
        }

        static bool[] Flags(StructNodeRestraint r) => new[] { r.X, r.Y, r.Z, r.XX, r.YY, r.ZZ };
    }
}
