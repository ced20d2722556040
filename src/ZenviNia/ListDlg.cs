/*
 * Builds a pick-one list dialog in code. The list fills the form, the label is docked at the top
 * and both buttons are docked at the bottom. OK and Cancel close the form through their
 * DialogResult values.
 */
using System.Windows.Forms;

namespace ZenviNia
{
    /// <summary>
    /// Picks one name from a list; selectedName is the chosen one.
    /// </summary>
    class ListDlg : Form
    {
        ListBox mList = new ListBox { Dock = DockStyle.Fill };
        /// <summary>
        /// The as cast gives null when nothing is selected, even after OK.
        /// </summary>
        internal string selectedName => mList.SelectedItem as string;

        internal ListDlg(string[] items, string title, string label, string buttonText, bool sorted)
        {
            Text = title;
            // With sorted set, items are shown in sorted order, not in the order of the items
            // array.
            mList.Sorted = sorted;
            mList.Items.AddRange(items);
            Button ok = new Button { Text = buttonText, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.AddRange(new Control[] { mList, new Label { Text = label, Dock = DockStyle.Top }, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
