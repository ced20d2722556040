namespace ZenviNia.Forms
{
    /// <summary>
    /// The plug-in's modeless window; the model disables it while it draws.
    /// </summary>
    class RhinoEtoFormModeless : Eto.Forms.Form
    {
        internal RhinoEtoFormModeless()
        {
            Title = ggPluginAssembly.mName;
            Content = new Eto.Forms.Label { Text = ggPluginAssembly.fileDesc };
        }
        internal bool em_Visible => Visible;
        internal void disableControl() { Enabled = false; }
        internal void enableControl(bool enable) { Enabled = enable; }
    }
}
