// The shortest start of the plug-in, on the stand-in for the Rhino host program: starts the host, loads
// ggPluginAssembly (ZenviNia.dll beside this program), and when it loaded runs each input line as a command line.
using System;
using System.IO;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime.InProcess;

namespace RhinoHost
{
    static class Program
    {
        static void Main()
        {
            using (new RhinoCore())
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenviNia.dll");
                // The host prints the plug-in's load message itself.
                bool loaded = PlugIn.LoadPlugIn(path, out Guid id) == LoadPlugInResult.Success;
                Console.WriteLine("ggPluginAssembly " + (loaded ? "loaded" : "not loaded"));
                string line;
                while (loaded && (line = Console.ReadLine()) != null)
                    RhinoApp.RunScript(line, true);
            }
        }
    }
}
