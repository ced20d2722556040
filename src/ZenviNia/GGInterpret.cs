/*
 * Registers a script-runner command that imports a model, letting the user pick clipboard or file
 * input before handing off to the shared utility instance.
 */
using System;
using Rhino; using Rhino.Commands; using Rhino.Input.Custom; using Rhino.Input; using Rhino.Geometry; using Rhino.DocObjects; using Rhino.Collections; using Rhino.DocObjects.Tables;

namespace ZenviNia 
{
    [CommandStyle(Style.ScriptRunner)]
    public class GGInterpret: Rhino.Commands.Command
    {
        public override string EnglishName => "ggImportMicrostran";
        public override Guid Id => new Guid("{EF8A916B-EBCD-46DE-8734-5FBD555FFE1B}");

        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetOption go = new GetOption();
            OptionToggle iClipboard = new OptionToggle(true, "Clipboard", "File");
            go.AddOptionToggle("Input", ref iClipboard);
            // The toggle starts on, which is labelled File, so confirming without changes reads
            // from a file.
            GetResult gr = go.Get();
            // Each click on the option flips the toggle and returns Option, so the prompt repeats
            // until any other result arrives; the toggle's current value is then used.
            while (gr == GetResult.Option)
                gr = go.Get();
            // True reads from a file, false from the clipboard; the last flag allows interactive
            // prompts only in interactive mode.
            if (!GGRhinoUtil.Instance.openModel(doc, "", iClipboard.CurrentValue, mode == RunMode.Interactive))
                return Rhino.Commands.Result.Failure;
            return Rhino.Commands.Result.Success;
        }
    }
}
