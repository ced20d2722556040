/*
 * Defines two commands that run the utility singleton's IFC export and import conversions and map
 * each boolean outcome to a command Result.
 */
using System;
using Rhino; using Rhino.DocObjects; using Rhino.Collections; using Rhino.FileIO; using Rhino.Commands; using Rhino.Geometry; using Rhino.UI; using Rhino.Input;

namespace ZenviNia
{
    public class ggConvertToIFC : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{C17F03C8-FD27-4EAE-9C99-285D7C6CE1CE}");
        public override string EnglishName => ggPluginAssembly.strCmdPref + "ConvertToIFC";
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Only a true return yields Success; false maps to Failure.
            if (!GGRhinoUtil.Instance.ConvertToIFC())
                return Rhino.Commands.Result.Failure;
            return Rhino.Commands.Result.Success;
        }
    }

    public class ggConvertFromIFC : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{3CEABB39-B375-4AB1-B3C6-963383697D86}");
        /// <summary>
        /// Named with the shared prefix as ggMicrostranConvertFromIFC.
        /// </summary>
        public override string EnglishName => ggPluginAssembly.strCmdPref + "ConvertFromIFC";
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Same mapping as the export command: false becomes Failure.
            if (!GGRhinoUtil.Instance.convertFromIFC())
                return Rhino.Commands.Result.Failure;
            return Rhino.Commands.Result.Success;
        }
    }
}
