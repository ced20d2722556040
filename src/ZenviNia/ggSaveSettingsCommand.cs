/*
 * Defines a command, typed as ggMicrostranSaveSettings, that asks the utility singleton to save
 * its application settings and then reports Success.
 */
using System;
using Rhino; using Rhino.DocObjects; using Rhino.Collections; using Rhino.FileIO; using Rhino.Commands; using Rhino.Geometry; using Rhino.UI; using Rhino.Input; using Rhino.PlugIns;
using Eto.Forms;
using System.Security.Cryptography;

namespace ZenviNia
{
    public class ggSaveSettingsCommand : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{A6252D65-7BC6-48B0-93C7-1FCAEE10E0FD}");
        public override string EnglishName => ggPluginAssembly.strCmdPref + "SaveSettings";
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The call's outcome is not inspected; only an exception would keep Success from being
            // returned.
            GGRhinoUtil.Instance.SaveAppSettings();
            return Rhino.Commands.Result.Success;
        }
    }
}
