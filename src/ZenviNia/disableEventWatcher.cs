/*
 * Defines a command, typed as ggMicrostranDisableEventWatcher, that asks the utility singleton to
 * disable its event watcher and then reports Success whatever that call does.
 */
using System;
using Rhino; using Rhino.DocObjects; using Rhino.Collections; using Rhino.FileIO; using Rhino.Commands; using Rhino.Geometry; using Rhino.UI; using Rhino.Input;

namespace ZenviNia
{
    public class disableEventWatcher : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{F0B50E8F-5B0A-447B-9B29-B22E02E17980}");
        public override string EnglishName => ggPluginAssembly.strCmdPref + "DisableEventWatcher";
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GGRhinoUtil.Instance.disableEventWatcher();
            return Rhino.Commands.Result.Success;
        }
    }
}
