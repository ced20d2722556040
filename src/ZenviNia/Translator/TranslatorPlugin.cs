using System;

namespace ZenviNia.Translator
{
    static class TranslatorPlugin
    {
        /// <summary>
        /// The plug-in object other plug-ins get is the GGRhinoUtil instance.
        /// </summary>
        internal static object GetPlugInObjectInterface(ref Guid guid) { return GGRhinoUtil.Instance; }
    }
}
