/*
 * Builds the import options dialog in code: five check boxes labelled with the property names of
 * the shared document options, stacked top-down with OK and Cancel below them. Each box starts
 * from the current option value. These are the same options that newModel fills from the saved
 * settings and SaveAppSettings stores. Cancel, Escape or closing the window leaves every option
 * unchanged.
 */
using System.Windows.Forms;
using ZenviNia.Structure;

namespace ZenviNia
{
    /// <summary>
    /// Shows the five drawing options of the import; OK writes them back to the document options.
    /// </summary>
    class InterpretOptions : Form
    {
        internal InterpretOptions(bool fromFile)
        {
            StructDocOptions o = StructureModel.mStructDocOptions;
            Text = fromFile ? "Import from file" : "Import from clipboard";
            CheckBox nodes = new CheckBox { Text = nameof(o.RenderNetworkLoad), Checked = o.RenderNetworkLoad, AutoSize = true };
            CheckBox numberings = new CheckBox { Text = nameof(o.BuildNumberings), Checked = o.BuildNumberings, AutoSize = true };
            CheckBox subGroups = new CheckBox { Text = nameof(o.RenderParentLayerInSubGroups), Checked = o.RenderParentLayerInSubGroups, AutoSize = true };
            CheckBox layers = new CheckBox { Text = nameof(o.BuildLayers), Checked = o.BuildLayers, AutoSize = true };
            CheckBox labels = new CheckBox { Text = nameof(o.RenderLabels), Checked = o.RenderLabels, AutoSize = true };
            Button ok = new Button { Text = "OK" };
            // Setting DialogResult closes the form when it was shown with ShowDialog, so the
            // values are copied before it closes.
            ok.Click += (sender, e) =>
            {
                o.RenderNetworkLoad = nodes.Checked;
                o.BuildNumberings = numberings.Checked;
                o.RenderParentLayerInSubGroups = subGroups.Checked;
                o.BuildLayers = layers.Checked;
                o.RenderLabels = labels.Checked;
                DialogResult = DialogResult.OK;
            };
            // Cancel closes the form through its DialogResult alone and has no handler, so nothing
            // is written back.
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.AddRange(new Control[] { nodes, numberings, subGroups, layers, labels, ok, cancel });
            Controls.Add(panel);
            // Enter clicks OK and runs its handler; Escape acts as Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
