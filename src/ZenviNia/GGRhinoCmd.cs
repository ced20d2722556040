/*
 * Defines three thin commands, each returning the Result of a matching method on the shared
 * utility singleton: a selection summary, a license request and a license update.
 */
using System;
using Rhino; using Rhino.DocObjects; using Rhino.Collections; using Rhino.FileIO; using Rhino.Commands; using Rhino.Geometry; using Rhino.UI; using Rhino.Input;

namespace ZenviNia
{
    public class getSelectionSumm : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{448714F8-4B21-4B98-BF82-F6A47BF93815}");
        /// <summary>
        /// Command names carry the shared prefix, so this one is typed as
        /// ggMicrostranGetSelectSummary.
        /// </summary>
        public override string EnglishName => ggPluginAssembly.strCmdPref + "GetSelectSummary";
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.getSummary();
        }
    }

    public class SSIRequestLicense : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{1DD77AE7-7DA6-4E15-889F-2F5602116152}");
        /// <summary>
        /// The name comes from a stored field built from the same prefix plus ZZLicenseRequest.
        /// </summary>
        public override string EnglishName => ggPluginAssembly.mLicRequest;
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.requestLicense();
        }
    }
    public class SSIUpdateLicense : Rhino.Commands.Command
    {
        public override Guid Id => new Guid("{716C965F-9833-4532-A08A-0FFE7CA6A289}");
        /// <summary>
        /// Uses the ZZ naming like the request command.
        /// </summary>
        public override string EnglishName => ggPluginAssembly.strCmdPref + "ZZLicenseUpdate";
        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return GGRhinoUtil.Instance.updateLicense();
        }
    }
}
