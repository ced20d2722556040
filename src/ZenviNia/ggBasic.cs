using System;
using System.Globalization;
using System.Text;
using Rhino;

namespace ZenviNia
{
    static class ggBasic
    {
        internal const double DEGREES_TO_RADIANS = Math.PI / 180.0;
        internal static NumberFormatInfo niDOT = new NumberFormatInfo { NumberDecimalSeparator = "." };
        /// <summary>
        /// The number format in use; callers switch it and put it back.
        /// </summary>
        internal static NumberFormatInfo ni = niDOT;
        internal static bool mWarningsOLE;

        /// <summary>
        /// Drops diacritics and every other non-ASCII character, e.g. "Stähl" gives "Stahl".
        /// </summary>
        internal static string ASCII(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s.Normalize(NormalizationForm.FormD))
                if (c < 128)
                    sb.Append(c);
            return sb.ToString();
        }
        internal static void printMessage(string message) { RhinoApp.WriteLine(message); }
        internal static void warningsOLE(bool on) { mWarningsOLE = on; }
    }

    static class AppInfo
    {
        internal static string ProductName => ggPluginAssembly.mName;
    }

    static class ggDB
    {
        internal static string mCompany = "ZenviNia";
    }
}
