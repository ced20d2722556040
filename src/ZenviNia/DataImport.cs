using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZenviNia
{
    static class DataImport
    {
        internal static List<string> load(string path) { return File.ReadAllLines(path).ToList(); }
        /// <summary>
        /// Cancelling the dialog gives the path "" and null. A filter the dialog does not accept (one without
        /// '|', such as a hidden string's placeholder) is not set: the dialog then offers every file.
        /// </summary>
        internal static List<string> loadWithDialog(string filter, out string path)
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = filter.Contains("|") ? filter : "" })
                path = dlg.ShowDialog() == DialogResult.OK ? dlg.FileName : "";
            return path == "" ? null : load(path);
        }
        internal static List<string> loadFromClipboard()
        {
            return Clipboard.GetText().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
        }
    }
}
