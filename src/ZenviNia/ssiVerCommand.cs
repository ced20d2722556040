/*
 * Defines a command, typed as ggMicrostranVersion, that prints the executing assembly's name and
 * version to the command line.
 */
using System;
using System.Reflection;
using Rhino; using Rhino.DocObjects; using Rhino.Collections; using Rhino.FileIO; using Rhino.Commands; using Rhino.Geometry; using Rhino.UI; using Rhino.Input; 

namespace ZenviNia
{
    public class ssiVerCommand : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{212CF0E5-F595-42D5-80F2-8F8B6B39D854}");
        public override string EnglishName => ggPluginAssembly.strCmdPref + "Version";
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // GetName().ToString() gives the full display name, which already includes the
            // version, so the version appears twice in the output.
            RhinoApp.Write(assembly.GetName()?.ToString() + " Version " + assembly.GetName().Version.ToString() + "\n");
            return Result.Success;
        }
    }
}
