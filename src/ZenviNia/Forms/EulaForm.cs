/*
 * Builds a modal dialog that shows the license text and returns true only when the user ticks the
 * acceptance box and then presses Accept. The text is loaded from a file beside the executing
 * assembly; if loading fails, a fallback message stays in its place. Cancel, or closing the
 * window, yields the initial false result.
 */
using System;
using System.IO;
using System.Reflection;
using Rhino;
using Rhino.Geometry;
using Rhino.Commands;
using Eto.Forms;
using Rhino.PlugIns;

namespace ZenviNia.Forms
{
    class EulaForm : Eto.Forms.Dialog<bool>
    {
        public EulaForm()
        {
            Padding = new Eto.Drawing.Padding(5);
            // Closing by any route other than Accept leaves this false, so the caller treats it as
            // a refusal.
            Result = false;
            Title = "ZenviNia EULA";
            Height = 600; Width = 1000;
            WindowStyle = WindowStyle.Default;
            Eto.Drawing.Padding ePadding = new Eto.Drawing.Padding(5, 10, 5, 5);
            Eto.Drawing.Size size = new Eto.Drawing.Size(5, 5);
            DefaultButton = new Eto.Forms.Button { Text = "Accept" };
            DefaultButton.Click += (sender, e) => Close(true);
            // Accept stays disabled until the checkbox handler enables it.
            DefaultButton.Enabled = false;
            AbortButton = new Eto.Forms.Button { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close(false);

            TextArea lbl = new TextArea(); lbl.ReadOnly = true;
            lbl.Text = "EULA not found, please review from https://downloads.example/eula";
            try
            {
                string strDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                strDir = System.IO.Path.Combine(strDir, ggDB.mCompany + " EULA.txt");
                lbl.Text =System.IO.File.ReadAllText(strDir);
            }
            catch (Exception) { }
            TableLayout EulaLayout = new TableLayout { Padding = ePadding, Spacing = size, Rows = {new TableRow(lbl ) }};

            CheckBox cb = new CheckBox { Text = "I accept the terms in the License Agreement", Checked = false };
            cb.CheckedChanged += Cb_CheckedChanged;
            TableLayout optionLayout = new TableLayout { Padding = ePadding, Spacing = size, Rows = { new TableRow( DefaultButton, AbortButton, cb) } };

            // The button row sits above the license text.
            Content = new TableLayout { Padding = new Eto.Drawing.Padding(5), Spacing = new Eto.Drawing.Size(5, 5), Rows = { new TableRow(optionLayout), new TableRow(EulaLayout) } };
        }

        private void Cb_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // Accept follows the box: ticking enables it, unticking disables it again.
            if (cb != null)
                DefaultButton.Enabled = cb.Checked.Value;
        }
    }
}
