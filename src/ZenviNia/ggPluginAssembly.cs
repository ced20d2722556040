/*
 * Serves as the plug-in entry point. On load it enforces EULA acceptance and a minimum Rhino
 * version, then creates and initialises the utility that other commands reach through its
 * Instance. File import and saving or restoring a per-document string in 3dm files are delegated
 * to that utility, and shutdown asks it to unload.
 */
using System;
using System.Reflection;
using Rhino; using Rhino.DocObjects; using Rhino.Collections; using Rhino.FileIO; using Rhino.Commands; using Rhino.Geometry; using Rhino.UI; using Rhino.Input;
using Rhino.PlugIns;
using Eto.Forms;
using Eto.Drawing;
using System.IO;
using ZenviNia.Forms;

namespace ZenviNia
{
    ///<summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    ///</summary>
    public class ggPluginAssembly : Rhino.PlugIns.FileImportPlugIn
    {
        /// <summary>
        /// Prefix prepended to most command names shown here; GGInterpret uses its own literal name
        /// instead.
        /// </summary>
        internal static string strCmdPref = "ggMicrostran";
        public static Guid mPlugInID = new Guid("09455E32-F38E-4D3E-B17E-198DC148AAA8");
        internal static string mName = "ggRhinoMicrstran";
        internal static string fileDesc = "Microstran (*.arc)";
        internal static string dlgFileDesc = "Microstran (*.arc)|*.arc";
        internal static string abrev = "ARC";
        internal static string mExt = ".arc";
        internal static string mStrModelTypeAbrev = "ARC";
        internal static string mStrModelType = "ARC";
        internal static string mSSITAG = "gg" + abrev;
        internal static string mLicRequest = strCmdPref + "ZZLicenseRequest";
        internal static string mVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        internal static bool mInit = true;

        public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            string strSetting = "AcceptedEULA";
            Rhino.PersistentSettings settings = Settings;
            if (!settings.GetBool(strSetting, false))
            {
                // When the companion plug-in is loaded, its settings are consulted instead, so an
                // acceptance recorded there also counts.
                if (RhinoApp.GetPlugInObject(BullAntPlugin.mPlgInGuid) != null)
                    settings = Rhino.PersistentSettings.FromPlugInId(BullAntPlugin.mPlgInGuid);
                if (!settings.GetBool(strSetting, false))
                {
                    EulaForm frm = new EulaForm() { Title = "End User License Agreement " + Name, Topmost = true };
                    // Refusal aborts loading without a further error dialog.
                    if (!frm.ShowModal(RhinoEtoApp.MainWindow))
                        return LoadReturnCode.ErrorNoDialog;
                    // The flag is written to whichever settings object was chosen above, which may
                    // be the companion's rather than this plug-in's.
                    settings.SetBool(strSetting, true);
                }
            }

            const int MinVersion = 8;
            // Rhino older than 8 also stops the load silently, after the EULA step.
            if (RhinoApp.Version.Major < MinVersion)
                return LoadReturnCode.ErrorNoDialog;
            try
            {
                new GGRhinoUtil(this).init();
            }
            catch (Exception e) { errorMessage = e.Message; }
            return base.OnLoad(ref errorMessage);
        }
        protected override void OnShutdown() { GGRhinoUtil.Instance.unload(); }
        #region Import File Type
        protected override FileTypeList AddFileTypes(FileReadOptions options)
        {
            FileTypeList list = new FileTypeList();
            string strDescr = "";
            // The utility fills in the description by reference and returns the extension.
            string strExtension = GGRhinoUtil.Instance.AddFileType(ref strDescr);
            list.AddFileType(strDescr, strExtension);
            return list;
        }
        protected override bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
        {
            // Opens from the given path: true picks file input, and false suppresses interactive
            // prompts.
            return GGRhinoUtil.Instance.openModel(doc, filename, true, false);
        }
        #endregion
        #region Export File Type
        protected override bool ShouldCallWriteDocument(FileWriteOptions options)
        {
            // Writing is skipped for archive versions 2 and 3 and for selected-only saves, so the
            // plug-in data goes only into full saves.
            if (options.FileVersion == 2 || options.FileVersion == 3)
                return false;
            if (options.WriteSelectedObjectsOnly)
                return false;
            return true;
        }

        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            string str = GGRhinoUtil.Instance.writeDoc();
            // A null or empty string writes nothing, not even the chunk version.
            if (!string.IsNullOrEmpty(str))
            {
                // Chunk version 1.0 comes before the string, and ReadDocument reads them back in
                // this same order.
                archive.Write3dmChunkVersion(1, 0);
                archive.WriteString(str);
            }
        }
        #endregion
        #region Import/Export File Type
        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            int major = 0; int minor = 0;
            try
            {
                // The version pair is read only to consume the header; any read error is
                // swallowed, so a bad chunk never stops the file from opening.
                archive.Read3dmChunkVersion(out major, out minor);
                string str = archive.ReadString();
                if(!string.IsNullOrEmpty(str))
                    GGRhinoUtil.Instance.ReadDocument(str);
            }
            catch(Exception) {
                
            }
        }
        #endregion

        public override object GetPlugInObject()
        {
            // An empty GUID is passed by reference to the translator's factory, and its result is
            // returned unchanged.
            Guid guid = Guid.Empty;
            return ZenviNia.Translator.TranslatorPlugin.GetPlugInObjectInterface(ref guid);
        }
    }
}
