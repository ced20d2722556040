/*
 * Holds static identity constants for a companion plug-in: its GUID, its name, and the category
 * and subcategory labels used for grouping.
 */
using System;

namespace ZenviNia {
    static class BullAntPlugin
    {
        static internal System.Guid mPlgInGuid = new System.Guid("0B2413D8-027C-4212-878E-6A8D9A9D375C");
        static internal string mName = "BullAnt";
        static internal string mGHSubCat = "BullAnt";
        static internal string mGHProfileCat = "MelmeBex";
        static internal string mGHProfileSubCat = " Profiles";
        static internal string mGHCat = "MelmeBex";
    }
}
