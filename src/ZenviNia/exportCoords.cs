/*
 * Defines a command, typed as ggMicrostranExportPoints, that returns whatever Result the utility
 * singleton's node extraction produces.
 */
using System;
using Rhino; using Rhino.Commands; using Rhino.Input.Custom; using Rhino.Input; using Rhino.Geometry; using Rhino.DocObjects; using Rhino.Collections; using Rhino.DocObjects.Tables;

namespace ZenviNia 
{
    public class exportCoords : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{BB00027A-63C8-4B90-9F20-03419D62E420}");
        public override string EnglishName => ggPluginAssembly.strCmdPref + "ExportPoints";
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The document and run mode are not forwarded; the Result passes through unchanged.
            return GGRhinoUtil.Instance.extractNodes();
        }
    }
}
