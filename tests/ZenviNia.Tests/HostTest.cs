using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Runtime.InProcess;
using Xunit;
using ZenviNia.Structure;

// The host, its document and the plug-in's singleton are shared state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenviNia.Tests
{
    /// <summary>
    /// Each test starts behind the EULA gate: a fresh document, a plug-in created by
    /// the test, and its GGRhinoUtil initialised, as OnLoad would do once the gate has passed.
    /// </summary>
    public abstract class HostTest
    {
        static readonly RhinoCore Core = new RhinoCore();
        protected readonly RhinoDoc Doc = RhinoDoc.Create(null);
        internal readonly ggPluginAssembly PlugIn = new ggPluginAssembly();
        internal readonly GGRhinoUtil Util;

        // Hidden keywords are StringTable placeholders. Y is the file's vertical axis.
        protected static readonly string[] Model =
        {
            "#24854 1 0.0 0.0 0.0 111111",
            "#24854 2 4.5 0.0 0.0",
            "#24854 3 4.5 0.0 3.0 #24838",
            "#24854 4 0.0 0.0 3.0",
            "#24899 1 1 2 #25020 1 1",
            "#24899 2 2 3 4 2 1",
            "#24899 3 3 4 #25020 1 1",
            "#30205 1 #19154 #19139 RHS1",
            "0.3 0.01 0.15 0.012",
            "#30205 2 #20222 x 310UB40.4",
            "",
            "#29076 1 1e6 2e6 3e6 0 0 0",
            "#28926 1 DEAD",
            "#30088 2 0 -10 0 0 0 0",
            "#30490 1 #30645 Z #30624 -5",
            "",
            "#28926 2 COMB",
            "#28909 1 1.2",
            "",
        };

        protected HostTest()
        {
            Util = new GGRhinoUtil(PlugIn);
            Util.init();
        }

        internal StructureAnalysisModel Read(IEnumerable<string> lines)
        {
            List<string> warnings = new List<string>();
            Assert.True(Util.mModel.InterpretedInput(lines.ToList(), StructObj.STATUS.ACTIVE, true, ref warnings));
            return Util.mModel;
        }

        protected static string Capture(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        protected static Rhino.Commands.Result Run(string script)
        {
            Assert.True(RhinoApp.RunScript(script, true));
            return Rhino.Commands.Command.LastCommandResult;
        }
    }
}
