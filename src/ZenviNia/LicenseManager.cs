namespace ZenviNia
{
    /// <summary>
    /// Every call asks the licence server; only its grant makes the status Valid.
    /// </summary>
    static class LicenseManager
    {
        // Refused comes first, so a default Status is never Valid.
        internal enum Status { Refused, Valid }
        static Licensing.LicenseServer mServer = new Licensing.LicenseServer();

        internal static Status licenseStatus()
        {
            string message = "";
            return checkLicense(ref message);
        }
        internal static Status checkLicense(ref string message) { return status(mServer.Check(ggPluginAssembly.mName, out message)); }
        internal static Status requestLicense(ref string message) { return status(mServer.Request(ggPluginAssembly.mName, out message)); }
        internal static Status updateLicense(ref string message) { return status(mServer.Update(ggPluginAssembly.mName, out message)); }
        static Status status(bool granted) { return granted ? Status.Valid : Status.Refused; }
    }
}
