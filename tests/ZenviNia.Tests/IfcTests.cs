/*
 * Exercises IFC export and the text record format. Each test reads the fixture model through the
 * host helper. It then runs the conversion command by name, or exports and reads an IFC file back,
 * or prints the model as records and parses them again, and compares the results.
 */
using System.IO;
using System.Linq;
using Rhino.Commands;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    public class IfcTests : HostTest
    {
        [Fact]
        public void ConvertToIfcWritesTheModelBesideItsFile()
        {
            // Dropping Model entries 3 and 6 (counting from zero) removes node 4 and element 3.
            // That leaves the three nodes and two members that the assertions count.
            StructureData data = Read(Model.Where((l, i) => i != 3 && i != 6)).mData;
            data.FilePath = Path.Combine(Path.GetTempPath(), "zenvinia-frame.arc");
            string ifc = Path.ChangeExtension(data.FilePath, ".ifc");
            // The conversion writes its file beside FilePath with an .ifc extension. Deleting the
            // file first keeps one left by an earlier run from passing the test.
            File.Delete(ifc);
            Assert.Equal(Result.Success, Run("ggMicrostranConvertToIFC"));
            string[] lines = File.ReadAllLines(ifc);
            Assert.Equal("ISO-10303-21;", lines[0]);
            Assert.Single(lines, l => l.Contains("=IFCPROJECT("));
            Assert.Single(lines, l => l.Contains("=IFCBUILDING("));
            Assert.Equal(3, lines.Count(l => l.Contains("=IFCSTRUCTURALPOINTCONNECTION(")));
            Assert.Equal(2, lines.Count(l => l.Contains("=IFCSTRUCTURALCURVEMEMBER(")));
            // Node 3 at file coordinates (4.5, 0, 3), with Y vertical, is held as (4.5, -3, 0),
            // and that is the point the IFC file carries.
            Assert.Contains(lines, l => l.Contains("IFCCARTESIANPOINT((4.5,-3.,0.))"));
            Assert.Contains(lines, l => l.Contains("=IFCSTRUCTURALLOADGROUP('") && l.Contains("'DEAD'"));
        }

        [Fact]
        public void ConvertToIfcWithoutModelFileFails()
        {
            string output = Capture(() => Assert.Equal(Result.Failure, Run("ggMicrostranConvertToIFC")));
            Assert.Contains("No model file", output);
        }

        [Fact]
        public void IfcReadsBackIntoTheSameModel()
        {
            StructureData data = Read(Model.Where((l, i) => i != 3 && i != 6)).mData;
            string ifc = Path.Combine(Path.GetTempPath(), "zenvinia-readback.ifc");
            Util.mModel.exportToIfc(Ifc.ModelView.Ifc2x3Coordination, new StructureAnalysisModel.ConvertToIfcOptions()).WriteFile(ifc);
            StructureData back = Util.readIfc(ifc).mData;
            Assert.Equal(new[] { 1, 2, 3 }, back.Nodes.Select(n => n.Number));
            foreach (var node in back.Nodes)
                Assert.True(node.Point.DistanceTo(data.Nodes[node.Number].Point) < 1e-9);
            // Each element is shown as its number, its start and end nodes, and its section name;
            // element 2 spans nodes 2 to 3 with 310UB40.4.
            Assert.Equal(new[] { "1:1-2:RHS1", "2:2-3:310UB40.4" }, back.Elements.Select(e => e.Number + ":" + e.NodeIndices[0] + "-" + e.NodeIndices[1] + ":" + back.Props[e.Prop].Name));
            // 0.00521 is the same area that the text reader gives this catalogue section, so the
            // area survives the trip through IFC.
            Assert.Equal(0.00521, back.Props.Single(p => p.Name == "310UB40.4").Properties.Area);
        }

        /// <summary>
        /// Flattens the model into record lines: nodes, elements and sections, then each load case
        /// with its own loads and a closing blank line. Splitting on newlines breaks multi-line
        /// records, such as the RHS section with its dimension line, into separate lines.
        /// </summary>
        static string[] Records(StructureData data) =>
            data.Nodes.Select(n => n.ToString()).Concat(data.Elements.Select(e => e.ToString())).Concat(data.Props.Select(p => p.ToString()))
                .Concat(data.LoadCases.SelectMany(c => new[] { c.ToString() }.Concat(data.LoadsN.Where(l => l.Case == c.Number).Select(l => l.ToString())).Concat(new[] { "" })))
                .SelectMany(r => r.Split('\n')).ToArray();

        [Fact]
        public void RecordsReadBackToEqualObjects()
        {
            StructureData data = Read(Model.Concat(new[]
            {
                "#28926 3 LIVE", "#28883 0 -9.81 0", "#30490 2 #30049 Y G + -3 0.25",
                "#30490 3 #30141 X #30624 + -1 0.2 -2 0.8", "#30490 1 #30474 5 0 0", "",
            })).mData;
            string[] records = Records(data);
            new GGRhinoUtil(PlugIn).init();
            StructureData back = Read(records).mData;
            // Printing what was read and then reading it again must give the same lines, so the
            // record text holds steady through a round trip.
            Assert.Equal(records, Records(back));
            foreach (var node in data.Nodes)
                Assert.Equal(node.Point, back.Nodes[node.Number].Point);
            Assert.Equal(data.Nodes[1].Restraint.Y, back.Nodes[1].Restraint.Y);
            Assert.Equal(data.Elements[1].OrientVector, back.Elements[1].OrientVector);
            Assert.Equal(data.Elements[2].OrientNode, back.Elements[2].OrientNode);
            Assert.Equal(((StructRHSProperties)data.Props[1].Properties).FlangeThickness, ((StructRHSProperties)back.Props[1].Properties).FlangeThickness);
            Assert.Equal(data.Props[2].Properties.Iyy, back.Props[2].Properties.Iyy);
            Assert.Equal(new[] { "DEAD", "LIVE" }, back.LoadCases.Select(c => c.Name));
            Assert.Equal(data.LoadsN.Select(l => l.GetType().Name + l.Case), back.LoadsN.Select(l => l.GetType().Name + l.Case));
            // The LIVE gravity record gives -9.81 along file Y; after the axis swap it is held as
            // -1 along Z.
            Assert.Equal(-1, ((StructLoadGravity)back.LoadsN[3]).Gravity.Z, 12);
            Assert.Equal(0.25, ((StructLoadBeamPoint)back.LoadsN[4]).Position);
        }
    }
}
